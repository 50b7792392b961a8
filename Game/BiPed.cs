using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The legs slice of a character and the character as a whole: its feet walk it along its ground,
/// and it falls over when it dies. The player's biped (Instance) lifts its current foot forward
/// while the screen is held and drops it when let go, then switches feet.
/// </summary>
public class BiPed : CharacterSlice
{
    public enum DeathType
    {
        None,
        Crack,
        MenuSwap,
        // An activity run out of steps or time.
        ActivityMissionFailed,
        // An activity run that reached its goal.
        ActivityMissionWon,
    }

    [System.Serializable]
    public class MovementProperties
    {
        // Lifting: height of the foot and how it speeds forward.
        public float footLiftHeight = 0.3f;
        public float footMaxSpeed = 2.5f;
        public float footAcceleration = 20f;
        // Dropping: how fast a let-go foot falls.
        public float downSpeed = 30f;
        // Velocity kept each fixed step.
        public float zFrictionWhenDroppingFoot = 0.95f;
        public float zFrictionWhenTouchingGround = 0.5f;
        public float maxGroundedDistanceBetweenFeet = 0.6f;
        // Foot tilt with the spread of the feet, in leg lengths and degrees.
        public float spreadLengthOfFullAngle = 1f;
        public float footAngleWhenFullyStretched = 30f;
        public float angleGroundedFootFromStretchepPercentage = 0.5f;
        public float footSpeedVariance = 1f;
    }

    public static BiPed Instance { get; private set; }
    // The dead character kept on show in the menus.
    public static BiPed ActiveDeadInstance;

    public static Vector3 InstancePos
    {
        get { return Instance != null ? Instance.feetCenter : Vector3.zero; }
    }

    public new LegsSliceProperties properties
    {
        get { return base.properties as LegsSliceProperties; }
    }

    public MovementProperties movementProperties = new MovementProperties();
    public BodySlice desiredBodySlice;
    public HeadSlice desiredHeadSlice;
    public Ground ground;
    public List<Foot> feet = new List<Foot>();
    // The foot that the next (or this) hold lifts.
    public Foot currentFoot;
    public CharacterRigidbody pelvis;
    public bool HasStartedStepping;
    // The current foot was let go and is dropping.
    public bool hasGivenUpLiftingCurrentFoot;
    public bool slidOverCrack;
    public float currentSpeedMultiplier = 1f;
    public float averageLegLength = 1f;
    public bool hasFallenOver;
    public DeathType deathType;
    public Foot footThatCausedDeath;
    public bool isReversingDeath;
    public float timeSinceBurned = float.MaxValue;
    public float TimeSinceMonsterCollision = float.MaxValue;
    float unscaledTimeOfDeath;
    int distanceWalked;

    public float unscaledTimeSinceDeath
    {
        get { return hasFallenOver ? Game.unscaledTime - unscaledTimeOfDeath : 0; }
    }

    Vector3 feetCenter
    {
        get
        {
            Vector3 sum = Vector3.zero;
            foreach (Foot foot in feet)
            {
                sum += foot.solePos / feet.Count;
            }
            return feet.Count > 0 ? sum : currentBasePosition;
        }
    }

    CharacterSlice[] wholeBody
    {
        get { return new CharacterSlice[] { this, desiredBodySlice, desiredHeadSlice }; }
    }

    /// <summary>
    /// The player's character from the saved selection of each part, standing on the main ground.
    /// </summary>
    public static BiPed SpawnPlayer()
    {
        bool female = Inventory.Instance.BeFemale.Bool;
        Instance = (BiPed)CreateSlice(Type.Legs, Inventory.GetSelectionValueForSliceType((int)Type.Legs).Value, female);
        Instance.desiredBodySlice = (BodySlice)CreateSlice(Type.Body, Inventory.GetSelectionValueForSliceType((int)Type.Body).Value, female);
        Instance.desiredHeadSlice = (HeadSlice)CreateSlice(Type.Head, Inventory.GetSelectionValueForSliceType((int)Type.Head).Value, female);
        // No turntable holds these parts, so they find their legs through the forced connection.
        Instance.desiredBodySlice.forcedBiPedConnection = Instance;
        Instance.desiredHeadSlice.forcedBiPedConnection = Instance;
        Instance.ground = Ground.MainPlayerInstance;
        // It stands at its spawn in the first chunk, facing along the ground.
        Instance.Rebase(Vector3.forward * Game.Instance.characterSpawnOffsetInChunk, Quaternion.identity);
        return Instance;
    }

    public override void NewBodyAdded(CharacterRigidbody body)
    {
        if (body.IsPelvis)
        {
            // The body slice hangs off the pelvis.
            connectChildrenWithBody = body;
            pelvis = body;
        }
        if (body.IsFoot)
        {
            body.foot = new Foot();
            body.foot.bodyContainer = body;
            body.foot.biPed = this;
            feet.Add(body.foot);
        }
    }

    protected override void SliceCreated()
    {
        float legLengths = 0;
        foreach (Foot foot in feet)
        {
            foot.Initialize();
            legLengths += pelvis != null ? Vector3.Distance(pelvis.initialPosition, foot.bodyContainer.initialPosition) : averageLegLength;
        }
        averageLegLength = legLengths / feet.Count;
        currentFoot = feet[0];
    }

    /// <summary>
    /// Each frame: loads and places the parts at the biped's base, joins them and draws the
    /// footprints.
    /// </summary>
    public void UpdateWholeBody()
    {
        foreach (CharacterSlice slice in wholeBody)
        {
            if (slice != null)
            {
                slice.zoomedInAmount = 1;
                slice.AttemptCreation(currentBasePosition, currentBaseRotation);
                slice.Update();
            }
        }
        foreach (Foot foot in feet)
        {
            foot.DrawFootStepEffect();
        }
    }

    /// <summary>
    /// The player's step, each fixed step: holding lifts the current foot and moves it forward,
    /// letting go drops it, and once it is down the other foot is next.
    /// </summary>
    public override void FixedUpdate()
    {
        if (this != Instance || gameObject == null)
        {
            return;
        }
        if (isReversingDeath)
        {
            Revive();
        }
        bool held = Game.Instance.IsInGameplay && Game.Instance.IsInputHeld && !hasFallenOver;
        HasStartedStepping |= held;
        if (hasGivenUpLiftingCurrentFoot)
        {
            if (currentFoot.isAttachedToGround)
            {
                if (!hasFallenOver)
                {
                    Mission.Instance.OnAction(MissionInfo.ActionType.Step);
                    // The walk adds the distance newly reached to the total.
                    int distance = Game.Instance.GetDistanceForWorldPosition(InstancePos.z);
                    Inventory.Instance.TotalDistanceReached.Value += Mathf.Max(0, distance - distanceWalked);
                    distanceWalked = Mathf.Max(distance, distanceWalked);
                }
                currentFoot = currentFoot.otherFoot;
                hasGivenUpLiftingCurrentFoot = false;
                slidOverCrack = false;
            }
        }
        else if (held)
        {
            // A foot held by a web comes free only after being pulled for a while.
            if (!currentFoot.IsStuckToGround || currentFoot.CanUnstick(Time.fixedDeltaTime))
            {
                currentFoot.isAttachedToGround = false;
                currentFoot.MoveToHeight(movementProperties.footLiftHeight);
                currentFoot.MoveForwards(movementProperties.footMaxSpeed, movementProperties.footAcceleration);
            }
        }
        else if (!currentFoot.isAttachedToGround)
        {
            currentFoot.needsToTouchGround = true;
            hasGivenUpLiftingCurrentFoot = true;
        }
        foreach (Foot foot in feet)
        {
            foot.PreUpdateFoot();
        }
        foreach (Foot foot in feet)
        {
            foot.UpdateFoot();
        }
    }

    /// <summary>
    /// Ends the run: the character falls over, the first cause is kept.
    /// </summary>
    public void FallOver(DeathType type, Foot causedBy)
    {
        if (hasFallenOver)
        {
            return;
        }
        hasFallenOver = true;
        deathType = type;
        footThatCausedDeath = causedBy;
        unscaledTimeOfDeath = Game.unscaledTime;
        foreach (Foot foot in feet)
        {
            foot.rotationAtDeath = foot.currentRotation;
        }
        if (type == DeathType.Crack)
        {
            RandomSoundCollectionHelper.PlayNextSound(properties.crackDeathSounds, AudioMixerType.Foley);
        }
        Debug.Log(properties.characterProperties.name + " fell over: " + type);
        if (this == Instance)
        {
            Mission.Instance.OnFall();
            Game.Instance.GameEnded();
        }
    }

    public void StartRevive()
    {
        isReversingDeath = hasFallenOver;
    }

    void Revive()
    {
        foreach (Foot foot in feet)
        {
            foot.ResurectFoot();
        }
        hasFallenOver = false;
        isReversingDeath = false;
        hasGivenUpLiftingCurrentFoot = false;
        deathType = DeathType.None;
        footThatCausedDeath = null;
    }

    /// <summary>
    /// Places all three parts at a new base, still and in their initial pose.
    /// </summary>
    public void RebaseWholeBody(Vector3 basePos, Quaternion baseRot)
    {
        foreach (CharacterSlice slice in wholeBody)
        {
            if (slice != null)
            {
                slice.Rebase(basePos, baseRot);
            }
        }
        foreach (Foot foot in feet)
        {
            foot.__currentBasePosition = foot.transform.position;
            foot.__currentRotation = foot.transform.rotation;
        }
    }

    /// <summary>
    /// Turns a body the given fraction of the way back to its slice's facing.
    /// </summary>
    public static void FaceForward(CharacterRigidbody body, float amount)
    {
        body.body.MoveRotation(Quaternion.Slerp(body.body.rotation, body.parentSlice.currentBaseRotation * body.initialRotation, amount));
    }

    public static void UpdateActiveDeadInstance()
    {
        if (ActiveDeadInstance != null)
        {
            ActiveDeadInstance.UpdateWholeBody();
        }
    }

    public static void UpdateActiveDeadInstanceBodyProperties()
    {
        if (ActiveDeadInstance != null)
        {
            foreach (CharacterSlice slice in ActiveDeadInstance.wholeBody)
            {
                if (slice != null)
                {
                    slice.UpdateBodyProperties();
                }
            }
        }
    }

    public static void DestroyActiveDeadInstance()
    {
        if (ActiveDeadInstance != null)
        {
            foreach (CharacterSlice slice in ActiveDeadInstance.wholeBody)
            {
                if (slice != null)
                {
                    slice.Destroy();
                }
            }
            ActiveDeadInstance = null;
        }
    }

    // The foot further forward.
    public Foot inFrontFoot
    {
        get { return currentFoot.solePos.z >= currentFoot.otherFoot.solePos.z ? currentFoot : currentFoot.otherFoot; }
    }

    // The head the prize machine's claw holds and the belly it flings, of the whole
    // character, and the belly's centre of mass (the base when there is no belly).
    public CharacterRigidbody head
    {
        get
        {
            foreach (CharacterRigidbody body in AllBodies.ForBiPed(this))
            {
                if (body.IsHead)
                {
                    return body;
                }
            }
            return null;
        }
    }

    public CharacterRigidbody belly
    {
        get
        {
            foreach (CharacterRigidbody body in AllBodies.ForBiPed(this))
            {
                if (body.IsBelly)
                {
                    return body;
                }
            }
            return null;
        }
    }

    public Vector3 bellyCenter
    {
        get { return belly != null ? belly.centerOfMassPos : currentBasePosition; }
    }

    // The body and head a corpse keeps, whatever the turntable shows since.
    public BodySlice forcedBodySlice;
    public HeadSlice forcedHeadSlice;
}
