using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's bitmap font: one shared glyph mesh per character, all drawn with sharedMaterial.
/// </summary>
public class PCFFont : MonoBehaviour
{
    public static PCFFont Instance { get; private set; }

    public Material sharedMaterial;

    Dictionary<char, Mesh> glyphs = new Dictionary<char, Mesh>();

    void Awake()
    {
        Instance = this;
    }

    public Mesh ReferenceMesh(char character)
    {
        Mesh mesh;
        if (!glyphs.TryGetValue(character, out mesh))
        {
            mesh = new Mesh();
            mesh.name = character.ToString();
            glyphs[character] = mesh;
        }
        return mesh;
    }
}
