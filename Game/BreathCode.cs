using UnityEngine;

/// <summary>
/// Makes an object "breathe" to draw the eye: while isBreathType is on, its scale swells and
/// shrinks around the scale it had when breathing started. Off, the scale is left as the caller
/// sets it.
/// </summary>
public class BreathCode : MonoBehaviour
{
	public bool isBreathType = false;
	// Breaths per second and how far the scale swells (0.1 = 10%).
	public float speed = 1f;
	public float amount = 0.1f;

	Vector3 baseScale;
	bool wasBreathing = false;

	void Update()
	{
		if (isBreathType && !wasBreathing)
		{
			baseScale = transform.localScale;
		}
		wasBreathing = isBreathType;
		if (isBreathType)
		{
			transform.localScale = baseScale * (1 + amount * Mathf.Sin(Time.unscaledTime * speed * 2 * Mathf.PI));
		}
	}
}
