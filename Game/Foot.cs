/*
 * Simulates one foot of a two-footed character by hand and pushes the resulting pose into its
 * rigidbody with MovePosition and MoveRotation. Each UpdateFoot call takes the one-shot inputs
 * queued by MoveForwards and MoveToHeight, applies acceleration, friction and downward speed, and
 * turns the foot toward an angle that depends on how far it is ahead of or behind the other foot.
 * When a released foot first needs to touch the ground, CalculateLanding steps a copy of its pose
 * forward to predict where and after how many frames it lands. That prediction drives crack
 * warnings, landing alignment, step trails, score claiming and heel or toe sounds. PreUpdateFoot
 * should run before UpdateFoot so the spacing between the feet is current, and StickToGround,
 * CanUnstick and ResetStuckTime manage a countdown that pins a grounded foot in place.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This handles one foot
/// </summary>
public class Foot
{
	/// <summary>
	/// Sole length in world units. It sets where solePos sits (half a length from the lower end),
	/// it is the overlap width used in crack tests through footCollision, and it is the length of
	/// the step trail.
	/// </summary>
	public float footLength = 0.25f;
	/// <summary>
	/// The toe and heel anchors are in local space. TransformPoint scales them by the foot's
	/// localScale before it rotates and offsets them, so they follow the size of the foot.
	/// </summary>
	public Vector3 toeAnchor = new Vector3 (0f, -0.19569f, -0.05f);
	public Vector3 heelAnchor = new Vector3 (0f, 0.06896f, -0.05f);
	
	public Quaternion rotationAtDeath;
	
	/// <summary>
	/// Time.time of the last real change to isAttachedToGround. It stays -1 until the first change,
	/// and attachedToGroundForTime measures from it.
	/// </summary>
	public float attachedToGroundChangedAtTime = -1;
	
	public CharacterRigidbody bodyContainer;
	
	public BiPed biPed;
	
	/// <summary>
	/// While the foot is airborne and this is true, UpdateFoot applies downward speed, computes the
	/// landing prediction once, and attaches the foot once its lowest point reaches 0.0625. Landing
	/// clears it.
	/// </summary>
	public bool needsToTouchGround;
	
	/// <summary>
	/// While __useBaseTransform is true, the pose properties read and write the Transform directly.
	/// Initialize turns it off. From then on the two cached fields hold the pose, and changes go
	/// through the rigidbody.
	/// </summary>
	private bool __useBaseTransform = true;
	public Vector3 __currentBasePosition = Vector3.zero;
	public Quaternion __currentRotation = Quaternion.identity;
	
	private ConfigurableJoint __jointToShin;
	
	/// <summary>
	/// Set on the first update of a flight that needs the ground, and -1 otherwise. A value of -1
	/// makes UpdateFoot run the landing prediction, and DrawFootStepEffect uses the time since it
	/// was set to fade the other foot's trail.
	/// </summary>
	float firstNeededToTouchGroundAtTime = -1;
	
	/// <summary>
	/// Velocity in units per second. UpdateFoot and CalculateLanding multiply it by the scaled
	/// deltaTime before adding it to the position.
	/// </summary>
	public Vector3 currentVelocity;
	
	bool __isAttachedToGround = true;
	
	/// <summary>
	/// Both sound flags become false each time the foot leaves the ground, so the next landing
	/// plays each sound at most once.
	/// </summary>
	public bool hasPlayedHeelSound = true;
	public bool hasPlayedToeSound = true;
	
	/// <summary>
	/// Becomes false on every landing and true again once the step's score has been claimed from
	/// the crack behind the foot.
	/// </summary>
	bool hasClaimedScoreForLastStep = true;
	
	public bool isLikelyToLandOnCrack = false;
	
	/// <summary>
	/// A negative value means no request. A value of zero or more is used by the next airborne
	/// update to move the lowest point of the foot to that height, and is then reset to -1.
	/// </summary>
	public float desiredYPos = -1;
	
	public bool shouldLandAtSamePositionAsOtherFoot = false;
	
	/// <summary>
	/// Each update eases speedVariance 3% toward desiredSpeedVariance. It is then used as the
	/// exponent on footSpeedVariance, so a variance of 0 gives a multiplier of 1 on both
	/// acceleration and max speed.
	/// </summary>
	public float speedVariance;
	
	public float desiredSpeedVariance;
	
	/// <summary>
	/// Set by MoveForwards. The acceleration is zeroed after one use, so each MoveForwards call
	/// pushes the foot for a single update.
	/// </summary>
	float currentMaxSpeed;
	
	float currentAcceleration;
	
	List<Vector3> points = new List<Vector3>();
	List<Vector3> heelPoints = new List<Vector3>();
	List<Vector3> letGoPoints = new List<Vector3>();
	
	/// <summary>
	/// Sole position captured whenever the foot attaches to or detaches from the ground.
	/// </summary>
	public Vector3 solePosWhenLastTouchingGround;
	
	/// <summary>
	/// Signed distance along the body's forward direction from the other sole to this one, positive
	/// when this foot is ahead. PreUpdateFoot refreshes it.
	/// </summary>
	float distanceToOtherFoot;
	
	/// <summary>
	/// While true during a flight, the sole's z is blended from where the foot was let go toward
	/// the predicted landing z as the foot drops. Every attach or detach change resets it.
	/// </summary>
	bool lerpToExpectedGroundedPosition = false;
	Vector3 solePosWhenLetGoOfFoot;
	
	/// <summary>
	/// Results of the landing prediction. expectedLandingFrame is measured in this foot's own
	/// frameCount, not in engine frames.
	/// </summary>
	Vector3 expectedLandingSolePosition;
	Quaternion expectedLandingRotation;
	int expectedLandingFrame = -1;
	
	/// <summary>
	/// World z where the current step trail starts. A value of -1 means no trail is drawn.
	/// </summary>
	float footStepEffectPosition = -1;
	Color footStepEffectColor;
	/// <summary>
	/// Created on first use in DrawEffect and reused for every draw after that.
	/// </summary>
	MaterialPropertyBlock footStepEffectColourProperties;
	
	bool hasSpawnedFootFeedback;
	
	public int frameCount;
	
	/// <summary>
	/// The rest pose comes from the body container's initial values. The rotation is combined with
	/// the biped's current base rotation, so the rest pose turns with the body.
	/// </summary>
	public float defaultX { get { return bodyContainer.initialPosition.x; } }
	public float defaultY { get { return bodyContainer.initialPosition.y; } }
	public Quaternion defaultRotation { get { return biPed.currentBaseRotation * bodyContainer.initialRotation; } }
	
	public float footCollision { get { return footLength; } }
	
	public Rigidbody footBody { get { return bodyContainer.body; } }
	
	public Transform transform { get { return bodyContainer.transform; } }
	public string name { get { return transform.name; } }
	
	public ConfigurableJoint jointToShin { get { return bodyContainer.joint; } }
	
	public void Initialize ()
	{
		// Marks the foot as grounded and kinematic, then copies the Transform pose into the cached
		// fields before __useBaseTransform is switched off. This order makes later reads of the
		// pose start from the real placement.
		isAttachedToGround = true;
		bodyContainer.isKinematic = true;
		__currentBasePosition = transform.position;
		__currentRotation = transform.rotation;
		__useBaseTransform = false;
		
		solePosWhenLastTouchingGround = solePos;
	}
	
	/// <summary>
	/// Left or right is decided only by whether the Transform's name ends in "L".
	/// </summary>
	public bool IsLeft { get { return name.EndsWith("L"); } }
	
	public bool hasFallenOver { get { return biPed != null && biPed.hasFallenOver; } }
	
	/// <summary>
	/// Seconds since the foot landed, or -1 while it is airborne.
	/// </summary>
	public float attachedToGroundForTime { get { return isAttachedToGround ? Time.time - attachedToGroundChangedAtTime : -1; } }
	
	#region Position and Rotation
	
	public Vector3 currentBasePosition {
		get {
			// After Initialize the getter returns the cached value. That value can be ahead of the
			// rigidbody until the physics step applies MovePosition.
			return __useBaseTransform ? transform.position : __currentBasePosition;
		} set {
			__currentBasePosition = value;
			if (__useBaseTransform)
				transform.position = __currentBasePosition;
			else if (footBody != null)
				footBody.MovePosition(__currentBasePosition);
		}
	}
	
	public Quaternion currentRotation {
		get {
			return __useBaseTransform ? transform.rotation : __currentRotation;
		} set {
			__currentRotation = value;
			if (__useBaseTransform)
				transform.rotation = __currentRotation;
			else if (footBody != null)
				footBody.MoveRotation(__currentRotation);
		}
	}
	
	public Vector3 currentScale {
		get {
			return transform.localScale;
		}
	}
	
	public Vector3 TransformPoint (Vector3 point)
	{
		// Applies scale, then rotation, then translation using the cached pose, so it reflects
		// changes made earlier in the same update.
		return currentBasePosition + currentRotation * Vector3.Scale(point, currentScale);
	}
	
	public Vector3 tippyToePos { get { return TransformPoint(toeAnchor); } }
	public Vector3 anklePos { get { return TransformPoint(jointToShin.anchor); } }
	public Vector3 heelPos { get { return TransformPoint(heelAnchor); } }
	/// <summary>
	/// Unlike the other points, this one uses the Transform itself rather than the cached pose.
	/// </summary>
	public Vector3 center { get { return transform.TransformPoint(bodyContainer.sharedMesh.bounds.center); } }
	
	public Vector3 solePos { get {
			//This is quite a complicated calculation!
			//We don't want to use the joint points themselves because this varies in length according to the scale of the foot
			Vector3 toePos = this.tippyToePos;
			Vector3 heelPos = this.heelPos;
			// The sole is placed half a foot length along forwardDirection from whichever end is
			// lower. For example, with footLength 0.25, forward along +z and a lowered toe at z
			// 1.0, solePos is at z 0.875. This keeps the sole point independent of foot scale.
			Vector3 headToHeelVector = forwardDirection * footLength * 0.5f;
			
			Vector3 tippyToHeelPos = Vector3.zero;
			if (toePos.y <= heelPos.y)
				tippyToHeelPos = toePos - headToHeelVector;
			else
				tippyToHeelPos = heelPos + headToHeelVector;
			
			return tippyToHeelPos;
		} }
	
	public bool heelIsLower { get { return heelPos.y < tippyToePos.y; } }
	
	public float lowestFootHeight { get { return Mathf.Min(tippyToePos.y, heelPos.y); } }
	
	#endregion
	
	/// <summary>
	/// Re-attach this foot to the ground
	/// </summary>
	public void ResurectFoot () {
		// Clears flight and crack state so the foot stands on the ground again. Setting
		// isAttachedToGround only triggers its side effects if the foot was airborne.
		isLikelyToLandOnCrack = false;
		isAttachedToGround = true;
		needsToTouchGround = false;
		rotationAtDeath = Quaternion.identity;
		
		currentVelocity = Vector3.zero;
		Yodo1ActivityControl.Instance.isCount = false;
		
		if (ground != null) {
			//Move the foot out of any crack it is inside of
			currentBasePosition += Vector3.forward * ground.MovementNeededToAvoidAnyCracks(solePos.z, footLength + 0.1f);
		}
		
		//Lets pretend we've just started hitting the ground
		firstNeededToTouchGroundAtTime = Time.time - 0.5f;
	}
	
	/// <summary>
	/// Whether or not the foot is attached to the ground
	/// </summary>
	public bool isAttachedToGround {
		get {
			return __isAttachedToGround;
		} set {
			// Only a real change does anything, so assigning the current value again does not
			// reset timers or the sole snapshot. Leaving the ground resets the landing and sound
			// state. Landing opens the step for scoring.
			if (value != __isAttachedToGround) {
				lerpToExpectedGroundedPosition = false;
				attachedToGroundChangedAtTime = Time.time;
				solePosWhenLastTouchingGround = solePos;
				
				if (value == false) {
					shouldLandAtSamePositionAsOtherFoot = false;
					isLikelyToLandOnCrack = false;
					firstNeededToTouchGroundAtTime = -1;
					hasPlayedHeelSound = false;
					hasPlayedToeSound = false;
				}
				else
					hasClaimedScoreForLastStep = false;
				__isAttachedToGround = value;
			}
		}
	}
	
	public void MoveForwards (float maxSpeed, float acceleration)
	{
		// Stores the values for the next UpdateFoot. They are applied only when the acceleration
		// is positive.
		currentMaxSpeed = maxSpeed;
		currentAcceleration = acceleration;
	}
	
	public void MoveToHeight (float yPos)
	{
		// Clamps the request at 0 and then raises it by 0.0625, the ground height used throughout
		// this class. For example, -0.2 becomes 0.0625 and 0.3 becomes 0.3625.
		desiredYPos = Mathf.Max(0, yPos);
		desiredYPos += 0.0625f;
	}
	
	bool doDebugPoints { get { return false; } }
	
	public Foot otherFoot { get {
			// Returns the first entry in biPed.feet that is not this foot, or null if there is
			// none.
			foreach (Foot foot in biPed.feet) {
				if (foot != this)
					return foot;
			}
			return null;
		} }

	public Vector3 forwardDirection { get { return biPed.currentBaseRotation * Vector3.forward; } }
	
	public void PreUpdateFoot ()
	{
		// Positive when this sole is ahead of the other sole along the body's forward direction.
		distanceToOtherFoot = Vector3.Dot((solePos - otherFoot.solePos), forwardDirection);
	}
	
	/// <summary>
	/// Returns 0 when grounded and 1000 when airborne with no need to land. Otherwise it returns
	/// the frames left before the predicted landing, which can go negative if the foot lands late.
	/// </summary>
	public int expectedToHitGroundInFrames { get { return isAttachedToGround ? 0 : (!needsToTouchGround ? 1000 : expectedLandingFrame - frameCount); } }
	
	public void DrawEffect (float start, float end, Color color, float alpha)
	{
		// Draws nothing for an empty or reversed range or for zero alpha. The fill colour is made
		// fully transparent and only the outline takes the given alpha, on a mesh scaled to 0.25
		// wide and end minus start long.
		if (end > start && alpha > 0) {
			if (footStepEffectColourProperties == null)
				footStepEffectColourProperties = new MaterialPropertyBlock();
			
			GlobalReferences refs = GlobalReferences.Instance;
			Color outlineColor = color;
			outlineColor.a = alpha;
			
			color.a = 0;
			
			footStepEffectColourProperties.SetColor("_Color", color);
			footStepEffectColourProperties.SetColor("_OutlineColor", outlineColor);
			Vector3 position = new Vector3(defaultX, 0.06298828f, start);
			Matrix4x4 matrix = Matrix4x4.TRS(position, Quaternion.identity, new Vector3(0.25f, 1f, end - start));
			SceneRender.DrawMesh(refs.FootStepEffectMesh, matrix, refs.footEffectMaterial, (int)Layers.Player, null, 0, footStepEffectColourProperties);
		}
	}
	
	public void DrawFootStepEffect ()
	{
		if (biPed.isChaser || biPed.isChallengeOpponent)
			return;
		if (footStepEffectPosition >= 0 && biPed.ground != null) {
			
			// Fades the trail in over the first 0.15 s after landing; for example, 0.075 s gives
			// 0.5. An airborne foot reports -1, which clamps to 0.
			float alpha = Mathf.InverseLerp(0f, 0.15f, attachedToGroundForTime);
			
			//When the other foot hits the ground, let the player see the trail of the previous step before it dissapears
			if (biPed.currentFoot != this && biPed.currentFoot.firstNeededToTouchGroundAtTime >= 0) {
				float timeNeededToTouchGroundFor = Time.time - biPed.currentFoot.firstNeededToTouchGroundAtTime;
				alpha *= Mathf.InverseLerp(0.15f, 0, timeNeededToTouchGroundFor);
			}
			
			if (biPed.deathType == BiPed.DeathType.Crack && biPed.footThatCausedDeath == this) {
				// This replaces the earlier alpha. It stays at 1 until 0.8 s after death and
				// reaches 0 at 1 s; for example, 0.9 s gives 0.5.
				alpha = Mathf.InverseLerp(1f, 0.8f, biPed.unscaledTimeSinceDeath);
			}
			
			if (Game.Instance.playerFadeAmount > 0) {
				alpha *= Utils.LinearInverse(Game.Instance.playerFadeAmount);
			}
			
			if (alpha > 0) {
				//Find the next crack after the footstep
				Crack crack = biPed.ground.ClosestCrackAfterPosition(footStepEffectPosition);
				Color outlineColor = footStepEffectColor;
				float end = float.MaxValue;
				float nextStart = float.MaxValue;
				if (crack != null) {
					Crack prevCrack = crack.prevCrack;
					bool crackIsFilled = crack.crackType == Crack.CrackType.FILLED;
					// For an open crack, the first segment stops just past the crack's start and
					// the second resumes just before its end, so the trail skips over the gap.
					if (!crackIsFilled) {
						end = crack.minPos + 0.0009765625f;
						nextStart = crack.maxPos - 0.0009765625f;
					}
					
					bool noRedStepEffect = World.Instance.noRedStepEffect;
					// The red outline has priority: first a foot overlapping an open crack, then
					// the lifted current foot. Otherwise the colour blends toward the combo-0
					// colour over 0.2 s after the previous crack loses its combo.
					if (crack.IsOverlapping(footStepEffectPosition + footLength / 2f, footLength) && !crackIsFilled && !noRedStepEffect)
						outlineColor = Color.red;
					else if (!biPed.hasGivenUpLiftingCurrentFoot && biPed.currentFoot == this && !noRedStepEffect)
						outlineColor = Color.red;
					else if (prevCrack != null && prevCrack.loseComboAtTime > 0) {
						outlineColor = Color.Lerp(outlineColor, Game.Instance.GetColorForCombo(0), Mathf.InverseLerp(prevCrack.loseComboAtTime, prevCrack.loseComboAtTime + 0.2f, Time.time));
					}
				}
				
				if (!World.Instance.noStepEffects) {
					DrawEffect(footStepEffectPosition, Mathf.Min(footStepEffectPosition + footLength, end), outlineColor, alpha);
					
					DrawEffect(nextStart, footStepEffectPosition + footLength, outlineColor, alpha);
				}
			}
		}
	}
	
	/// <summary>
	/// A value copy of the pose data, so CalculateLanding can step it forward without moving the
	/// real foot. Its solePos uses the same rule as Foot.solePos.
	/// </summary>
	public struct FootTransform {
		public Quaternion rotation;
		public Vector3 position;
		public Vector3 scale, heelAnchor, toeAnchor;
		public float footLength;
		public int frameCount;
		public Vector3 forwardDirection;
		
		public Vector3 toePos { get { return TransformPoint(toeAnchor); } }
		public Vector3 heelPos { get { return TransformPoint(heelAnchor); } }
		
		public Vector3 TransformPoint (Vector3 point)
		{
			return position + rotation * Vector3.Scale(point, scale);
		}
		
		public Vector3 solePos { get {
				Vector3 heelPos = this.heelPos;
				Vector3 toePos = this.toePos;
				if (toePos.y <= heelPos.y)
					return toePos - forwardDirection * footLength * 0.5f;
				return heelPos + forwardDirection * footLength * 0.5f;
			} }
		
		
		public float lowestFootHeight { get { return Mathf.Min(toePos.y, heelPos.y); } }
	}
	
	public static FootTransform CalculateLanding (Foot foot)
	{
		// Copies the current pose and then repeats the airborne physics one fixed step at a time.
		// The other foot's sole stays fixed at its current position for the whole prediction.
		FootTransform currentFrame = new FootTransform();
		currentFrame.position = foot.currentBasePosition;
		currentFrame.rotation = foot.currentRotation;
		currentFrame.scale = foot.currentScale;
		currentFrame.toeAnchor = foot.toeAnchor;
		currentFrame.heelAnchor = foot.heelAnchor;
		currentFrame.footLength = foot.footLength;
		currentFrame.forwardDirection = foot.forwardDirection;
		
		Vector3 currentVelocity = foot.currentVelocity;
		float deltaTime = Time.fixedDeltaTime * foot.biPed.currentSpeedMultiplier;
		
		Vector3 otherSolePos = foot.otherFoot.solePos;
		
		BiPed biPed = foot.biPed;
		
		float averageLegLength = foot.biPed.averageLegLength;
		
		Quaternion defaultRotation = foot.defaultRotation;
		
		//While we're on the ground, continually simulate the foot going down.
		//This is incredibly inefficient, but lets us know EXACTLY what will happen to the foot, let us predict exactly where the foot will land, and also accounts for framerate issues all in one go!
		bool isRunning = false;
		
		Vector3 forwardDirection = foot.forwardDirection;
		
		// The loop ends only when the lowest point reaches 0.0625 or Utils.IsValidVector rejects
		// the sole. frameCount counts every iteration, including the landing one.
		while (isRunning == false && Utils.IsValidVector(currentFrame.solePos)) {
			
			//Work out how much we've spread these feet out!
			//This will control how much the feet turn into the shin, making the locomotion look much more natural
			float distance = Vector3.Dot((currentFrame.solePos - otherSolePos), forwardDirection);
			
			//If we're going to lose control over this step, remove friction, to make the foot move faster forwards!
			currentVelocity.z *= GetFrictionChange(biPed.movementProperties.zFrictionWhenDroppingFoot, deltaTime);
			
			currentVelocity.y -= biPed.movementProperties.downSpeed * deltaTime;
			
			Quaternion targetRotation = defaultRotation;
			// The stride is turned into a fraction clamped to [-1, 1]. For example, with leg
			// length 1, spreadLengthOfFullAngle 0.5 and the foot 0.25 ahead, the fraction is 0.5,
			// so the foot pitches by half of footAngleWhenFullyStretched about x.
			float spreadDistance = Mathf.Clamp(distance / (averageLegLength * biPed.movementProperties.spreadLengthOfFullAngle), -1, 1);
			targetRotation *= Quaternion.AngleAxis(-biPed.movementProperties.footAngleWhenFullyStretched * spreadDistance, new Vector3(1, 0, 0));
			
			currentFrame.rotation = Quaternion.Slerp(currentFrame.rotation, targetRotation, GetRotationChangeRate(deltaTime));
			
			currentFrame.position += currentVelocity * deltaTime;
			
			if (currentFrame.lowestFootHeight <= 0.0625f) {
				// Moves the predicted pose so its lowest point sits exactly at y 0.
				currentFrame.position.y -= currentFrame.lowestFootHeight;
				isRunning = true;
			}
			
			currentFrame.frameCount++;
		}
		
		return currentFrame;
	}
	
	public static float GetRotationChangeRate (float deltaTime)
	{
		// deltaTime enters only through the exponent deltaTime * 120. Different step lengths
		// therefore change the blend through a power rather than linearly.
		return Utils.LinearInverse(Mathf.Pow(Utils.LinearInverse(0.15f), deltaTime * 120));
	}
	
	public static float GetFrictionChange (float friction, float deltaTime)
	{
		// At the fixed step the friction is returned unchanged. Otherwise it is raised to the
		// ratio of the steps. For example, friction 0.9 over half a step gives about 0.949, and
		// two such steps again give 0.9.
		if (Utils.IsAbout(deltaTime, Time.fixedDeltaTime))
			return friction;
		return Mathf.Pow(friction, deltaTime / Time.fixedDeltaTime);
	}
	
	public Ground ground { get { return biPed.ground; } }
	
	/// <summary>
	/// Updates the object. This should be done in LateUpdate because the physics are updated in the FixedUpdate
	/// </summary>
	public void UpdateFoot ()
	{
		// Every call moves the foot by one fixed step scaled by the biped's speed multiplier,
		// whatever the render frame time is.
		float deltaTime = Time.fixedDeltaTime * biPed.currentSpeedMultiplier;
		
		DrawDebug();
		
		Crack footLandedOn = null;

		//Don't move the foot if the player hasn't started stepping yet
		if (biPed.HasStartedStepping || !isAttachedToGround) {
			
			if (doDebugPoints) {
				if (points.Count > 50)
					points.RemoveAt(0);
				if (heelPoints.Count > 50)
					heelPoints.RemoveAt(0);
				
				if (!Utils.IsAbout(points.GetLastElementOrDefault(), tippyToePos, 0.001f))
					points.Add(tippyToePos);
				
				if (!Utils.IsAbout(heelPoints.GetLastElementOrDefault(), heelPos, 0.001f))
					heelPoints.Add(heelPos);
			}
			
			//Find the distance between our feet when walking
			float maxGroundedDistanceBetweenFeet = biPed.movementProperties.maxGroundedDistanceBetweenFeet;
			
			// Captured before this update moves the foot. The landing test below therefore uses
			// the height from the start of the update.
			float lowestFootHeight = this.lowestFootHeight;
			
			// Snapshot taken before this update. The destination values collect this update's
			// movement and are written back to __currentBasePosition.
			Vector3 startBasePosition = __currentBasePosition;
			Vector3 destinationToePos = tippyToePos;
			Vector3 destinationHeelPos = heelPos;
			Vector3 destinationSolePos = solePos;
			Vector3 destinationBasePosition = startBasePosition;
			
			//Make the speed variance lerp to the state it wants to be
			speedVariance = Mathf.Lerp(speedVariance, desiredSpeedVariance, 0.03f);
			
			//Add movement based on our acceleration values, and clamp to our max speed
			if (currentAcceleration > 0) {
				
				// For example, a footSpeedVariance of 1.2 and a speedVariance of 1 give a
				// multiplier of 1.2 on both acceleration and max speed.
				float varianceMultiplier = Mathf.Pow(biPed.movementProperties.footSpeedVariance, speedVariance);
				Vector3 forwardDir = forwardDirection;
				
				Vector3 targetVelocity = currentVelocity + forwardDir * deltaTime * currentAcceleration * varianceMultiplier;
				// The vertical part is removed before clamping, so only horizontal speed is
				// limited, and currentVelocity.y is left untouched.
				targetVelocity.y = 0;
				targetVelocity = Utils.ClampMagnitude(targetVelocity, currentMaxSpeed * varianceMultiplier);
				
				currentVelocity.x = targetVelocity.x;
				currentVelocity.z = targetVelocity.z;
				
				currentAcceleration = 0;
			}
			
			//The foot is flying through the air
			if (!isAttachedToGround) {
				if (needsToTouchGround) {
					// The landing is predicted only once per flight, on the first update that
					// needs the ground.
					if (firstNeededToTouchGroundAtTime < 0) {
						solePosWhenLetGoOfFoot = destinationSolePos;
						firstNeededToTouchGroundAtTime = Time.time;
						
						FootTransform landing = CalculateLanding(this);
						
						expectedLandingSolePosition = landing.solePos;
						expectedLandingRotation = landing.rotation;
						
						if (shouldLandAtSamePositionAsOtherFoot) {
							// Scales z velocity by the ratio of the distance to the other foot's
							// base to the predicted travel. For example, with the start at 0, the
							// other foot at 0.3 and a predicted landing at 0.6, z velocity is
							// halved. The prediction is then run again.
							currentVelocity.z *= ((otherFoot.currentBasePosition.z - startBasePosition.z) / (landing.position.z - startBasePosition.z));
							//Now calculate landing again, because it will have been modified by this frames physics!
							landing = CalculateLanding(this);
						}
						
						// Converts the prediction's relative frame count into this foot's absolute
						// frameCount.
						expectedLandingFrame = landing.frameCount + frameCount;
						
						if (biPed.ground != null) {
							Crack crack = biPed.ground.CrackOverlapping(landing.solePos.z, footCollision);
							if (crack != null) {
								isLikelyToLandOnCrack = true;
							}
						}
						
						if (doDebugPoints) {
							letGoPoints.Add(tippyToePos);
							letGoPoints.Add(heelPos);
							
							letGoPoints.Add(landing.toePos);
							letGoPoints.Add(landing.heelPos);
						}
					}
					
					// Downward speed is added only once the foot needs to land.
					currentVelocity.y -= biPed.movementProperties.downSpeed * deltaTime;
					currentAcceleration = 0;
				}
				
				// In the air, both the forward and sideways speed use the z friction for dropping
				// feet.
				currentVelocity.z *= GetFrictionChange(biPed.movementProperties.zFrictionWhenDroppingFoot, deltaTime);
				currentVelocity.x *= GetFrictionChange(biPed.movementProperties.zFrictionWhenDroppingFoot, deltaTime);

				//Change the velocity if it's too stretched!
				if (distanceToOtherFoot > maxGroundedDistanceBetweenFeet) {
					
					//Firstly, stop the feet from going up. If we don't do this, the character can "bounce" on their feet when they are near and stretching them.
					currentVelocity.y *= Mathf.Pow(0.65f, Mathf.InverseLerp(maxGroundedDistanceBetweenFeet, maxGroundedDistanceBetweenFeet + 0.05f, distanceToOtherFoot));
					
					//Now, stop them from going forwards
					currentVelocity.z *= Mathf.Pow(0.5f, Mathf.InverseLerp(maxGroundedDistanceBetweenFeet, maxGroundedDistanceBetweenFeet + 0.15f, distanceToOtherFoot));
					
					//And sideways
					currentVelocity.x *= Mathf.Pow(0.5f, Mathf.InverseLerp(maxGroundedDistanceBetweenFeet, maxGroundedDistanceBetweenFeet + 0.15f, distanceToOtherFoot));
				}
			} else {
				// While grounded, all three velocity components are damped.
				currentVelocity *= GetFrictionChange(biPed.movementProperties.zFrictionWhenTouchingGround, deltaTime);
			}
		
			Quaternion targetRotation = defaultRotation;
			float distance = Mathf.Clamp(distanceToOtherFoot / (biPed.averageLegLength * biPed.movementProperties.spreadLengthOfFullAngle), -1, 1);
			
			if (isAttachedToGround) {
				// A grounded foot stays flat until its stretch passes
				// angleGroundedFootFromStretchepPercentage, and then ramps from 0 to 1. When it is
				// behind and both feet are grounded, it stays flat down to -0.5. For example,
				// -0.75 becomes -0.375, and -1 stays -1.
				if (distance > biPed.movementProperties.angleGroundedFootFromStretchepPercentage) {
					distance = Mathf.InverseLerp(biPed.movementProperties.angleGroundedFootFromStretchepPercentage, 1, distance);
				} else if (distance > 0) {
					distance = 0;
				} else {
					if (otherFoot.isAttachedToGround) {
						if (distance > -0.5f)
							distance = 0;
						else {
							distance *= Mathf.InverseLerp(-0.5f, -1, distance);
						}
					}
				}
			} else if (lerpToExpectedGroundedPosition) {
				distance = 0;
			}		
			
			targetRotation *= Quaternion.AngleAxis(-biPed.movementProperties.footAngleWhenFullyStretched * distance, new Vector3(1, 0, 0));

			__currentRotation = Quaternion.Slerp(__currentRotation, targetRotation, GetRotationChangeRate(deltaTime));
			
			//Rotate the base position around the contact sphere to keep the foot attached to the ground, and to roll the ankle over for a stomping movement
			if (isAttachedToGround) {
				
				// The toe and heel positions were captured before the slerp below, so toeWasLower
				// describes the foot before this update's rotation and toeIsLower describes it
				// after.
				bool toeWasLower = destinationToePos.y < destinationHeelPos.y;
				bool toeIsLower = tippyToePos.y < heelPos.y;
				
				//Don't move up or down while we're attached to the ground!
				currentVelocity.y = 0;
				
				// The sole is held at y 0.0625 and moves only horizontally. The base is then
				// shifted by the gap between this target and the rotated sole, so the foot rolls
				// about its sole instead of lifting off.
				Vector3 targetSolePos = destinationSolePos + currentVelocity * deltaTime;
				
				targetSolePos.y = 0.0625f;
				
				if (IsStuckToGround) {
					// The upward offset from a stuck point decays as the timer falls and the force
					// shrinks by 15% each update. For example, a timer of 11 gives an offset of
					// about 0.33 times the force. The direction changes when the stuck point is
					// more than 0.1 ahead of the other sole.
					Vector3 stuckDir = new Vector3(0, 1, 0.8f);
					if (stuckToGroundAtPos.z > otherFoot.solePos.z + 0.1f) {
						stuckDir = new Vector3(0, 0.8f, -0.4f);
					}
					if (stuckToGroundTimer > 0) {
						targetSolePos = Vector3.Lerp(destinationSolePos, stuckToGroundAtPos + stuckDir * (Mathf.Lerp(0.5f, 0, StuckPercentage()) * stuckToGroundForce), 0.25f);
					} else {
						targetSolePos = Vector3.Lerp(destinationSolePos, stuckToGroundAtPos, 0.25f);
					}
					
					stuckToGroundForce *= 0.85f;
				}
				
				destinationBasePosition += targetSolePos - solePos;
				
				__currentBasePosition = destinationBasePosition;
				
				Crack crack = null;
				if (ground != null)
					crack = ground.CrackOverlapping(toeIsLower ? tippyToePos.z : heelPos.z);
				
				//Rotate the feet if we should to make them cross the crack
				bool shouldApplyRotationStraightAway = crack == null && (toeIsLower != toeWasLower || Quaternion.Angle(__currentRotation, defaultRotation) < 10);
				shouldApplyRotationStraightAway |= crack != null && crack.crackType == Crack.CrackType.WEB;
				if (shouldApplyRotationStraightAway) {
					crack = ground != null ? ground.CrackOverlapping(solePos.z, footCollision) : null;
				}
				
				//Tell the crack we've stepped off if we are on it!
				if (crack != null && ground != null) {
					//If our center is over this crack, we've fallen over
					if (!biPed.hasGivenUpLiftingCurrentFoot && biPed.currentFoot == this) {
						if (!IsStuckToGround)
							biPed.slidOverCrack = true;
					} else {
						crack.SteppedOn(this);
					}
				}
				
			} else {
				
				Vector3 destinationVelocityMovement = Vector3.zero;
				if (biPed.isChaser) {
					//We are trying to catch up to this foot!
					float differenceInBasePointX = defaultX - __currentBasePosition.x;
					destinationVelocityMovement = Vector3.right * (differenceInBasePointX * 2);
				}
				
				//If we're going to lose our balance, forget the friction values!
				destinationBasePosition += (destinationVelocityMovement + currentVelocity) * deltaTime;
				
				__currentBasePosition = destinationBasePosition;
				
				ClampFrontFoot();
				
				//This step is unstable, and the foot will end up hitting the ground very soon - lerp it towards where it will land
				if (needsToTouchGround) {
					if (lerpToExpectedGroundedPosition)	{
						//How close are we to that ground yet?
						float lerpAmount = Mathf.InverseLerp(solePosWhenLetGoOfFoot.y, 0.0625f, solePos.y);
						
						float targetZPosition = Mathf.Lerp(solePosWhenLetGoOfFoot.z, expectedLandingSolePosition.z, lerpAmount);
						
						destinationBasePosition.z += targetZPosition - solePos.z;
						
						__currentBasePosition = destinationBasePosition;
					}
					
					#region Land the foot on the ground if it has hit where it needs to be
					if (lowestFootHeight <= 0.0625f) {
						desiredYPos = 0.0625f;
						currentVelocity.y = 0;
						// If the biped has given up lifting, forward speed is cut to zero.
						// Otherwise the whole velocity is scaled once by the ground friction,
						// without a time-step correction.
						if (biPed.hasGivenUpLiftingCurrentFoot)
							currentVelocity.z = 0;
						else
							currentVelocity *= biPed.movementProperties.zFrictionWhenTouchingGround;

						// A fallen biped still clears needsToTouchGround, but the foot stays
						// detached and no trail is started.
						if (!hasFallenOver) {
							isAttachedToGround = true;
							Yodo1ActivityControl.Instance.isCount = true;
							if (shouldLandAtSamePositionAsOtherFoot) {
								destinationBasePosition.z += otherFoot.solePos.z - solePos.z;
								__currentBasePosition = destinationBasePosition;
							}
							
							//See if a crack was overlapped at that point!
							float heelOrToePos = heelIsLower ? heelPos.z : tippyToePos.z;
							footLandedOn = ground != null ? ground.FurthestCrackBeforePosition(heelOrToePos) : null;

							// The trail starts half a foot behind the sole, which is at the rear
							// edge of the foot in z.
							footStepEffectPosition = solePos.z - footLength * 0.5f;
							footStepEffectColor = Game.Instance.GetColorForCombo(0);
						}
						
						needsToTouchGround = false;
					}
					#endregion
				}
				
				//Make the foot land at whatever the arbitrary value we've set is
				//We probably don't want to do this if we're going to hit a crack!
				if (desiredYPos >= 0) {
					// This also runs on the landing update, after desiredYPos was set to 0.0625.
					// Vertical velocity keeps only downward correction, so raising the foot cannot
					// launch it upward.
					destinationBasePosition.y += desiredYPos - lowestFootHeight;
					desiredYPos = -1;
					currentVelocity.y = Mathf.Min(0, (destinationBasePosition.y - startBasePosition.y) / deltaTime);
				}
			}
			
			__currentBasePosition = destinationBasePosition;
			
			ClampFrontFoot();
		}
		
		// While the foot is grounded, the trail keeps following the sole as it slides.
		if (isAttachedToGround && footStepEffectPosition >= 0) {
			footStepEffectPosition = solePos.z - footLength * 0.5f;
		}
		
		//Claim our step! Give out our points for walking over bits that are ready to be claimed!
		if (hasClaimedScoreForLastStep == false && ground != null && isAttachedToGround) {
			// Score is claimed once per landing and only when this foot is no longer the lifted
			// current foot. If the sole has passed the centre of a following WEB crack's hole,
			// that crack is credited instead.
			if (biPed.hasGivenUpLiftingCurrentFoot || biPed.currentFoot != this) {
				hasClaimedScoreForLastStep = true;
				float heelOrToePos = tippyToePos.y < heelPos.y ? tippyToePos.z : heelPos.z;
				Crack crack = ground != null ? ground.FurthestCrackBeforePosition(heelOrToePos) : null;
				
				if (crack != null && crack.nextCrack != null && crack.nextCrack.crackType == Crack.CrackType.WEB) {
					if (solePos.z > crack.nextCrack.centerOfCrackHole.z)
						crack = crack.nextCrack;
				}
				
				if (crack != null) {
					crack.SteppedInBetween(this);
					
					footStepEffectColor = crack.currentComboColor;
					
					// Resetting the force makes CalculateStartingFootHeight return 0 until new
					// force builds up.
					stuckToGroundForce = 0;
				}
			}
		}
		
		if (isAttachedToGround) {
			bool nearDefaultRotation = Quaternion.Angle(__currentRotation, defaultRotation) < 5;
			
			LegsSliceProperties properties = biPed.properties;
			
			CharacterSlice torso = biPed.GetMatchingSlice((int)BodyPart.Torso);
			BodySliceProperties bodyProperties = null;
			if (torso != null)
				bodyProperties = torso.properties as BodySliceProperties;
				
			if (properties != null) {
				// Non-bystanders preload the next clips on every grounded update, choosing custom
				// paver sounds when the landing crack has them.
				if (!biPed.isBystander) {
					if (properties.allowWorldOverrideSounds && footLandedOn != null && World.Instance.paverSounds.HasCustom(footLandedOn)) {
						World.Instance.paverSounds.Preload(footLandedOn);
					} else {
						if (bodyProperties is BodySliceProperties) {
							RandomSoundCollectionHelper.PreloadNextClip(bodyProperties.overrideHeelStepSounds);
							RandomSoundCollectionHelper.PreloadNextClip(bodyProperties.overrideToeStepSounds);
						}
						RandomSoundCollectionHelper.PreloadNextClip(properties.heelStepSounds);
						RandomSoundCollectionHelper.PreloadNextClip(properties.toeStepSounds);
						RandomSoundCollectionHelper.PreloadNextClip(properties.specificRightHeelStepSounds);
						RandomSoundCollectionHelper.PreloadNextClip(properties.specificRightToeStepSounds);
					}
				}
				
				if (!hasPlayedHeelSound) {
					// The heel sound plays when the heel is lower and the toe sound when the toe
					// is lower. A foot within 5 degrees of rest plays both in the same update.
					// Sources are checked in this order: world paver sound, body override,
					// right-foot set when the initial x is positive, then the general set.
					if (heelIsLower || nearDefaultRotation) {
						RandomSoundCollection soundCollection = null;
						if (properties.allowWorldOverrideSounds && footLandedOn != null && World.Instance.paverSounds.HasCustom(footLandedOn)) {
							World.Instance.paverSounds.PlayHeel(footLandedOn);
						} else if (bodyProperties is BodySliceProperties && bodyProperties.overrideHeelStepSounds != null) {
							soundCollection = bodyProperties.overrideHeelStepSounds;
						} else if (bodyContainer.initialPosition.x > 0 && properties.specificRightHeelStepSounds != null) {
							soundCollection = properties.specificRightHeelStepSounds;
						} else {
							soundCollection = properties.heelStepSounds;
						}
						
						
						if (soundCollection != null)
							RandomSoundCollectionHelper.PlayNextSound(soundCollection, AudioMixerType.Foley);
						
						hasPlayedHeelSound = true;
					}
				}
				
				if (!hasPlayedToeSound) {
					if (!heelIsLower || nearDefaultRotation) {
						RandomSoundCollection soundCollection = null;
						if (properties.allowWorldOverrideSounds && footLandedOn != null && World.Instance.paverSounds.HasCustom(footLandedOn)) {
							World.Instance.paverSounds.PlayToe(footLandedOn);
						} else if (bodyProperties is BodySliceProperties && bodyProperties.overrideToeStepSounds != null) {
							soundCollection = bodyProperties.overrideToeStepSounds;
						} else if (bodyContainer.initialPosition.x > 0 && properties.specificRightToeStepSounds != null) {
							soundCollection = properties.specificRightToeStepSounds;
						} else {
							soundCollection = properties.toeStepSounds;
						}
						
						if (soundCollection != null)
							RandomSoundCollectionHelper.PlayNextSound(soundCollection, AudioMixerType.Foley);
						
						hasPlayedToeSound = true;
					}
				}
			}
		}
		
		// The cached pose is pushed into the rigidbody on every call, including before stepping
		// starts.
		footBody.MoveRotation(currentRotation);
		footBody.MovePosition(currentBasePosition);
	
		// frameCount advances only once stepping has started, which keeps it on the same scale as
		// expectedLandingFrame.
		if (biPed.HasStartedStepping)
			frameCount++;
	}
	
	void ClampFrontFoot ()
	{
	}
	
	public void DrawDebug ()
	{
		if (doDebugPoints) {
			for (int i = 0; i < points.Count - 1; i++) {
				Debug.DrawLine(points[i], points[i + 1]);
			}
			
			for (int i = 0; i < heelPoints.Count - 1; i++) {
				Debug.DrawLine(heelPoints[i], heelPoints[i + 1], Color.blue);
			}
			
			for (int i = 0; i < letGoPoints.Count; i++) {
				Debug.DrawRay(letGoPoints[i], Vector3.up * 0.5f, (i % 2) == 1 ?  Color.blue : Color.white);
			}
		}
	}
	
	/// <summary>
	/// Change the foot rotation, but keep the foot attached to the ground
	/// </summary>
	/// <param name="newRotation">New rotation.</param>
	public void ChangeRotationButKeepAnchoredToGround (Quaternion newRotation)
	{
		// Records both ends before the rotation, finds the sole point half a foot length from the
		// lower end along world forward, and keeps that point at y 0 or higher.
		Vector3 destinationToePos = tippyToePos;
		Vector3 destinationHeelPos = heelPos;
		
		currentRotation = newRotation;
		
		Vector3 tippyToHeelPos;
		Vector3 heelToToeVector = Vector3.forward * footLength * 0.5f;
		if (destinationToePos.y <= destinationHeelPos.y)
			tippyToHeelPos = destinationToePos - heelToToeVector;
		else
			tippyToHeelPos = destinationHeelPos + heelToToeVector;
		
		if (tippyToHeelPos.y < 0)
			tippyToHeelPos.y = 0;
		
		// Places the base so the end that is lower after rotation sits half a foot from that sole
		// point. The foot pivots on the ground instead of sinking or floating.
		if (tippyToePos.y < heelPos.y) {
			Vector3 targetSolePos = tippyToHeelPos + heelToToeVector;
			currentBasePosition = targetSolePos - Vector3.Scale(__currentRotation * toeAnchor, currentScale);
		} else {
			Vector3 targetSolePos = tippyToHeelPos - heelToToeVector;
			currentBasePosition = targetSolePos - Vector3.Scale(__currentRotation * heelAnchor, currentScale);
		}
	}
	
	public void StickToGround (Crack crack, int time)
	{
		// Pins the foot at its current sole with a fresh timer and no accumulated force.
		stuckToGroundCrack = crack;
		stuckToGroundTimer = time;
		stuckToGroundForce = 0;
		
		stuckToGroundAtPos = solePos;
	}
	
	public void ResetStuckTime (int time)
	{
		// Only the timer changes. The crack, the position and the force are all kept.
		stuckToGroundTimer = time;
	}
	
	protected Crack stuckToGroundCrack;
	protected int stuckToGroundTimer;
	protected float stuckToGroundForce;
	protected Vector3 stuckToGroundAtPos = Vector3.zero;
	
	public bool IsStuckToGround { get { return stuckToGroundTimer > 0; } }
	
	public float StuckPercentage ()
	{
		// The timer divided by 33, with no clamp. For example, 33 gives 1, 11 gives about 0.33,
		// and larger timers go above 1.
		return stuckToGroundTimer / 33f;
	}
	
	public bool CanUnstick (float force)
	{
		// Each call decrements the timer. When it reaches zero or below, the crack is told the
		// foot stepped off and the method returns true without adding force. For example, a timer
		// of 2 gives false on the first call and true on the second.
		stuckToGroundTimer--;
		if (stuckToGroundTimer <= 0) {
			if (stuckToGroundCrack != null) {
				stuckToGroundCrack.SteppedOff(this);
				stuckToGroundCrack = null;
			}
			
			return true;
		}
		
		stuckToGroundForce += force;
		
		return false;
	}
	
	public float CalculateStartingFootHeight ()
	{
		// Uses the same formula as the stuck offset in UpdateFoot. For example, a timer of 11 and
		// a force of 0.6 give about 0.2, and with no force it returns 0.
		if (stuckToGroundForce > 0)
			return Mathf.Lerp(0.5f, 0, stuckToGroundTimer / 33f) * stuckToGroundForce;
		return 0;
	}
}
