/*
 * Sends mesh draws to Graphics.DrawMesh: the bool overload maps castShadows to ShadowCastingMode
 * On or Off, and the position overload builds a unit-scale TRS matrix; both end in the full
 * overload.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The game's one way to draw a mesh this frame; hands the draw to Graphics.DrawMesh.
/// </summary>
public static class SceneRender
{
    public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null, int submeshIndex = 0, MaterialPropertyBlock materialPropertyBlock = null, bool castShadows = true, bool receiveShadows = true)
    {
        DrawMesh(mesh, matrix, material, layer, camera, submeshIndex, materialPropertyBlock, castShadows ? ShadowCastingMode.On : ShadowCastingMode.Off, receiveShadows);
    }

    public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock materialPropertyBlock, ShadowCastingMode castShadows, bool receiveShadows)
    {
        // Graphics.DrawMesh queues the mesh for the current frame only, so a mesh must be drawn
        // again every frame it should show.
        Graphics.DrawMesh(mesh, matrix, material, layer, camera, submeshIndex, materialPropertyBlock, castShadows, receiveShadows);
    }

    // The world select's minimaps.
    public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
    {
        // The camera is left null, so every camera draws the mesh, with shadows cast and received.
        DrawMesh(mesh, Matrix4x4.TRS(position, rotation, Vector3.one), material, layer);
    }
}
