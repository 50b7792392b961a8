using UnityEngine;

/// <summary>
/// One crack across the pavement, a gap from minPos to maxPos along z, linked to the cracks
/// before and after it on its ground. The paver after a crack (up to the next crack) is where a
/// clean step lands.
/// </summary>
public class Crack
{
    public enum CrackType
    {
        NORMAL,
        // Filled in: safe to step on.
        FILLED,
        // A web holds a foot that steps on it for a while.
        WEB,
        EXPLOSIVE,
    }

    // How long after a scored step the next one keeps the combo going.
    public const float ComboTime = 2f;

    public Ground ground;
    public Crack prevCrack;
    public Crack nextCrack;
    public int crackIndex;
    public CrackType crackType;
    public float minPos;
    public float maxPos;
    public int customPaverColorIndex = -1;
    public bool hasBeenSteppedInBetween;
    public int combo;
    public float loseComboAtTime = -1;
    public Color currentComboColor;
    Foot stuckFoot;

    public Vector3 centerOfCrackHole
    {
        get { return new Vector3(0, 0, (minPos + maxPos) * 0.5f); }
    }

    /// <summary>
    /// Whether a stretch of the given length centred at pos reaches into the crack.
    /// </summary>
    public bool IsOverlapping(float pos, float length)
    {
        return pos - length * 0.5f < maxPos && pos + length * 0.5f > minPos;
    }

    /// <summary>
    /// A foot standing on the crack: a filled crack is safe, a web holds the foot, any other
    /// crack kills.
    /// </summary>
    public void SteppedOn(Foot foot)
    {
        if (crackType == CrackType.FILLED)
        {
            return;
        }
        if (crackType == CrackType.WEB)
        {
            if (stuckFoot != foot)
            {
                stuckFoot = foot;
                foot.StickToGround(this, 33);
            }
            return;
        }
        foot.biPed.FallOver(BiPed.DeathType.Crack, foot);
    }

    public void SteppedOff(Foot foot)
    {
        if (stuckFoot == foot)
        {
            stuckFoot = null;
        }
    }

    /// <summary>
    /// A foot landed clear of cracks on the paver after this crack: the paver scores once. The
    /// combo goes on when the ground's previous scored step was less than ComboTime ago.
    /// </summary>
    public void SteppedInBetween(Foot foot)
    {
        if (hasBeenSteppedInBetween || ground.CrackOverlapping(foot.solePos.z, foot.footLength) != null)
        {
            return;
        }
        Crack lastScored = ground.lastScoredCrack;
        combo = lastScored != null && Time.time < lastScored.loseComboAtTime ? lastScored.combo + 1 : 0;
        hasBeenSteppedInBetween = true;
        loseComboAtTime = Time.time + ComboTime;
        currentComboColor = Game.Instance.GetColorForCombo(combo);
        ground.lastScoredCrack = this;
        ground.score++;
        Debug.Log("Step scored: " + ground.score + " (combo " + combo + ")");
        if (hasCoin || isCoinBag)
        {
            Game.Instance.CollectCoin(this, foot.solePos);
        }
        if (isFirstCrackOfCheckpoint)
        {
            Game.Instance.PassCheckpoint(this);
        }
    }

    // What the chunk that laid this crack put there. The paver after the crack runs from
    // localStartPoint in its chunk, length long and width wide (scale is its size), drawn at
    // localChunkTransformMatrix unless it draws itself or a custom object stands in for it;
    // collision is its box.
    public class Obstacle
    {
        public class Info
        {
            public GameObject visual;
        }

        public Info info;
        public GameObject visual;
    }

    public float localStartPoint;
    public float length;
    public float width;
    public Vector3 scale;
    public Matrix4x4 localChunkTransformMatrix;
    public BoxCollider collision;
    public bool isSelfDrawn;
    public GameObject customObject;
    public GameObject customSound;
    public Obstacle obstacle;
    public bool hasCoin;
    public bool isCoinBag;
    public bool isFirstCrackOfCheckpoint;

    /// <summary>
    /// Takes the crack out of its ground's list.
    /// </summary>
    public static void Destroy(Crack crack)
    {
        Ground ground = crack.ground;
        if (crack.prevCrack != null)
        {
            crack.prevCrack.nextCrack = crack.nextCrack;
        }
        else if (ground.firstCrack == crack)
        {
            ground.firstCrack = crack.nextCrack;
        }
        if (crack.nextCrack != null)
        {
            crack.nextCrack.prevCrack = crack.prevCrack;
        }
        else if (ground.lastCrack == crack)
        {
            ground.lastCrack = crack.prevCrack;
        }
        crack.prevCrack = null;
        crack.nextCrack = null;
    }
}
