using System;
using UnityEngine;

/// <summary>
/// A mesh with named frames (a face's expressions): SetFrame shows the frame of that name on the
/// object's MeshFilter.
/// </summary>
public class FrameAnimatedMesh : MonoBehaviour
{
    public string[] frameNames = new string[0];
    public Mesh[] frames = new Mesh[0];
    public string currentFrame;

    public bool HasFrame(string frameName)
    {
        return Array.IndexOf(frameNames, frameName) >= 0;
    }

    public void SetFrame(string frameName)
    {
        int index = Array.IndexOf(frameNames, frameName);
        if (index >= 0 && frameName != currentFrame)
        {
            currentFrame = frameName;
            GetComponent<MeshFilter>().sharedMesh = frames[index];
        }
    }
}
