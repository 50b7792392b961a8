using UnityEngine;

/// <summary>
/// The prize machine's launch scene: shown once the wheel has chosen a launch type, with its own
/// camera spot that the machine's camera follows while it is active.
/// </summary>
public class LauncherObjects : MonoBehaviour
{
    public Transform cameraPosition;
    public Transform cameraLookat;

    int m_selectedType;

    /// <summary>
    /// The chosen launch type, 1 for the first; 0 for none, which hides the objects.
    /// </summary>
    public int selectedType
    {
        get
        {
            return m_selectedType;
        }
        set
        {
            m_selectedType = value;
            gameObject.SetActive(value > 0);
        }
    }
}
