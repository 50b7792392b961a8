using UnityEngine;

/// <summary>
/// A number on screen that counts toward customDesiredValue; Reset jumps straight to it. The number
/// is shown through the FontRenderer's "{0}".
/// </summary>
public class NumericCounter : MonoBehaviour
{
    public float customDesiredValue;
    // Units counted per second.
    public float countSpeed = 10f;
    public FontRenderer fontRenderer;

    public float currentValue { get; private set; }

    public void Reset()
    {
        currentValue = customDesiredValue;
        Show();
    }

    void Update()
    {
        currentValue = Mathf.MoveTowards(currentValue, customDesiredValue, countSpeed * Game.unscaledDeltaTime);
        Show();
    }

    void Show()
    {
        if (fontRenderer != null)
        {
            fontRenderer.numberToInsert = currentValue.RoundToInt();
        }
    }
}
