/// <summary>
/// A tag with the identifier that assets carrying the tag must have (0: any).
/// </summary>
[System.Serializable]
public class TagWithIdentifier
{
    public string tag;
    public int identifier;
}
