using UnityEngine;

/// <summary>
/// Camera target component; RandomCameraPosition only keeps a reference to one.
/// </summary>
public class LagToTransform : MonoBehaviour
{
}
