/// <summary>
/// The tag identifiers that spawns must match, kept as a stack: a chunk node notes count and puts
/// it back when its subtree is done, dropping what the subtree added. A pair with identifier 0
/// restricts nothing until it takes the identifier of the first spawn with its tag.
/// </summary>
public class RestrictedTagIdentifiers
{
    public struct Pair
    {
        public string tag;
        public int identifier;
        // A forced pair wins over the unforced ones of its tag.
        public bool hasBeenForced;
    }

    public Pair[] pairs = new Pair[16];
    public int count;

    public void AddPair(Pair pair)
    {
        if (count == pairs.Length)
        {
            System.Array.Resize(ref pairs, count * 2);
        }
        pairs[count++] = pair;
    }

    public void AddTagIdentifier(string tag, int identifier, bool hasBeenForced)
    {
        AddPair(new Pair { tag = tag, identifier = identifier, hasBeenForced = hasBeenForced });
    }

    /// <summary>
    /// Whether an asset whose tag has this identifier may spawn: the last forced pair of the tag
    /// decides, else the last one with an identifier. An asset identifier of 0 fits any.
    /// </summary>
    public bool Allows(string tag, int identifier)
    {
        int required = 0;
        bool forced = false;
        for (int i = 0; i < count; i++)
        {
            if (pairs[i].tag == tag && pairs[i].identifier != 0 && (pairs[i].hasBeenForced || !forced))
            {
                required = pairs[i].identifier;
                forced = pairs[i].hasBeenForced;
            }
        }
        return required == 0 || identifier <= 0 || identifier == required;
    }
}
