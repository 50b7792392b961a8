using UnityEngine;

namespace Steppy
{
	/// <summary>
	/// How a world is lit at one time of day: the colour laid over everything, the fog colour, how
	/// strongly the night lights shine and the screen effect. A struct, so a copy can be darkened
	/// without touching the world's own settings.
	/// </summary>
	[System.Serializable]
	public struct LightingState
	{
		public Color globalColoring;
		public Color fogColor;
		public float nightLightAmount;
		// A full-screen effect material; it cannot be blended, so Lerp keeps a's.
		public Material effect;

		public static LightingState Lerp(LightingState a, LightingState b, float t)
		{
			LightingState result = a;
			result.globalColoring = Color.Lerp(a.globalColoring, b.globalColoring, t);
			result.fogColor = Color.Lerp(a.fogColor, b.fogColor, t);
			result.nightLightAmount = Mathf.Lerp(a.nightLightAmount, b.nightLightAmount, t);
			return result;
		}
	}
}
