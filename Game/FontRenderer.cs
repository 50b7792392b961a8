using UnityEngine;

/// <summary>
/// Draws one line of text with the game's font: the translation of translationKey, or a text set
/// with SetActualText; "{0}" in it shows numberToInsert. alignment is the pivot as a fraction of
/// the line (0.5, 0.5 centres it).
/// </summary>
public class FontRenderer : MonoBehaviour
{
    public Color color = Color.white;
    public Color outlineColor = Color.black;
    public Vector3 alignment;
    public int numberToInsert;
    // Shown for "{0}" instead of numberToInsert once set.
    public string stringToInsert;
    public float fontSize = 1f;

    [SerializeField] TranslationReference m_translationKey;
    string actualText;
    MaterialPropertyBlock properties;

    public TranslationReference translationKey
    {
        get
        {
            return m_translationKey;
        }
        set
        {
            m_translationKey = value;
            actualText = null;
        }
    }

    public void SetActualText(string text)
    {
        actualText = text;
    }

    // The text set with SetActualText, null if none.
    public string ActualText { get { return actualText; } }

    void LateUpdate()
    {
        string text = actualText != null ? actualText : (m_translationKey != null ? m_translationKey.Translation : null);
        if (PCFFont.Instance == null || string.IsNullOrEmpty(text))
        {
            return;
        }
        text = text.Replace("{0}", stringToInsert != null ? stringToInsert : numberToInsert.ToString());
        if (properties == null)
        {
            properties = new MaterialPropertyBlock();
        }
        properties.SetColor("_Color", color);
        properties.SetColor("_OutlineColor", outlineColor);
        // One unit per character.
        Vector3 start = new Vector3(-text.Length * alignment.x, -alignment.y, 0f);
        for (int i = 0; i < text.Length; ++i)
        {
            Matrix4x4 matrix = transform.localToWorldMatrix * Matrix4x4.TRS(start + Vector3.right * i, Quaternion.identity, Vector3.one);
            SceneRender.DrawMesh(PCFFont.Instance.ReferenceMesh(text[i]), matrix, PCFFont.Instance.sharedMaterial, gameObject.layer, null, 0, properties);
        }
    }
}
