/*
 * Turns left and right navigation on a shop entry into scrolling the shop menu by one position,
 * and turns submit into the menu's accept action.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Yodo1ShopSelectable : Selectable, IMoveHandler, ISubmitHandler
{
    public int sliceType;

    /// <summary>
    /// Horizontal moves consume the event and scroll one step from willLandAtIndex. Left is refused
    /// at index 0, and right at maxScrollIndex, when listPosition lies past -0.04 on that side.
    /// Refused moves and vertical moves fall back to standard Selectable navigation.
    /// </summary>
    public override void OnMove(AxisEventData axisData)
    {
        Yodo1ShopSelectMenu menu = Game.Instance.yodo1ShopSelectMenu;
        bool didMove = false;
        if (axisData.moveDir == MoveDirection.Right || axisData.moveDir == MoveDirection.Left)
        {
            didMove = true;
            if (axisData.moveDir == MoveDirection.Left && menu.willLandAtIndex == 0 && menu.currentSelectedShop == 0 &&
                menu.listPosition < -0.04f)
                didMove = false;
            if (axisData.moveDir == MoveDirection.Right && menu.willLandAtIndex == menu.maxScrollIndex &&
                menu.currentSelectedShop == menu.maxScrollIndex && menu.listPosition > -0.04f)
                didMove = false;
            if (didMove)
            {
                axisData.Use();
                menu.ScrollToSelectionIndex(menu.willLandAtIndex +
                                            (axisData.moveDir == MoveDirection.Right ? 1 : -1));
                return;
            }
        }

        if (!didMove)
        {
            base.OnMove(axisData);
        }
    }

    public virtual void OnSubmit(BaseEventData data)
    {
        Game.Instance.yodo1ShopSelectMenu.AcceptPressed();
    }
}
