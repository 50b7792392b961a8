/*
 * Turns directional, submit and cancel input on the character turntable into scroll and menu
 * actions. Left or right scrolls every slice list together by one entry from where scroll state 0
 * will land, and consumes the event. Only at an end of the list is the move passed to normal
 * Selectable navigation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacterTurntableSelectableSets : Selectable,
	IMoveHandler, ISubmitHandler, ICancelHandler, ISelectHandler
{
	public int sliceType;

	public override void OnMove(AxisEventData axisData)
	{
		bool preventMove = false;
		if (axisData.moveDir == MoveDirection.Right ||
			axisData.moveDir == MoveDirection.Left)
		{
			// Scroll state 0 drives the move. States 1 and 2 get the same target so the three
			// lists stay in step.
			var scrollState = CharacterTurnTable.Instance.scrollStates[0];
			preventMove = true;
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
				// Stepping from the landing index, not the selected one, lets repeated presses
				// build up mid-scroll: landing at 3, Right gives 4.
				var targetIndex = scrollState.willLandAtIndex +
					(axisData.moveDir == MoveDirection.Right ? 1 : -1);
				scrollState.ScrollToSelectionIndex(targetIndex);
				// Starts at 1 because state 0 was scrolled just above.
				for (int i = 1; i < CharacterTurnTable.NumSliceTypes; i++)
				{
					CharacterTurnTable.Instance.scrollStates[i].ScrollToSelectionIndex(targetIndex);
				}
				// Marks the move as handled once the lists have scrolled.
				axisData.Use();
			}
		}

		if (!preventMove)
		{
			// Up moves are limited before base navigation, whether or not focus changes.
			if (axisData.moveDir == MoveDirection.Up) {
				TVOSInputModule.LimitExtraVerticalMovement();
			}
			base.OnMove(axisData);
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

	public override void OnSelect(BaseEventData data)
	{
		// Gaining selection also limits further vertical movement.
		TVOSInputModule.LimitExtraVerticalMovement();
		base.OnSelect(data);
	}
}
