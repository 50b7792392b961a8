using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Input from the TV remote: present only on TV (current is null elsewhere). Gives the touch
/// surface offset that selected buttons lean toward, the push-press state, and remembers when each
/// Selectable was last selected so a panel can focus its last used control again. Sits on the
/// EventSystem object, which runs Process each frame.
/// </summary>
public class TVOSInputModule : BaseInputModule
{
    public class PreviouslySelectedItem
    {
        public Selectable selectable;
        public float lastSelectedAtTime;
    }

    public static TVOSInputModule current { get; private set; }

    // Touch position on the remote's surface, -1..1 on each axis from its centre.
    public Vector2 uiMovementOffset { get; private set; }

    public bool IsButtonPushPressed
    {
        get { return Input.GetKey(KeyCode.JoystickButton14); }
    }

    List<PreviouslySelectedItem> history = new List<PreviouslySelectedItem>();
    GameObject lastSelected;

    protected override void OnEnable()
    {
        base.OnEnable();
        current = this;
    }

    protected override void OnDisable()
    {
        if (current == this)
        {
            current = null;
        }
        base.OnDisable();
    }

    public override void Process()
    {
        Vector2 offset = Vector2.zero;
        if (Input.touchCount > 0)
        {
            Vector2 position = Input.GetTouch(0).position;
            offset = new Vector2(position.x / Screen.width * 2f - 1f, position.y / Screen.height * 2f - 1f);
        }
        uiMovementOffset = offset;

        GameObject selected = eventSystem.currentSelectedGameObject;
        if (selected != null && selected != lastSelected)
        {
            PreviouslySelectedItem item = GetPreviouslySelectedItem(selected.GetComponent<Selectable>(), true);
            if (item != null)
            {
                // Never 0, which means "not selected since the history was cleared".
                item.lastSelectedAtTime = Mathf.Max(Time.unscaledTime, 0.001f);
            }
        }
        lastSelected = selected;
    }

    // After focus moved, the rest of the swipe must not also move it up or down.
    public static void LimitExtraVerticalMovement()
    {
        if (current != null)
        {
            current.uiMovementOffset = new Vector2(current.uiMovementOffset.x, 0f);
        }
    }

    public void ClearSelectionHistoryOnChildren(Transform root)
    {
        history.RemoveAll(item => item.selectable == null || item.selectable.transform.IsChildOf(root));
    }

    public PreviouslySelectedItem GetPreviouslySelectedItem(Selectable selectable, bool createIfMissing)
    {
        if (selectable == null)
        {
            return null;
        }
        foreach (PreviouslySelectedItem item in history)
        {
            if (item.selectable == selectable)
            {
                return item;
            }
        }
        if (!createIfMissing)
        {
            return null;
        }
        PreviouslySelectedItem created = new PreviouslySelectedItem();
        created.selectable = selectable;
        history.Add(created);
        return created;
    }

    // Selects the active child Selectable last selected; else initial; else the first one.
    public Selectable LookForSelecable(Transform root, GameObject initial)
    {
        Selectable[] children = root.GetComponentsInChildren<Selectable>();
        Selectable found = null;
        float foundAtTime = 0f;
        foreach (Selectable child in children)
        {
            PreviouslySelectedItem item = GetPreviouslySelectedItem(child, false);
            if (item != null && item.lastSelectedAtTime > foundAtTime)
            {
                found = child;
                foundAtTime = item.lastSelectedAtTime;
            }
        }
        if (found == null && initial != null && initial.activeInHierarchy)
        {
            found = initial.GetComponent<Selectable>();
        }
        if (found == null && children.Length > 0)
        {
            found = children[0];
        }
        if (found != null)
        {
            eventSystem.SetSelectedGameObject(found.gameObject);
        }
        return found;
    }
}
