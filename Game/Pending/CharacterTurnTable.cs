// Build placeholder, not game code: stands in for 001_LiveOps/src/CharacterTurnTable.cs until that
// file joins the build (character select, J21), so that CharacterSlice.cs compiles. Only the
// members CharacterSlice.cs reads, with the answers of a turntable that shows nothing. Delete this
// file (and its Compile line) when CharacterTurnTable.cs is added.
using UnityEngine;

public class CharacterTurnTable : MonoBehaviour
{
    public static CharacterTurnTable Instance
    {
        get { return Game.Instance.characterTurnTable; }
    }

    public int suggestedPurchasableSelectionIndex;
    public int lockedCombinationIndexOfSuggestedPurchase;
    public bool isFlashingPurchase;
    // Read by the activity's character present counter (Yodo1ActivityControl).
    public Transform topCanvasOffset;

    // World select's paging arrows (issue 11): drawn by the real turntable; here they draw nothing.
    public float setArrowScale = 1f;

    public class ArrowState
    {
        public void UpdateAndDrawArrow(Vector3 position, bool isPressed, bool isLeft, bool isActive, float scale, bool isHidden, bool hasNew)
        {
        }
    }

    public CharacterSlice GetMatchingSlice(CharacterSlice forSlice, int matchingType)
    {
        return null;
    }

    public CharacterSlice GetSelectedSlice(CharacterSlice.Type sliceType)
    {
        return null;
    }

    public CharacterSlice GetSliceBySelectedIndex(int sliceTypeIndex, int selectedIndex, bool female, bool createIfNull)
    {
        return null;
    }

    // Read by the gift shop (issue 12): the bottom row the shop puts its button in, the tick of a
    // scroll and the camera at rest.
    public GameObject bottomButtons;
    public AudioClip tickSound;
    public Vector3 desiredCameraPosition { get { return Vector3.zero; } }
    public Vector3 desiredCameraLookat { get { return Vector3.zero; } }
}
