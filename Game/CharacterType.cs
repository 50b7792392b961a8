/// <summary>
/// Who a character slice belongs to: the player, a figure on the character select turntable, a
/// chaser behind the player or a challenge opponent beside them.
/// </summary>
public enum CharacterType
{
    Player,
    Bystander,
    Chaser,
    ChallengeOpponent,
}
