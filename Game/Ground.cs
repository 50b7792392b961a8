/// <summary>
/// A straight strip of pavement along z, with its cracks in a linked list ordered by position.
/// </summary>
public class Ground
{
    // The ground the player walks on.
    public static Ground MainPlayerInstance;

    public Crack firstCrack;
    public Crack lastCrack;
    public Crack lastScoredCrack;
    public int score;

    /// <summary>
    /// Adds a crack from minPos to maxPos after the last one.
    /// </summary>
    public Crack AddCrack(float minPos, float maxPos, Crack.CrackType crackType = Crack.CrackType.NORMAL)
    {
        Crack crack = new Crack { ground = this, minPos = minPos, maxPos = maxPos, crackType = crackType, prevCrack = lastCrack };
        if (lastCrack != null)
        {
            crack.crackIndex = lastCrack.crackIndex + 1;
            lastCrack.nextCrack = crack;
        }
        else
        {
            firstCrack = crack;
        }
        lastCrack = crack;
        return crack;
    }

    /// <summary>
    /// The first crack that a stretch of the given width centred at z reaches into, or null; with
    /// no width, the crack that z lies in.
    /// </summary>
    public Crack CrackOverlapping(float z, float width = 0)
    {
        for (Crack crack = firstCrack; crack != null; crack = crack.nextCrack)
        {
            if (crack.IsOverlapping(z, width))
            {
                return crack;
            }
        }
        return null;
    }

    /// <summary>
    /// The first crack that ends after z.
    /// </summary>
    public Crack ClosestCrackAfterPosition(float z)
    {
        for (Crack crack = firstCrack; crack != null; crack = crack.nextCrack)
        {
            if (crack.maxPos > z)
            {
                return crack;
            }
        }
        return null;
    }

    /// <summary>
    /// The last crack that starts at or before z.
    /// </summary>
    public Crack FurthestCrackBeforePosition(float z)
    {
        Crack found = null;
        for (Crack crack = firstCrack; crack != null && crack.minPos <= z; crack = crack.nextCrack)
        {
            found = crack;
        }
        return found;
    }

    /// <summary>
    /// How far forward a stretch of the given width centred at z must move to be clear of every
    /// crack.
    /// </summary>
    public float MovementNeededToAvoidAnyCracks(float z, float width)
    {
        float movement = 0;
        Crack crack;
        while ((crack = CrackOverlapping(z + movement, width)) != null)
        {
            movement = crack.maxPos + width * 0.5f - z;
        }
        return movement;
    }

    // Coins may lie on this ground's pavers.
    public bool allowCoins = true;
}
