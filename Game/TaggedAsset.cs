using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prefab under Resources that level chunks spawn by its tags. It loads in the background the
/// first time a chunk asks whether it can be made.
/// </summary>
[System.Serializable]
public class TaggedAsset
{
    [System.Serializable]
    public struct Tag
    {
        public string tag;
        // Which variant of the tag (a style, a colour) this asset is; 0 for none.
        public int identifier;
    }

    public string path;
    // Spawned as a live copy instead of being baked into the chunk's meshes.
    public bool isDynamic;
    public List<Tag> tags = new List<Tag>();
    public Object loadedAsset;
    ResourceRequest request;

    public bool canInstantiate
    {
        get
        {
            if (request == null)
            {
                request = Resources.LoadAsync(path);
            }
            if (request.isDone)
            {
                loadedAsset = request.asset;
            }
            return request.isDone;
        }
    }

    public Object InstantiateAsset()
    {
        if (loadedAsset == null)
        {
            loadedAsset = Resources.Load(path);
        }
        return Object.Instantiate(loadedAsset);
    }
}
