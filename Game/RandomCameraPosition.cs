/*
 * Holds camera placement settings: default and chosen positions, per-axis min and max bounds, a
 * gameplay rotation offset and a follow target.
 */
using UnityEngine;

public class RandomCameraPosition : MonoBehaviour {

	public Vector3 defaultPosition = Vector3.zero;
	public Vector3 chosenPosition = Vector3.zero; 
	public Vector3 min;
	public Vector3 max;
	private int moveCameraAgainWhenBipedReachesCrack;

	public Quaternion gameplayRotationOffset;
	
	LagToTransform camTarget;

	void Start () {
	}
	
	int GetCurrentCrackNumber()
	{
		// Reports crack zero in every case.
		return 0;
	}

	void LateUpdate () {
	}
}
