/*
 * Lays out a three-part horizontal element by scaling the middle piece to a width and placing the
 * end pieces half that width to each side. Layout reruns on start, on inspector edits, and on
 * width changes, including in edit mode.
 */
using System.Net.Security;
using UnityEngine;

[ExecuteInEditMode] // used so things are retained when game isn't running
public class StretchableUIElement : MonoBehaviour
{
    public Transform left, mid, right;
    [SerializeField] private float m_middleWidth = 1f;
    public float middleWidth 
    { 
        get
        {
            return m_middleWidth;
        }
        set
        {
            // Equal values skip the relayout.
            if (m_middleWidth != value)
            {
                m_middleWidth = value;
                UpdateLayout();
            }
        }
    }

    [HideInInspector]
    [SerializeField]
    bool firstPassFlag = true;
    
    
    private void Start()
    {
        UpdateLayout();
    }

    private void OnValidate()
    {
        UpdateLayout();
    }

    void UpdateLayout()
    {
        // Missing parts are skipped. With width 4, left sits at x = -2 and right at x = 2.
        if (left != null)
        {
            left.localPosition = Vector3.left * middleWidth * 0.5f;
        }
        if (mid != null)
        {
            mid.localScale = new Vector3(middleWidth, 1f, 1f);
        }
        if (right != null)
        {
            right.localPosition = Vector3.right * middleWidth * 0.5f;
        }
    }
}
