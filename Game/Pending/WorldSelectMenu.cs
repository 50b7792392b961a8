// Build placeholder, not game code: stands in for 001_LiveOps/src/WorldSelectMenu.cs until that file
// joins the build (world select, issue 11), so that the activity's files compile. Only the members
// they use; AcceptWorld does what the real one does for an unlocked world. Delete this file when
// WorldSelectMenu.cs is added.
using UnityEngine;

public class WorldSelectMenu : MonoBehaviour
{
    public RectTransform buttonsContainer;
    public RectTransform infoContainer;
    public RectTransform bottomInfo;

    public int currentSelectedWorld { get; set; }

    public void AcceptWorld()
    {
        if (World.Instance.isActivityWorldType((WorldType)currentSelectedWorld) && Inventory.Instance.Yodo1ActivityPlayCounts <= 0)
        {
            return;
        }
        Inventory.Instance.SelectedWorldType.Value = currentSelectedWorld;
        Game.Instance.ReloadScene();
        Yodo1ActivityControl.Instance.restart();
    }
}
