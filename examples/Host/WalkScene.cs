using UnityEngine;
using static HostScene;

/// <summary>
/// The walking part of the scene: blank character models registered under the Resources paths
/// the character slices load, the shared assets they draw with, the world, where the player
/// spawns in the first chunk (on its first paver), and the characters' step and crack death
/// sounds (placeholder collections with a blank clip).
/// </summary>
public static class WalkScene
{
    public static void Build(Game game)
    {
        game.stickerEditorMenu = new GameObject("StickerEditorMenu").AddComponent<StickerEditorMenu>();
        GlobalReferences refs = GlobalReferences.Instance;
        refs.characterMaterial = WhiteMaterial("No Name");
        refs.footEffectMaterial = WhiteMaterial("FootEffect");
        refs.FootStepEffectMesh = new Mesh { name = "FootStepEffect" };
        new GameObject("World").AddComponent<World>();
        game.characterSpawnOffsetInChunk = 0.2f;

        for (int i = 0; i < CharacterProperties.NumCharacters; i++)
        {
            CharacterProperties character = CharacterProperties.GetCharacterProperties(i);
            character.legs.heelStepSounds = Sounds("HeelStep");
            character.legs.toeStepSounds = Sounds("ToeStep");
            character.legs.crackDeathSounds = Sounds("CrackDeath");
            foreach (string female in new[] { "", "Female" })
            {
                string folder = "Characters/" + character.name + "/";
                Resources.Register(folder + "Pelvis" + female, Legs());
                Resources.Register(folder + "Belly" + female, Body());
                Resources.Register(folder + "Head" + female, Head());
            }
        }
        GameObject hat = Part("Hat", null, Vector3.zero);
        hat.AddComponent<CharacterAttachement>();
        Resources.Register("SharedCharacterAttachments/Hat", hat);
    }

    static RandomSoundCollection Sounds(string name)
    {
        RandomSoundCollection sounds = ScriptableObject.CreateInstance<RandomSoundCollection>();
        sounds.clips = new[] { AudioClip.Create(name, 4410, 1, 44100, false) };
        return sounds;
    }

    static Material WhiteMaterial(string name)
    {
        Material material = NewMaterial(name);
        material.SetColor("_Color", Color.white);
        return material;
    }

    /// <summary>
    /// A named body with a blank mesh, placed in character space (feet on the ground at z 0).
    /// </summary>
    static GameObject Part(string name, Transform parent, Vector3 position)
    {
        GameObject part = new GameObject(name);
        part.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
        part.AddComponent<MeshRenderer>().sharedMaterials = new[] { WhiteMaterial("Skin") };
        part.transform.position = position;
        if (parent != null)
        {
            part.transform.SetParent(parent, true);
        }
        return part;
    }

    static void Socket(Transform body, Vector3 localPosition)
    {
        Transform socket = new GameObject("JointSocket").transform;
        socket.SetParent(body, false);
        socket.localPosition = localPosition;
    }

    static GameObject Legs()
    {
        GameObject pelvis = Part("Pelvis", null, new Vector3(0, 0.9f, 0));
        Socket(pelvis.transform, new Vector3(0, 0.1f, 0));
        foreach (string side in new[] { "L", "R" })
        {
            float x = side == "L" ? -0.12f : 0.12f;
            GameObject leg = Part("Leg" + side, pelvis.transform, new Vector3(x, 0.5f, 0));
            // The foot lies along z: its toe and heel anchors are on its -y and +y axis.
            GameObject foot = Part("Foot" + side, leg.transform, new Vector3(x, 0.1125f, 0));
            foot.transform.rotation = Quaternion.Euler(-90, 0, 0);
        }
        return pelvis;
    }

    static GameObject Body()
    {
        GameObject belly = Part("Belly", null, new Vector3(0, 1.0f, 0));
        GameObject shoulders = Part("Shoulders", belly.transform, new Vector3(0, 1.4f, 0));
        Socket(shoulders.transform, new Vector3(0, 0.15f, 0));
        Part("ForearmL", shoulders.transform, new Vector3(-0.3f, 1.1f, 0));
        Part("ForearmR", shoulders.transform, new Vector3(0.3f, 1.1f, 0));
        new GameObject("Badge").transform.SetParent(belly.transform, false);
        return belly;
    }

    static GameObject Head()
    {
        GameObject head = Part("Head", null, new Vector3(0, 1.6f, 0));
        FrameAnimatedMesh face = head.AddComponent<FrameAnimatedMesh>();
        face.frameNames = new[] { "Default", "Blink" };
        face.frames = new[] { new Mesh { name = "Default" }, new Mesh { name = "Blink" } };
        new GameObject("Attachment_Hat").transform.SetParent(head.transform, false);
        return head;
    }
}
