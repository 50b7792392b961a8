/*
 * Head part of a character. It exposes head-specific properties, picks the death voice set by
 * gender, records the rigidbody named "Head" as its connection point, and sets every animated mesh
 * to a frame, with a periodic blink.
 */
using UnityEngine;

public class HeadSlice : CharacterSlice
{
	public bool lookAtCamera;

	public HeadSliceProperties properties {
		get {
			// Null when the base properties are another type.
			return base.properties as HeadSliceProperties;
		}
	}

	public RandomSoundCollection deathVO {
		get {
			return (beFemale) ? properties.deathFemaleVO : properties.deathMaleVO;
		}
	}

    public CharacterRigidbody Head;
    public HeadSlice() { }

    public override void NewBodyAdded(CharacterRigidbody newContainer)
    {
        if (newContainer.name == "Head") {
            connectFromBody = newContainer;
            Head = newContainer;
        }
    }

    public void SetHeadMesh(string frameName) {
		//Blink 6.25% of the time
        float blink = UnityEngine.Time.time % 2.0f;

        // The first 0.125 s of each 2 s cycle blinks; for example, time 4.1 gives 0.1, which
        // blinks.
        bool isBlinking = (blink < 0.125f);

        for (int i = 0; i < frameAnimatedMeshes.Count; i++) {
            FrameAnimatedMesh mesh = frameAnimatedMeshes[i];
			
            // Meshes without a "Blink" frame keep showing frameName.
            if (isBlinking && mesh.HasFrame("Blink")) {
                mesh.SetFrame("Blink");
            }
            else {
                mesh.SetFrame(frameName);
            }
        }
    }
}
