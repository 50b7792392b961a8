/*
 * Animation events call ShowString; it sets _MainTex_ST to y-tiling 0.03125 and y-offset value ×
 * 0.03125 through a property block created in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationEvent : MonoBehaviour {

	private MaterialPropertyBlock materialProperties;
	public SkinnedMeshRenderer skinnedMeshRenderer;
	void Start() {
		materialProperties = new MaterialPropertyBlock();
	}

	void ShowString(int value) 
	{
		Debug.Log("AnimationTest :" + value);
		skinnedMeshRenderer.GetPropertyBlock(materialProperties);
		materialProperties.SetVector("_MainTex_ST",new Vector4(1, 0.03125f, 0.0f,0.03125f * value ));
		skinnedMeshRenderer.SetPropertyBlock(materialProperties);
	}
}
