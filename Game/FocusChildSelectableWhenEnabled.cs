/*
 * Once enabled, each frame checks that Utils.MinAbsElement of the local scale is above zero, then
 * asks TVOSInputModule to focus a selectable under this transform, passing initial, until
 * LookForSelecable returns non-null.
 */
using UnityEngine;

public class FocusChildSelectableWhenEnabled : MonoBehaviour
{
	public GameObject initial;
	private bool hasFocusedChild;
	/// <summary>
	/// Set by ClearHistoryBeforeNextEnable and consumed once in Update, just before the next focus
	/// attempt.
	/// </summary>
	private bool m_clearHistoryBeforeNextEnable;
	
	
	public void ClearHistoryBeforeNextEnable()
	{
		m_clearHistoryBeforeNextEnable = true;
	}
	
	
	public void OnEnable()
	{
		// Resetting here makes every re-enable retry focusing from Update.
		hasFocusedChild = false;
	}


	void Update()
	{
		if(!hasFocusedChild && TVOSInputModule.current != null && Utils.MinAbsElement(transform.localScale) > 0.0f && TVOSInputModule.current != null)
		{
			if(m_clearHistoryBeforeNextEnable)
			{
				m_clearHistoryBeforeNextEnable = false;
				
				TVOSInputModule.current.ClearSelectionHistoryOnChildren(transform);
				
				if(initial != null)
				{
					TVOSInputModule.PreviouslySelectedItem selection = TVOSInputModule.current.GetPreviouslySelectedItem(initial.GetComponent<UnityEngine.UI.Selectable>(), true);
					
					if(selection != null)
					{
						selection.lastSelectedAtTime = 0.1f;
					}
				}
			}
			
			// While this returns null, hasFocusedChild stays false and the search repeats next
			// frame.
			if(TVOSInputModule.current.LookForSelecable(transform, initial) != null)
			{
				hasFocusedChild = true;
			}
		}
	}
}
