/*
 * A UI slot for one slice row of the character turntable. Left and right moves scroll that row's
 * list instead of moving focus. At either end of the list, once the list position passes -0.04,
 * the move goes to normal navigation so focus can leave. Submit accepts the character and cancel
 * backs out of the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacterTurntableSelectableSlot : Selectable,
    IMoveHandler, ISubmitHandler, ICancelHandler
{
    public int sliceType;

    public override void OnMove(AxisEventData axisData)
    {
        bool preventMove = false;
        if (axisData.moveDir == MoveDirection.Right ||
            axisData.moveDir == MoveDirection.Left)
        {
            var scrollState = CharacterTurnTable.Instance.scrollStates[sliceType];
            preventMove = true;
            // Left is handed to normal navigation only at index 0, with the list already past
            // -0.04.
            if (axisData.moveDir == MoveDirection.Left
                && scrollState.willLandAtIndex == 0
                && scrollState.selectedIndex == 0
                && scrollState.listPosition < -0.04f)
            {
                preventMove = false;
            }
            if (axisData.moveDir == MoveDirection.Right
                && scrollState.willLandAtIndex == scrollState.maxScrollIndex
                && scrollState.selectedIndex == scrollState.maxScrollIndex
                && scrollState.listPosition > -0.04f)
            {
                preventMove = false;
            }
            if (preventMove)
            {
                // Consuming the event stops focus from moving. The step is taken from
                // willLandAtIndex rather than selectedIndex, so repeated presses during a scroll
                // add up.
                axisData.Use();
                scrollState.ScrollToSelectionIndex(scrollState.willLandAtIndex +
                    (axisData.moveDir == MoveDirection.Right ? 1 : -1));
            }
        }

        if (!preventMove)
        {
            var prevSelectedObject = EventSystem.current.currentSelectedGameObject;
            base.OnMove(axisData);
            // Vertical movement is limited only when the selection actually changed.
            if (prevSelectedObject != EventSystem.current.currentSelectedGameObject)
            {
                TVOSInputModule.LimitExtraVerticalMovement();
            }
        }
    }

    public virtual void OnSubmit(BaseEventData data)
    {
        CharacterTurnTable.Instance.AcceptCharacter();
    }

    public virtual void OnCancel(BaseEventData data)
    {
        CharacterTurnTable.Instance.BackoutFromMenu();
    }
}
