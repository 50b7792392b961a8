/// <summary>
/// The screen the game is showing. Gameplay is the level itself, main menu included.
/// </summary>
public enum MenuState
{
    Gameplay,
    CharacterSelect,
    WorldSelect,
    LauncherSelect,
    Yodo1ShopSelect,
    StickerEditor,
    BadgeSelect,
    ChallengePrepare,
    HolidayMenu,
}
