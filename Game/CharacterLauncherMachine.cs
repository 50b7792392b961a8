/*
 * Runs a prize wheel and claw machine: it spins a wheel to a weighted random rarity, flings the
 * player's ragdoll onto a tile of collectible character pieces, unlocks the piece on that tile and
 * either shows it or awards coins for a repeat. A launch entry point clears old state and fires
 * the "StartLaunch" animator trigger. StartLaunch picks the prize tile and sets the wheel's
 * stopping point. LateUpdate spins and draws the wheel and tiles. HitPlayer arms the flight, and
 * FixedUpdate drives the ragdoll to the tile and opens the capsule on landing. Shared sentinel
 * fields (-1 for "not yet") link these steps, so they need to run in that order; LaunchFinished
 * then allows the next launch.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System.Linq;

public class CharacterLauncherMachine : MonoBehaviour {
	public Transform cameraPosition;
	public Transform cameraLookat;
	public Transform defaultCameraPosition;
	public Transform defaultCameraLookat;
	public Transform finalCameraPosition;
	public Transform finalCameraLookat;
	/// <summary>
	/// Rarity index that, when zero or more, limits the next prize pick to that launch type; both
	/// pick methods reset it to -1 after reading it, so it applies once.
	/// </summary>
	public int overrideSelection = -1;
	/// <summary>
	/// Multiplier on the weight of not-yet-owned pieces; StartLaunch sets it back to 1, so a raised
	/// value lasts one launch.
	/// </summary>
	public int newModifier = 1;
	Transform headPos;

	Transform collectedCapsuleZPos;
	Transform collectedCapsulePos;
	float collectedItemRotation;
	public float collectedItemRotationSpeed = 0.5f;

	public GameObject initialUICanvas;
	public Transform collectedCapsuleTop;
	public Transform collectedCapsuleBottom;
	public Transform collectedItemPosition;
	public float finalCapsulePositionFromCamera;

	public GameObject sparklesTransform;
	public FontRenderer newPieceText;
	public FontRenderer oldPieceText;
	public FontRenderer unlockedCharacterText;
	public FontRenderer unlockedCharacterRarityText;
	public FontRenderer unlockedCharacterAmountText;
	public FontRenderer coinsAwardedText;

	public MeshButton[] purchaseButtons;

	public bool shouldSelectedBeInverted;
	public bool spawnUnlockedSlice;
	public bool spawnCoinRewards;
	public bool suppressInitialUI;

	public Vector3 groundedCameraFollowOffset;
	public float groundedCameraLookatHeight = 1f;
	public float followPlayerCameraDrag = 0.5f;
	public float followPlayerCameraAcceleration = 10f;
	public float lookAtCharacterInTheAirForLength = 1f;

	public Vector3 capsuleOffset;

	public float animatedAmountToAnimatableCamera;
	public float animatedAmountToFinalCamera;
	public float animatedAmountToGroundedCamera;

	public Color greyTileColor = Color.gray;

	public AudioSource wheelSpinAudioSource;
	public AudioSource clawMovementAudioSource;
	public AudioClip clawStopMovingSound;
	public bool hasClawStoppedMoving;

	public float[] typeHeightOffsets;
	public float[] typeSpawnScales;

	float lastPlayedSpinnerTickAtTime = -1f;

	/// <summary>
	/// Wheel position in wedge units: each integer is one wedge, and Mod(round(value),
	/// launchTypes.Length) gives its launch type. It is never reset, so each spin continues from
	/// where the last one stopped.
	/// </summary>
	float rotatedToIndex;
	/// <summary>
	/// Wheel speed in wedges per 60 Hz step, decayed by friction in LateUpdate.
	/// </summary>
	float velocity;
	/// <summary>
	/// Fraction of wheel speed kept per 60 Hz step; its natural log divides the stop-distance
	/// formulas, so it must lie strictly between 0 and 1.
	/// </summary>
	public float friction;

	public float launchVelocity = 5f;
	/// <summary>
	/// Timestamps here use -1 to mean "not happened in this launch".
	/// </summary>
	float startLaunchAtTime = -1f;
	/// <summary>
	/// Negative means the player has not been hit. HitPlayer sets -100 as a request, and the next
	/// FixedUpdate with a ragdoll present replaces it with Time.time; checks for &gt;= 0 therefore
	/// ignore the pending value.
	/// </summary>
	float hitPlayerAtTime = -1f;
	float landedOnSelectedAtTime = -1f;
	/// <summary>
	/// Tile the ragdoll came down on, or -1 while still in the air or before a launch.
	/// </summary>
	int playerLandedOnTile = -1;
	float playerLandedAtTime = -1f;
	/// <summary>
	/// Tile chosen by the weighted pick; the flight in FixedUpdate aims at it.
	/// </summary>
	int desiredLandingTile = -1;
	public float pickUpHeadSpeed = 120f;
	public float pickUpHeadFriction = 0.8f;
	public float dragBellySpeed = 200f;
	public float dragBellyFriction = 0.65f;
	public float applyForceForTime = 0.25f;

	/// <summary>
	/// Z the grounded camera follows. It uses the belly's z, falling back to 0 when the belly is
	/// missing or its z is not finite.
	/// </summary>
	public float currentZFocus {
		get {
			float z = 0f;
			if (BiPed.Instance != null && BiPed.Instance.belly) {
				z = BiPed.Instance.belly.transform.position.z;
				if (!z.IsFinite ()) {
					z = 0f;
				}
			}
			
			// After landing, the focus eases over 0.75 s from the belly to the landed tile's z, so
			// the camera settles on the capsule even if the ragdoll keeps sliding.
			if (hitPlayerAtTime >= 0f && playerLandedOnTile >= 0) {
				float afterLandedZ = GetPositionForTile (playerLandedOnTile);
				float throughAfter = Time.time.InverseLerp (playerLandedAtTime, playerLandedAtTime + 0.75f);
				z = Mathf.Lerp (z, afterLandedZ, Game.GetDistanceForTime (throughAfter));
			}
			
			return z;
		}
	}

	public Transform baseThing;
	public Material wedgeMaterial;
	public Transform coinPosition;

	public Transform launcherTransform;
	
	public Mesh[] bottomCapsuleMeshes;
	public Mesh[] topCapsuleMeshes;
	public Mesh bottomCoinCapsuleMesh;
	public Mesh topCoinCapsuleMesh;

	public RandomSoundCollection spinnerTickSound;
	public AudioClip spinnerFinalTickSound;

	public AudioClip openNewPrizeSound;
	public AudioClip openOldPrizeSound;

	public Mesh tileMesh;

	/// <summary>
	/// Absolute wheel index the spin must stop on, not reduced modulo the number of types, so the
	/// wheel can make several full turns first.
	/// </summary>
	int willLandOnSelection;

	Vector3 startingBellyPos;

	/// <summary>
	/// True when the landed piece was locked before this landing; it picks the new-prize sound,
	/// meshes and texts and suppresses the coin reward.
	/// </summary>
	bool gotNewPiece;

	bool hasSpawnedCoinReward;
	public CharacterSlice unlockedSlice;
	public Vector3 randomRotation;

	public Transform claw;
	public Transform clawArmLeft;
	public Transform clawArmRight;

	Vector3 clawBasePos;
	
	public LauncherObjects launcherObjects;
	Animator animator;

	public BoxCollider[] colliders;

	MaterialPropertyBlock capsuleUVoffset;
	MaterialPropertyBlock greyPropertyBlock;

	public Vector3 force;
	public AnimationCurve jumpDistanceCurve;
	public AnimationCurve jumpHeightCurve;

	/// <summary>
	/// Count of consecutive physics steps, up to 4, in which the machine's boxes were clear of the
	/// player corpse layer.
	/// </summary>
	int notCollidingWithPlayerFrameCount;

	/// <summary>
	/// Camera position is built in layers, each later one overriding or blending over the earlier:
	/// default, then the animated point, a hard override from an active launcherObjects camera, the
	/// grounded follow point, and the final view. The blend amounts are public fields, which the
	/// Animator can drive.
	/// </summary>
	public Vector3 currentCameraPosition {
		get {
			Vector3 position = defaultCameraPosition.position;
			if (animatedAmountToAnimatableCamera > 0f) {
				position = Vector3.Lerp (position, cameraPosition.position, animatedAmountToAnimatableCamera);
			}
			// An active launcherObjects camera replaces the result outright, but later grounded
			// and final blends still apply on top.
			if (launcherObjects != null && launcherObjects.cameraPosition != null && launcherObjects.cameraPosition.gameObject.activeInHierarchy) {

				position = launcherObjects.cameraPosition.position;
			}
			if (animatedAmountToGroundedCamera > 0f) {
				Vector3 groundedCamera = Vector3.forward * currentZFocus + groundedCameraFollowOffset;

				position = Vector3.Lerp (position, groundedCamera, animatedAmountToGroundedCamera);
			}
			if (animatedAmountToFinalCamera > 0f) {
				position = Vector3.Lerp (position, finalCameraPosition.position, animatedAmountToFinalCamera);
			}
			return position;
		}
	}

	/// <summary>
	/// While the ragdoll is flying (hit, not yet landed), the camera uses the follow-specific drag
	/// and acceleration instead of the game defaults.
	/// </summary>
	public float currentCameraDrag {
		get {
			if (hitPlayerAtTime >= 0f && playerLandedOnTile < 0) {
				return followPlayerCameraDrag;
			}
			return Game.Instance.cameraDrag;
		}
	}
	public float currentCameraAcceleration {
		get {
			if (hitPlayerAtTime >= 0f && playerLandedOnTile < 0) {
				return followPlayerCameraAcceleration;
			}
			return Game.Instance.cameraAcceleration;
		}
	}

	/// <summary>
	/// Mirrors currentCameraPosition layer by layer so the look direction stays matched to the
	/// position.
	/// </summary>
	public Vector3 currentCameraLookat {
		get {
			Vector3 lookat = defaultCameraLookat.position;
			if (animatedAmountToAnimatableCamera > 0f) {
				lookat = Vector3.Lerp (lookat, cameraLookat.position, animatedAmountToAnimatableCamera);
			}
			if (launcherObjects != null && launcherObjects.cameraLookat != null && launcherObjects.cameraLookat.gameObject.activeInHierarchy) {
				lookat = launcherObjects.cameraLookat.position;
			}
			if (animatedAmountToGroundedCamera > 0f) {
				Vector3 groundedZFocus = Vector3.forward * currentZFocus + Vector3.up * groundedCameraLookatHeight;

				lookat = Vector3.Lerp (lookat, groundedZFocus, animatedAmountToGroundedCamera);
			}
			if (animatedAmountToFinalCamera > 0f) {
				lookat = Vector3.Lerp (lookat, finalCameraLookat.position, animatedAmountToFinalCamera);
			}
			return lookat;
		}
	}
	
	public bool hasStartedLaunch { get; private set; }
	/// <summary>
	/// True only while the component is active and a launch is running.
	/// </summary>
	public bool StopDeepLink { get { return isActiveAndEnabled && hasStartedLaunch; } }

	/// <summary>
	/// Resets every per-launch marker so a re-enabled machine starts idle. It also hides the
	/// launcher props and draws a fresh random spin axis for the ragdoll's flight.
	/// </summary>
	void OnEnable () {
		suppressInitialUI = false;
		hasClawStoppedMoving = false;
		lastPlayedSpinnerTickAtTime = -1f;
		playerLandedOnTile = -1;
		playerLandedAtTime = -1f;
		startLaunchAtTime = -1f;
		velocity = 0f;
		landedOnSelectedAtTime = -1f;
		hitPlayerAtTime = -1f;
		hasSpawnedCoinReward = false;
		hasStartedLaunch = false;
		launcherObjects.gameObject.SetActive (false);
		clawMovementAudioSource.enabled = false;
		randomRotation = Random.onUnitSphere;
		// Colliders start off; FixedUpdate enables them only after the machine is fully in and
		// clear of the player corpse for 4 steps.
		foreach (BoxCollider collider in colliders) {
			collider.enabled = false;
		}

		Game.Instance.yodo1AdManager.refreshGachaAdButton ();
	}
	
	/// <summary>
	/// Drops the shown prize and landing state. The coin-reward flag is cleared only when a slice
	/// existed.
	/// </summary>
	void ClearLaunch()
	{
		gotNewPiece = false;
		playerLandedOnTile = -1;
		playerLandedAtTime = -1f;
		if (unlockedSlice != null) {
			unlockedSlice.Destroy ();
			unlockedSlice = null;
			hasSpawnedCoinReward = false;
		}
	}

	/// <summary>
	/// Returns all launch, camera-blend and prop state to idle, so leaving mid-launch cannot leave
	/// the camera or claw stuck.
	/// </summary>
	void OnDisable () {
		ClearLaunch ();
		hasStartedLaunch = false;
		animatedAmountToAnimatableCamera = 0f;
		animatedAmountToFinalCamera = 0f;
		animatedAmountToGroundedCamera = 0f;
		playerLandedOnTile = -1;
		playerLandedAtTime = -1f;
		startLaunchAtTime = -1f;
		velocity = 0f;
		landedOnSelectedAtTime = -1f;
		hitPlayerAtTime = -1f;
		hasSpawnedCoinReward = false;
		hasStartedLaunch = false;
		launcherObjects.gameObject.SetActive (false);
		claw.gameObject.SetActive (false);
	}
	/// <summary>
	/// Caches child transforms by name; Find and FindDirectChild need "HeadPos",
	/// "CollectedCapsuleZPos" and its child "CollectedCapsulePos" to exist. The tile layout is
	/// computed early so tile lookups work before the first frame.
	/// </summary>
	void Awake () {
		animator = GetComponent<Animator> ();
		headPos = transform.Find ("HeadPos");

		collectedCapsuleZPos = transform.FindDirectChild ("CollectedCapsuleZPos");
		collectedCapsulePos = collectedCapsuleZPos.FindDirectChild ("CollectedCapsulePos");

		CalculateTilePositions ();
	}

	/// <summary>
	/// Needs at least 100 coins, matching the 100 that PurchaseLaunch deducts, and the launcher
	/// limit not yet reached; LateUpdate uses it to gate the purchase buttons each frame.
	/// </summary>
	public bool CanAfford
	{
		get {
			return Inventory.Instance.Coins.Value >= 100 && !Yodo1UIManager.Instance.isMaxLauncher();
		}
	}

	void Start()
	{
		Yodo1AdManager.instance.showGachaAdButton ();
		Yodo1AdManager.instance.showGachaAdButtonRetry ();
		Yodo1AdManager.instance.refreshGachaAdButton ();

		Yodo1UIManager.Instance.InitYodo1Launcher ();
	}

	/// <summary>
	/// Starts a launch without charging coins. It sets the ad manager's purchase-launch flag, which
	/// later stops coins being awarded for a repeat piece.
	/// </summary>
	public void Yodo1PurchaseLaunch()
	{
		Yodo1AdManager.instance.controlGachaAdButtonObj (false);
		Yodo1AdManager.instance.isYodo1PurchaseLaunch = true;

		coinsAwardedText.gameObject.SetActive (false);

		if (!hasStartedLaunch && Game.Instance.IsInLauncherSelect) {
			// After a previous landing the camera and collected capsule sit down the tile track.
			// Shifting both by the same z offset brings the capsule back to the default camera's z
			// without a visible jump. The ragdoll is then moved so its head starts at the claw's
			// head point.
			if (playerLandedOnTile >= 0) {
				Vector3 moveOffset = Vector3.forward * (defaultCameraPosition.position.z - collectedCapsuleZPos.position.z);
				MainCamera.InstancePos += moveOffset;
				collectedCapsuleZPos.position += moveOffset;
				if (BiPed.ActiveDeadInstance != null) {
					Vector3 head_sourceTargetMoveOffset = headPos.position - BiPed.ActiveDeadInstance.head.initialCenterOfMass;

					BiPed.ActiveDeadInstance.RebaseWholeBody (head_sourceTargetMoveOffset, Quaternion.identity);
				}
			}
			// Clearing the hit time returns the camera and physics to the pre-hit state before the
			// animator trigger starts the next launch.
			hitPlayerAtTime = -1f;
			hasStartedLaunch = true;
			Inventory.Instance.WinAPrizePurchaseCount.Value++;
			
			Yodo1UIManager.Instance.launcherCount ();
			animator.SetTrigger ("StartLaunch");
			hasSpawnedCoinReward = false;
			Inventory.Instance.WinAPrizeSeenCountSinceAvaiable.Value = 0;
			Yodo1Singleton<Yodo1MissionManager>.Instance.MissionCountAdd (Yodo1Missions.MissionCountType.gachas);
		}
	}


	/// <summary>
	/// Coin-paid launch, refused when the launcher limit is reached, when already launching, when
	/// coins are short or when not in launcher select.
	/// </summary>
	public void PurchaseLaunch()
	{
		if (Yodo1UIManager.Instance.isMaxLauncher()) return;
		Yodo1AdManager.instance.controlGachaAdButtonObj (false);
		Yodo1AdManager.instance.isYodo1PurchaseLaunch = false;

		coinsAwardedText.gameObject.SetActive (false);
		
		if (!hasStartedLaunch && CanAfford && Game.Instance.IsInLauncherSelect) {
			if (playerLandedOnTile >= 0) {
				Vector3 moveOffset = Vector3.forward * (defaultCameraPosition.position.z - collectedCapsuleZPos.position.z);
				MainCamera.InstancePos += moveOffset;
				collectedCapsuleZPos.position += moveOffset;
				if (BiPed.ActiveDeadInstance != null) {
					Vector3 head_sourceTargetMoveOffset = headPos.position - BiPed.ActiveDeadInstance.head.initialCenterOfMass;
					
					BiPed.ActiveDeadInstance.RebaseWholeBody (head_sourceTargetMoveOffset, Quaternion.identity);
				}
			}
			hitPlayerAtTime = -1f;
			hasStartedLaunch = true;
			// The cost is 100 coins, the same value CanAfford checks.
			Inventory.Instance.Coins.Value -= 100;
			Inventory.Instance.WinAPrizePurchaseCount.Value ++;
			Yodo1UIManager.Instance.launcherCount ();
			//Track the game traits with data so we can look at the prize machine coins
			var trackRecord = new Dictionary<string, object> ();
			
			trackRecord.Add("coinsAfterPurchase", Inventory.Instance.Coins.Value);
			trackRecord.Add("prizesPurchased", Inventory.Instance.WinAPrizePurchaseCount.Value);

			// Unity Analytics event holding the coin balance after the charge and the total
			// purchase count.
			Analytics.CustomEvent ("prizeMachineOpened", trackRecord);
			Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Gacha, new Dictionary<string,string>(){{"Launch", "1"}});
			// Only when the retry button's grandparent object is active is the launch also logged
			// as a retry.
			if (Yodo1AdManager.instance.adButtonRetryObj.transform.parent.parent.gameObject.activeSelf) {
				Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Gacha, new Dictionary<string,string>(){{"LaunchRetry", "1"}});
			}
			Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_CoinConsume, new Dictionary<string,string>(){{"Gacha", "100"}});

			Yodo1Singleton<Yodo1MissionManager>.Instance.MissionCountAdd (Yodo1Missions.MissionCountType.gachas);
			animator.SetTrigger ("StartLaunch");
			hasSpawnedCoinReward = false;

			Inventory.Instance.WinAPrizeSeenCountSinceAvaiable.Value = 0;
		}
	}


	/// <summary>
	/// Launch path that skips the spin: it runs StartLaunch to choose the prize and then stops the
	/// wheel at once, so the wheel stays where it was.
	/// </summary>
	public void LaunchWithoutSpin() {
		if (!hasStartedLaunch && Game.Instance.IsInLauncherSelect) {
			if (playerLandedOnTile >= 0) {
				Vector3 moveOffset = Vector3.forward * (defaultCameraPosition.position.z - collectedCapsuleZPos.position.z);
				MainCamera.InstancePos += moveOffset;
				collectedCapsuleZPos.position += moveOffset;
				if (BiPed.ActiveDeadInstance != null) {
					Vector3 head_sourceTargetMoveOffset = headPos.position - BiPed.ActiveDeadInstance.head.initialCenterOfMass;
					
					BiPed.ActiveDeadInstance.RebaseWholeBody (head_sourceTargetMoveOffset, Quaternion.identity);
				}
			}
			suppressInitialUI = true;
			hitPlayerAtTime = -1f;
			hasStartedLaunch = true;
			
			Inventory.Instance.WinAPrizePurchaseCount.Value ++;

			hasSpawnedCoinReward = false;
			Inventory.Instance.WinAPrizeSeenCountSinceAvaiable.Value = 0;

			// StartLaunch sets a spin velocity and the target index; zeroing velocity straight
			// after means LateUpdate never moves the wheel.
			StartLaunch ();

			velocity = 0f;
			landedOnSelectedAtTime = Game.unscaledTime;
			int typeIndex = WedgeTypeIndexForRotation (willLandOnSelection);
			// Only the last launch type in the array counts as the good result and plays the
			// "GoodLauncherSelected" trigger.
			bool isGood = typeIndex >= launchTypes.Length - 1;
			launcherObjects.selectedType = 1 + typeIndex;
			animator.Play ("MachineSpinning");
			animator.SetTrigger (isGood ? "GoodLauncherSelected" : "LauncherSelected");
		}
	}

	/// <summary>
	/// Weighted prize pick over every tile, with no character exclusions, that unlocks the chosen
	/// piece at once and turns willLandOnSelection to that tile's wedge type. It uses the same
	/// weighting rules as StartLaunch.
	/// </summary>
	public void GiveCapsulePrize () {
		int onePastLastTile = launchTypes.GetLastElementOrDefault ().onePastLastTile;
		
		
		Inventory inventory = Inventory.Instance;
		
		int count = Inventory.Instance.CharacterUnlockCount.Value;
		
		CharacterSliceProperties mostRecentlyPurchased = null;
		
		
		// The most recently unlocked piece is the one with the highest unlockedValue; it gets zero
		// weight, and its slice type decides the different-type bonus below.
		for (int tileIndex = 0; tileIndex < onePastLastTile; tileIndex ++) {
			CharacterSliceProperties prop = GetPropsForTile (tileIndex);
			if (prop != null) {
				if (prop.unlockedValue.Value > 0) {
					if (mostRecentlyPurchased == null || prop.unlockedValue.Value > mostRecentlyPurchased.unlockedValue.Value) {
						mostRecentlyPurchased = prop;
					}
				}
			}
		}
		
		// Weighting and inverse-weighting.
		int[] maxValues = new int[onePastLastTile];
		int max = 0;
		int indexForCurrentRarity = -1;
		int indexForCurrentType = -1; //Assign Overrides if the player has only just played.
		// Unlocks since the last repeat. It is forced to -1 when the stored repeat count is 0, so
		// the repeat-based bonuses below never fire before the first repeat.
		int timeSinceLastReapeat = count - inventory.LastGotRepeatAtUnlockCount.Value;
		if (count == 0) {
			indexForCurrentRarity = 0;
			indexForCurrentType = 0;
		}
		
		if (inventory.LastGotRepeatAtUnlockCount.Value == 0) {
			timeSinceLastReapeat = -1;
		}
		
		// On the very first unlock (count 0), only rarity 0 and slice type 0 can win;
		// overrideSelection can replace the rarity limit.
		if (overrideSelection >= 0) {
			indexForCurrentRarity = overrideSelection;
		}
		overrideSelection = -1;
		
		for (int tileIndex = 0; tileIndex < onePastLastTile; tileIndex ++) {
			CharacterSliceProperties prop = GetPropsForTile (tileIndex);
			LaunchType launchType = GetLaunchTypeForTile (tileIndex);
			
			int value = 0;
			
			if (prop != null && launchType != null) {
				value = launchType.chanceOfLandingOnTile;
				int unlockedValue = prop.unlockedValue.Value;
				
				if (mostRecentlyPurchased == prop) {
					value = 0;
				}
				else if (prop.wasPurchased) {
					// Purchased items cannot be won.
					value = 0;
				}
				else if (unlockedValue > 0) {
					// An owned piece becomes eligible again only 3 unlocks after it was obtained
					// and reaches full weight at 7. For example, unlocked at 4 with count 10 gives
					// clamp(4, 0, 5) = 4, so a base 100 becomes 400.
					value *= Mathf.Clamp (count - unlockedValue - 2, 0, 5);
					if (timeSinceLastReapeat > 5) {
						// If it's been a while, increase the chances of getting a repeat again.
						value *= 2;
					}
				}
				else {
					// Unowned pieces start at 6 times the base (times newModifier). A repeat on
					// the current unlock count multiplies this by 10, and a repeat one unlock ago
					// by 3.
					value *= 6 * newModifier; // New piece more likely.
					if (timeSinceLastReapeat == 0) {
						value *= 10;
					}
					else if (timeSinceLastReapeat == 1) {
						value *= 3;
					}
				}
				
				// The rarity and type limits zero the weight after all bonuses, so a limit always
				// wins over them.
				if (indexForCurrentRarity >= 0 && launchType != launchTypes.GetElementOrDefault (indexForCurrentRarity)) {
					value = 0;
				}
				if (indexForCurrentType >= 0 && prop.TypeIndex != indexForCurrentType) {
					value = 0;
				}
				
				// Pieces of a different slice type from the last unlock get tripled, which favours
				// variety.
				if (mostRecentlyPurchased == null || mostRecentlyPurchased.TypeIndex != prop.TypeIndex) {
					value *= 3;
				}
			}
			
			
			// maxValues keeps running totals. For example, weights 300, 0 and 600 give 300, 300
			// and 900, so each tile owns the range between the previous total and its own.
			max += value;
			maxValues[tileIndex] = max;
			
		}
		
		// If every weight came out zero, each tile with a piece gets weight 1 so some piece can
		// still be chosen.
		if (max == 0) {
			for (int tileIndex = 0; tileIndex < onePastLastTile; tileIndex ++) {
				CharacterSliceProperties prop = GetPropsForTile (tileIndex);
				if (prop != null) {
					max ++;
					maxValues[tileIndex] = max;
				}
			}
		}
		
		// The stored random value modulo the total falls into exactly one tile's range. With
		// totals 300, 300, 900, an index of 450 selects the third tile. At least one tile needs a
		// piece, because a total of zero would make this modulo divide by zero.
		int index = inventory.RandomValueForNextCharacterUnlock.Value % max;
		desiredLandingTile = -1;
		for (int ii = 0;ii<onePastLastTile;ii++)
		{
			if (index < maxValues[ii] || ii == onePastLastTile - 1) {
				desiredLandingTile = ii;
				
				int indexOfWedgeType = Utils.IndexOf (launchTypes, GetLaunchTypeForTile (ii));
				
				// The wedge type is changed but the number of full turns is kept: with 3 types, a
				// target of 49 and chosen type 0 gives 16 * 3 + 0 = 48.
				int turn = willLandOnSelection / launchTypes.Length;
				willLandOnSelection = turn * launchTypes.Length + indexOfWedgeType;
				break;
			}
		}
		CharacterSliceProperties prizeProp = GetPropsForTile (desiredLandingTile);
		if (prizeProp != null) {
			prizeProp.Unlock ();
		}
	}

	/// <summary>
	/// Begins a spin. It predicts where free decay would stop the wheel, picks the prize tile by
	/// weight, moves the target to a wedge of that tile's type, and rescales velocity to stop
	/// exactly there. It also sends analytics for the rarity and piece won, and restores
	/// newModifier.
	/// </summary>
	public void StartLaunch () {

		CalculateTilePositions ();
		startLaunchAtTime = Game.unscaledTime;
		velocity = launchVelocity;

		// Speed shrinks by friction^steps, that is e^(r * steps) with r = ln(friction). Summed to
		// infinity, the distance travelled is -velocity / r.
		float r = Mathf.Log (friction);

		// Example: friction 0.9 gives r ≈ -0.105, so a velocity of 5 travels about 47.4 wedges
		// from the current position.
		float landingRotation = (rotatedToIndex) - velocity * 1 / r;

		// Random.Range with ints excludes the upper bound, so the target is pushed 0 to Length - 1
		// wedges past the natural stop.
		willLandOnSelection = Mathf.RoundToInt (landingRotation) + Random.Range (0, launchTypes.Length);

		int onePastLastTile = launchTypes.GetLastElementOrDefault ().onePastLastTile;





		Inventory inventory = Inventory.Instance;
		
		int count = Inventory.Instance.CharacterUnlockCount.Value;
		
		CharacterSliceProperties mostRecentlyPurchased = null;
		
		
		for (int tileIndex = 0; tileIndex < onePastLastTile; tileIndex ++) {
			CharacterSliceProperties prop = GetPropsForTile (tileIndex);
			if (prop != null) {
				if (prop.unlockedValue.Value > 0) {
					if (mostRecentlyPurchased == null || prop.unlockedValue.Value > mostRecentlyPurchased.unlockedValue.Value) {
						mostRecentlyPurchased = prop;
					}
				}
			}
		}

		// Candidate tiles are those with a piece whose character name passes both exclusion checks
		// on yodo1Control; excluded characters cannot be won here.
		List<int> tileIgnoreChangGuo = new List<int> ();
		for (int tileIndex = 0; tileIndex < onePastLastTile; tileIndex ++) {
			CharacterSliceProperties prop = GetPropsForTile (tileIndex);
			if (prop != null) {
				bool isCharacterChangGuo = Game.Instance.yodo1Control.isExclusionCharacterName(prop.characterProperties.name);
				bool isCharacterNoGacha = Game.Instance.yodo1Control.isExclusionNoGaChaCharacterName(prop.characterProperties.name);
				if (!isCharacterChangGuo && !isCharacterNoGacha) {
					tileIgnoreChangGuo.Add(tileIndex);
				}
			}
		}
		// Reset before each pick; this method sets no other value on it.
		Game.Instance.yodo1Control.CNYLaunchIndex = -1;
		// Weighting and inverse-weighting.
		int[] maxValues = new int[tileIgnoreChangGuo.Count];
		int max = 0;

		int indexForCurrentRarity = -1;
		int indexForCurrentType = -1; //Assign Overrides if the player has only just played.
		int timeSinceLastReapeat = count - inventory.LastGotRepeatAtUnlockCount.Value;
		if (count == 0) {
			indexForCurrentRarity = 0;
			indexForCurrentType = 0;
		}

		if (inventory.LastGotRepeatAtUnlockCount.Value == 0) {
			timeSinceLastReapeat = -1;
		}

		if (overrideSelection >= 0) {
			indexForCurrentRarity = overrideSelection;
		}
		overrideSelection = -1;

		// Same weighting rules as GiveCapsulePrize, applied only to the candidate tiles.
		for (int i = 0; i < tileIgnoreChangGuo.Count; i++) {
			int tileIndex = tileIgnoreChangGuo[i];

			CharacterSliceProperties prop = GetPropsForTile (tileIndex);
			LaunchType launchType = GetLaunchTypeForTile (tileIndex);
			
			int value = 0;
			
			if (prop != null && launchType != null) {
				value = launchType.chanceOfLandingOnTile;
				int unlockedValue = prop.unlockedValue.Value;

				if (mostRecentlyPurchased == prop) {
					value = 0;
				}
				else if (prop.wasPurchased) {
					// Purchased items cannot be won.
					value = 0;
				}
				else if (unlockedValue > 0) {
					value *= Mathf.Clamp (count - unlockedValue - 2, 0, 5);
					if (timeSinceLastReapeat > 5) {
						// If it's been a while, increase the chances of getting a repeat again.
						value *= 2;
					}
				}
				else {
					value *= 6 * newModifier; // New piece more likely.
					if (timeSinceLastReapeat == 0) {
						value *= 10;
					}
					else if (timeSinceLastReapeat == 1) {
						value *= 3;
					}
				}

				if (indexForCurrentRarity >= 0 && launchType != launchTypes.GetElementOrDefault (indexForCurrentRarity)) {
					value = 0;
				}
				if (indexForCurrentType >= 0 && prop.TypeIndex != indexForCurrentType) {
					value = 0;
				}

				if (mostRecentlyPurchased == null || mostRecentlyPurchased.TypeIndex != prop.TypeIndex) {
					value *= 3;
				}


				
				max += value;
				maxValues[i] = max;
			}
		}


		// Fallback: with every weight zero, each candidate gets weight 1. If there are no
		// candidates at all, max stays 0 and the modulo below divides by zero.
		if (max == 0) {
			for (int ii = 0; ii < tileIgnoreChangGuo.Count; ii ++) {
				int tileIndex = tileIgnoreChangGuo[ii];

				CharacterSliceProperties prop = GetPropsForTile (tileIndex);
				if (prop != null) {
					max ++;
					maxValues[ii] = max;
				}
			}
		}
		
		// Same range lookup as GiveCapsulePrize. Hitting the last candidate always ends the loop,
		// so some candidate is always chosen.
		int index = inventory.RandomValueForNextCharacterUnlock.Value % max;
		desiredLandingTile = -1;
		for (int ii = 0;ii< tileIgnoreChangGuo.Count;ii++)
		{
			int tileIndex = tileIgnoreChangGuo[ii];
			if (index < maxValues[ii] || ii == tileIgnoreChangGuo.Count - 1) {
				desiredLandingTile = tileIndex;
				LaunchType launchType = GetLaunchTypeForTile (tileIndex);
				string rarityString = string.Empty;
				// Only rarities 1 to 3 have an analytics label; any other rarity sends no "Get"
				// event.
				if (launchType.rarity == 1)
				{
					rarityString = "Common";
				}
				else if (launchType.rarity == 2)
				{
					rarityString = "Uncommon";
				}
				else if(launchType.rarity == 3)
				{
					rarityString = "Rare";
				}
				if (rarityString.IsNotNullOrEmpty ()) {
					Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Gacha, new Dictionary<string,string>(){{"Get", rarityString}});
				}

				CharacterSliceProperties prizeProp = GetPropsForTile (desiredLandingTile);
				if (prizeProp != null) {
					string characterName = prizeProp.characterProperties.baseProductName + "_" + prizeProp.TypeName;
					Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_FreeUlock, new Dictionary<string,string>(){{Yodo1CurrentAnalytics.Yodo1Swrve_FreeUlock, characterName}});
				}
				int indexOfWedgeType = Utils.IndexOf (launchTypes, launchType);
				
				// Keeps the turn count from the random target and swaps in the chosen wedge type,
				// so the target can move up to Length - 1 wedges earlier than predicted.
				int turn = willLandOnSelection / launchTypes.Length;
				willLandOnSelection = turn * launchTypes.Length + indexOfWedgeType;
				break;
			}
		}
		// Stop distance is linear in velocity, so scaling velocity by the ratio of wanted to
		// predicted distance stops the wheel on the target. Example: 48 wanted, 47.4 predicted, so
		// the velocity is multiplied by about 1.013.
		velocity *= ( willLandOnSelection - rotatedToIndex ) / (landingRotation - rotatedToIndex);
		landedOnSelectedAtTime = -1f;

		newModifier = 1;
	}		

	/// <summary>
	/// Clears the launch markers so the purchase methods accept a new launch; the landed tile and
	/// prize stay shown.
	/// </summary>
	public void LaunchFinished () {
		hasStartedLaunch = false;
		startLaunchAtTime = -1f;
		velocity = 0;
		landedOnSelectedAtTime = -1f;
	}

	public void openLauncherTip() {
		Yodo1Singleton<Yodo1SettingMenu>.Instance.openLauncherTip ();
	}

	/// <summary>
	/// Leaves launcher select only when no launch is running and no settings popup absorbed the
	/// press. The analytics key depends on whether the initial UI was showing.
	/// </summary>
	public void BackPressed () {
		if (Yodo1Singleton<Yodo1SettingMenu>.Instance.isClosePopup ()) return;
		if (!hasStartedLaunch) {
			Game.Instance.IsInLauncherSelect = false;
			if (initialUICanvas.gameObject.activeSelf) {
				Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Gacha, new Dictionary<string,string>(){{"Back", "1"}});
			} else {
				// retry back
				Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Gacha, new Dictionary<string,string>(){{"RetryBack", "1"}});
			}

		}
	}

	/// <summary>
	/// Works only when coin rewards are enabled, and only after a landing has produced a new piece
	/// or a coin reward. It equips the won slice by writing its character index into the selection
	/// for its slice type, then switches to world select.
	/// </summary>
	public void ContinuePressed () {
		if (spawnCoinRewards) {
			if (!gotNewPiece && !hasSpawnedCoinReward) {
				return;
			}
			if (unlockedSlice != null) {
				Inventory.GetSelectionValueForSliceType ((int)unlockedSlice.type).Value = unlockedSlice.characterIndex;
				Yodo1Singleton<Yodo1MissionManager>.Instance.MissionCountAdd (Yodo1Missions.MissionCountType.costumes);
			}
			Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Gacha, new Dictionary<string,string>(){{"Equip", "1"}});
			Game.Instance.IsInWorldSelect = true;
		}
	}

	/// <summary>
	/// Sets the -100 request value instead of a time, so the real start time and belly position are
	/// taken in FixedUpdate, in step with physics.
	/// </summary>
	public void HitPlayer () {
		ClearLaunch ();
		hitPlayerAtTime = -100f;
	}

	/// <summary>
	/// Inverse of GetPositionForTile, rounded to the nearest tile. With offset 12 and spacing 3 at
	/// origin z 0, z = 19 gives round(7 / 3) = 2.
	/// </summary>
	int GetTileForPosition (float zPos) {

		zPos = zPos - firstTileOffset;
		return Mathf.RoundToInt((zPos - transform.position.z)/distancePerTile);
	}
	/// <summary>
	/// Tile centre z: with the machine at z 0, offset 12 and spacing 3, tile 2 sits at 18.
	/// </summary>
	float GetPositionForTile (int tile) {
		return transform.position.z + tile * distancePerTile + firstTileOffset;
	}

	/// <summary>
	/// Mod keeps negative wheel indices in range, so the type index always lies from 0 to Length -
	/// 1.
	/// </summary>
	int WedgeTypeIndexForRotation (float rotationIndex) {
		return Utils.Mod (Mathf.RoundToInt (rotationIndex), launchTypes.Length);
	}

	public void PlayOpenCapsuleSound () {
		if (gotNewPiece) {
			openNewPrizeSound.PlayUI (1f);
		}
		else {
			openOldPrizeSound.PlayUI (1f);
		}
	}

	/// <summary>
	/// Tile layout along world z, measured from the machine's own z.
	/// </summary>
	public float firstTileOffset = 12f;
	public float distancePerTile = 3f;
	public float tileWidth = 2f;

	/// <summary>
	/// One rarity band: a wheel wedge and a run of tiles holding that rarity's characters.
	/// </summary>
	[System.Serializable]
	public class LaunchType {
		/// <summary>
		/// Assigned by CalculateTilePositions as array index + 1, so any serialized value is
		/// overwritten.
		/// </summary>
		public int rarity{ get; set; }

		public Mesh wedgeMesh;
		public Mesh wedgeMeshInverted;
		public Color color;

		public TranslationReference rarityTranslation;

		public int coinsToAward = 20;

		/// <summary>
		/// firstTile and onePastLastTile are recomputed from the character counts each time the
		/// layout is calculated.
		/// </summary>
		public int firstTile { get; set; }

		public int onePastLastTile { get; set; }
		public float airFlyLength = 3f;

		/// <summary>
		/// Base weight for each tile of this type in the prize pick.
		/// </summary>
		public int chanceOfLandingOnTile = 100;

		public List<CharacterProperties> characters {
			get {
				return GlobalReferences.Instance.GetCharacterRarityCollection (rarity).list;
			}
		}

		public int numCharacters {
			get {
				return characters.Count;
			}
		}
	}

	public LaunchType[] launchTypes;

	/// <summary>
	/// Lays the types end to end: each character takes 3 tiles, one per slice type, plus one empty
	/// tile after each type. Example: types with 2 and 3 characters give tiles 0 to 6 and 7 to 16.
	/// It runs again each LateUpdate, so changes to the character lists show up at once.
	/// </summary>
	void CalculateTilePositions () {
		int tileIndex = 0;
		for (int ii = 0; ii < launchTypes.Length; ii++) {
			LaunchType wedgeType = launchTypes[ii];
			wedgeType.rarity = ii + 1;
			wedgeType.firstTile = tileIndex;
			tileIndex += wedgeType.numCharacters * 3 + 1;
			wedgeType.onePastLastTile = tileIndex;
		}
	}

	/// <summary>
	/// Once the player is hit and the launcher is fully in, the camera is overridden every frame
	/// with zero drag and the default field of view.
	/// </summary>
	void Update () {
		if (hitPlayerAtTime >= 0f && Game.Instance.launcherInAmount > 0.99f) {
			CameraState state;
			state = new CameraState ();
			state.drag = 0;
			state.pos = currentCameraPosition;
			state.rot = Quaternion.LookRotation (currentCameraLookat - state.pos, Vector3.up);
			state.fov = Game.Instance.defaultFieldOfView;
			MainCamera.overrideCameraState = state;
		}
	}
	/// <summary>
	/// 0 when the machine is fully in (launcherInAmount 1), rising as launcherInAmount falls toward
	/// 0.5, and forced to 1 during a world transition that is already in.
	/// </summary>
	float machineAmountOut {
		get {
			float amountOut = Game.GetDistanceForTimeHalf (Game.Instance.launcherInAmount.InverseLerp (1f, 0.5f));
			
			if (Game.Instance.transitionWithWorldAlreadyIn) {
				amountOut = 1f;
			}
			return amountOut;
		}
	}

	/// <summary>
	/// selectedType is 1-based, so 0 maps to no type.
	/// </summary>
	LaunchType chosenLaunchType {
		get {
			return launchTypes.GetElementOrDefault (launcherObjects.selectedType - 1);
		}
	}

	/// <summary>
	/// Runs after animation, so the camera blends, claw, wheel, tiles and capsule all use this
	/// frame's animated values.
	/// </summary>
	void LateUpdate () {
		
		if (hitPlayerAtTime >= 0f && Game.Instance.launcherInAmount > 0.99f && Game.Instance.IsInLauncherSelect) {
			MainCamera.overrideCameraState.pos = currentCameraPosition;
			MainCamera.overrideCameraState.rot = Quaternion.LookRotation (currentCameraLookat - MainCamera.overrideCameraState.pos, Vector3.up);
		}
		// Purchase buttons follow CanAfford every frame.
		foreach (MeshButton button in purchaseButtons) {
			button.interactable = CanAfford;
		}
		
		
		
		CalculateTilePositions ();

		float amountOut = machineAmountOut;
		// The initial UI hides once the animated camera is fully in or it is suppressed, and shows
		// only past a launcherInAmount threshold of 0.25 inside launcher select and 0.75 outside
		// it.
		bool initialUIShouldShow = animatedAmountToAnimatableCamera < 1f && !suppressInitialUI;
		if (Game.Instance.IsInLauncherSelect) {
			initialUIShouldShow &= Game.Instance.launcherInAmount > 0.25f;
		}
		else {
			initialUIShouldShow &= Game.Instance.launcherInAmount > 0.75f;
		}
		initialUICanvas.SetActive (initialUIShouldShow);
		
		if (BiPed.Instance != null) {
			
			CharacterRigidbody head = BiPed.Instance.head;
			
			float animateHead = 0f;
			
			// animateHead is 0 with the claw down on the head and 1 with it fully raised. In
			// launcher select it stays 0 while launcherInAmount is 0.5 or more; outside select it
			// rises as launcherInAmount drops from 1 to 0.5.
			if (Game.Instance.IsInLauncherSelect) {
				animateHead = (0.5f - Game.Instance.launcherInAmount).InverseLerp (0f, 0.5f);
			}
			else {
				animateHead = Game.Instance.launcherInAmount.InverseLerp (1f, 0.5f);
			}
			
			if (Game.Instance.transitionWithWorldAlreadyIn) {
				animateHead = 1f;
			}
			
			
			if (head != null && animateHead < 1f) {
				HeadSliceProperties headProps = head.parentSlice.properties as HeadSliceProperties;
				
				// Before the hit, the claw base follows the head's centre of mass each frame;
				// afterwards it stays where it was last set.
				if (Game.Instance.IsInLauncherSelect && hitPlayerAtTime < 0f) {
					clawBasePos = head.transform.TransformPoint (head.body.centerOfMass);
					Vector3 currentUp = head.transform.up;
					Vector3 currentForward = head.transform.forward;
					Vector3 currentBack = -currentForward;
					float upsidenessUp = Vector3.Dot (currentUp, Vector3.up);
					float upsidenessDown = Vector3.Dot (currentUp, Vector3.down);
					currentUp.y = 0;
					currentForward.y = 0;
					currentBack.y = 0;
					
					// The yaw comes from the head's up vector laid flat. When the head faces
					// straight up or down that vector has no length, so its forward or back axis
					// is blended in according to how upright it is.
					if (currentUp.sqrMagnitude > 0f) {
						Quaternion toRotation = Quaternion.LookRotation (currentUp, Vector3.up);
						if (upsidenessUp > 0f) {
							toRotation = Quaternion.Slerp (toRotation, Quaternion.LookRotation (currentBack, Vector3.up), upsidenessUp);
						}
						if (upsidenessDown > 0f) {
							toRotation = Quaternion.Slerp (toRotation, Quaternion.LookRotation (currentForward, Vector3.up), upsidenessDown);
						}
						claw.rotation = toRotation * Quaternion.Euler (-90f, 90f, 0f);
					}
				}
				// The claw lifts up to 5 units above its base along the eased animateHead.
				claw.position = clawBasePos + 5f * Vector3.up * Game.GetDistanceForTimeHalf (animateHead);
				
				
				
				// Arms open up to 15 degrees as the claw rises, plus a per-head offset so each
				// head fits the grip.
				float clawArmAngle = animateHead * 15f + headProps.clawArmAngleOffset;
				
				clawArmLeft.localRotation = Quaternion.Euler (-clawArmAngle, 0f, 0f);
				clawArmRight.localRotation = Quaternion.Euler (clawArmAngle, 0f, 0f);
				
				
				if (!claw.gameObject.activeSelf) {
					claw.gameObject.SetActive (true);
					clawMovementAudioSource.enabled = true;
				}
				
				// The claw counts as stopped once it is nearly down and the head's front point is
				// within 0.2 of the head point. The vertical difference counts a third, so height
				// errors are tolerated more. This flag also turns on the face-forward forces in
				// FixedUpdate.
				if (animateHead <= 0.1f && !hasClawStoppedMoving) {
					Vector3 forwardOfClaw = head.transform.TransformPoint (new Vector3 (0f, 0f, 0.4f));
					
					Vector3 headToClawCenter = headPos.position - forwardOfClaw;
					headToClawCenter.y *= 0.33f;
					if (headToClawCenter.magnitude < 0.2f) {
						hasClawStoppedMoving = true;
						clawMovementAudioSource.enabled = false;
						clawStopMovingSound.PlayUI (0.7f);
					}
				}
			}
			else {
				claw.gameObject.SetActive (false);
			}
			
		}
		
		// The whole launcher rises up to 20 units as the machine moves out.
		launcherTransform.localPosition = Vector3.up * 20f * amountOut;
		
		float prevRot = rotatedToIndex;
		
		// Once the rounded wheel index reaches the target, speed is dropped and the wheel eases
		// onto the exact index, keeping 0.8 of the gap per 60 Hz frame whatever the frame rate.
		// The selection is signalled once per launch.
		if (willLandOnSelection == Mathf.RoundToInt (rotatedToIndex) && startLaunchAtTime >= 0f) {
			velocity = 0;
			rotatedToIndex = Mathf.Lerp (willLandOnSelection, rotatedToIndex, Mathf.Pow(0.8f, Time.deltaTime * 60f));
			if (landedOnSelectedAtTime < 0) {
				landedOnSelectedAtTime = Game.unscaledTime;
				int typeIndex = WedgeTypeIndexForRotation (willLandOnSelection);
				bool isGood = typeIndex >= launchTypes.Length - 1;
				
				launcherObjects.selectedType = 1 + typeIndex;
				animator.SetTrigger (isGood ? "GoodLauncherSelected" : "LauncherSelected");
			}
		}
		
		// Exact integration of the per-step decay over a frame of dt * 60 steps, so the spin does
		// not depend on the frame rate.
		if (velocity != 0f) {
			
			float steps = Time.deltaTime * 60f;
			
			float r = Mathf.Log (friction);
			
			// Distance moved this frame is velocity * (e^(r * steps) - 1) / r, the integral of the
			// decaying speed.
			rotatedToIndex += velocity * (Mathf.Pow (Mathf.Exp (1f), r * steps) / r - 1 / r);
			
			velocity *= Mathf.Pow (Mathf.Exp (1f), r * steps);
		}
		
		float speed = 0;
		if (Time.deltaTime > 0f) {
			// Speed in wedges per second, guarded against a zero-length frame.
			speed = Mathf.Abs ((rotatedToIndex - prevRot) / Time.deltaTime);
		}
		RandomSoundCollectionHelper.PreloadNextClip (spinnerTickSound);
		// A tick plays each time the wheel crosses into a new wedge; the final tick is used when
		// velocity is not positive.
		if (Mathf.RoundToInt (rotatedToIndex) != Mathf.RoundToInt (prevRot)) {
			if (velocity > 0f) {
				RandomSoundCollectionHelper.PlayNextSound (spinnerTickSound, AudioMixerType.UI, 1f);
			}
			else {
				spinnerFinalTickSound.PlayUI (1f);
			}
		}
		
		// Above 2 wedges per second the spin loop plays. Its volume moves toward 0.3, and its
		// pitch rises from about 1.04 toward 1.75 at 30 wedges per second.
		if (speed > 2f) {
			if (!wheelSpinAudioSource.isPlaying) {
				wheelSpinAudioSource.Play ();
			}
			
			wheelSpinAudioSource.volume = Mathf.MoveTowards (wheelSpinAudioSource.volume, 0.3f, Time.deltaTime * 4f) * Mathf.InverseLerp (0.001f, 0.5f, speed);
			wheelSpinAudioSource.pitch = Mathf.Pow (1.75f, Mathf.InverseLerp (0.01f, 30f, speed));
		}
		else {
			// Below that speed the loop fades at 5 volume per second and stops when silent.
			if (wheelSpinAudioSource.isPlaying) {
				wheelSpinAudioSource.volume = Mathf.MoveTowards (wheelSpinAudioSource.volume, 0f, Time.deltaTime * 5f);
				wheelSpinAudioSource.pitch = 1f;
				if (wheelSpinAudioSource.volume == 0f) {
					wheelSpinAudioSource.Stop ();
				}
			}
		}
		

		// overhang, from -0.5 to 0.5, is how far the wheel sits past the nearest wedge.
		int currentValue = Mathf.RoundToInt (rotatedToIndex);
		float overhang = (rotatedToIndex - currentValue);
		
		// Only the nearest wedge and its two neighbours are drawn.
		for (int i = -1; i <= 1; i ++) {
			
			LaunchType launchType = launchTypes [WedgeTypeIndexForRotation (currentValue + i)];
			
			// Each wedge is 60 degrees apart around the wheel's x axis, shifted by the overhang so
			// they turn smoothly.
			float angle = (overhang - i) * 60f;
			
			Matrix4x4 wedgeTransform = baseThing.localToWorldMatrix * Matrix4x4.TRS (Vector3.zero, Quaternion.Euler (angle, 0f, 0f), Vector3.one);
			
			bool shouldBeInverted = false;
			if (i == 0 && shouldSelectedBeInverted) {
				shouldBeInverted = true;
			}
			SceneRender.DrawMesh (shouldBeInverted ? launchType.wedgeMeshInverted : launchType.wedgeMesh, wedgeTransform, wedgeMaterial, (int)Layers.Default);
		}
		
		
		// Tiles are drawn only near the camera: 5 behind through 3 ahead of the camera's tile.
		int tileAtCamera = GetTileForPosition (MainCamera.InstancePos.z);
		
		GlobalReferences globalReferences = GlobalReferences.Instance;
		
		// Tiles and capsule slide up to 50 units sideways as the machine moves out.
		Vector3 moveVec = Vector3.right * 50f * amountOut;
		
		if (hitPlayerAtTime >= 0f) {
			if (playerLandedOnTile >= 0 && Game.Instance.launcherInAmount > 0.99f) {
				
				// The collected capsule follows the landed tile and, as the final camera blends
				// in, moves to a point finalCapsulePositionFromCamera to the left of the final
				// camera position.
				collectedCapsuleZPos.position = Vector3.forward * GetPositionForTile (playerLandedOnTile) + moveVec;
				collectedCapsulePos.localPosition = capsuleOffset;
				
				if (animatedAmountToFinalCamera > 0f) {
					Vector3 finalCapsuleZ = finalCameraPosition.position;
					
				
					Vector3 offset = Vector3.left * finalCapsulePositionFromCamera;
					
					Vector3 finalCapsulePos = finalCapsuleZ + offset;
					
					collectedCapsulePos.position = Vector3.Lerp (collectedCapsulePos.position, finalCapsulePos , animatedAmountToFinalCamera);
				}
				if (unlockedSlice != null) {
					if (spawnUnlockedSlice) {
						// Rotation speed is in half-turns per second: 0.5 gives 90 degrees per
						// second. Height and scale come from arrays indexed by slice type.
						collectedItemRotation += collectedItemRotationSpeed * Time.deltaTime;
						
						unlockedSlice.AttemptCreation (collectedItemPosition.position + Vector3.up * typeHeightOffsets[(int)unlockedSlice.type], Quaternion.Euler(0f, collectedItemRotation * 180f, 0f), Vector3.one * typeSpawnScales[(int)unlockedSlice.type]);
						unlockedSlice.Update ();
						unlockedSlice.UpdateBodyProperties ();
					}
					else if (unlockedSlice.gameObject != null) {
						collectedItemRotation = 0f;
						unlockedSlice.Destroy ();
					}
				}
				
				// The coin reward spawns once per landing on a repeat piece and is skipped for
				// coin-free launches. The flag is still set, which lets ContinuePressed proceed.
				if (spawnCoinRewards && !gotNewPiece && !hasSpawnedCoinReward) {
					hasSpawnedCoinReward = true;
					if (!Yodo1AdManager.instance.isYodo1PurchaseLaunch) {
						LaunchType lt = GetLaunchTypeForTile (playerLandedOnTile);
						if (lt != null) {
							coinsAwardedText.numberToInsert = lt.coinsToAward;
							Game.Instance.AddCollectedCoin (collectedItemPosition.position + Vector3.right * 0.5f, Quaternion.identity, Coin.Destination.CoinCounter_PostLaunch, lt.coinsToAward , 0.05f, false, false,1);
							Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_CoinGet, new Dictionary<string,string>(){{"Gacha", lt.coinsToAward.ToString()}});
						}
					}
				}
			}
		}
		
		if (Game.Instance.launcherInAmount > 0.5f && !Game.Instance.transitionWithWorldAlreadyIn) {
			if (capsuleUVoffset == null) {
				capsuleUVoffset = new MaterialPropertyBlock ();
			}
			if (greyPropertyBlock == null) {
				greyPropertyBlock = new MaterialPropertyBlock ();
			}
			greyPropertyBlock.SetColor ("_Color", greyTileColor);
			// Rendering runs only while the launcher is at least half in and no world transition
			// is already in.
			for (int tileIndex = tileAtCamera - 5; tileIndex < tileAtCamera + 4; tileIndex ++) {
				
				
				
				CharacterSliceProperties prop = GetPropsForTile (tileIndex);
				
				bool isUnlocked = prop == null || prop.isUnlocked;
				
				
				Vector3 position = Vector3.forward * GetPositionForTile (tileIndex) + moveVec;
				
				// Tiles within 8 units of the machine's z are skipped.
				if (position.z - transform.position.z > 8f) {
					
					// Tiles are thin slabs 0.125 high, raised so they rest on the ground, and
					// 0.0625 shorter than the spacing so a gap shows between them.
					Matrix4x4 mat = Matrix4x4.TRS (position + Vector3.up * 0.0625f * 2f, Quaternion.identity, new Vector3 (tileWidth, 0.125f, distancePerTile - 0.0625f));
					
					Material materialToRender = globalReferences.defaultMaterial;
					
					MaterialPropertyBlock propertyBlockForRender = greyPropertyBlock;
					
					if (prop != null) {
						
						Matrix4x4 lowerMatrix;
						Matrix4x4 upperMatrix;
						// The landed tile's capsule uses the animated collected-capsule halves;
						// the others stand still on their tiles.
						if (playerLandedOnTile == tileIndex) {
							lowerMatrix = collectedCapsuleBottom.localToWorldMatrix;
							upperMatrix = collectedCapsuleTop.localToWorldMatrix;
						}
						else {
							lowerMatrix = Matrix4x4.TRS (position + capsuleOffset, Quaternion.identity, Vector3.one);
							upperMatrix = lowerMatrix;
						}
						
						Mesh topMesh = topCoinCapsuleMesh;
						Mesh lowerMesh = bottomCoinCapsuleMesh;
						
						float texCoord = 0f;
						
						// Empty tiles keep the grey block. Unlocked pieces draw the default
						// material plainly, and locked pieces use the wedge material with the
						// rarity offset.
						if (isUnlocked) {
							propertyBlockForRender = null;
						}
						else {
							propertyBlockForRender = capsuleUVoffset;
							materialToRender = wedgeMaterial;
						}
						
						if (prop.characterProperties.rarity == CharacterProperties.Rarity.invalid) {
							Debug.Log ("What the fuck is " + prop.characterProperties.name + " Doing here?");
						}
						
						// Locked pieces, and one that has just been unlocked, use their proper mesh and colour.
						if (!isUnlocked || (gotNewPiece && playerLandedOnTile == tileIndex)) {
							topMesh = topCapsuleMeshes[prop.TypeIndex];
							lowerMesh = bottomCapsuleMeshes[prop.TypeIndex];
							if (prop.characterProperties.rarity > 0) {
								// Horizontal texture offset chooses the rarity colour from a strip
								// of 32: rarity 3 gives 2 / 32 = 0.0625.
								texCoord = (prop.characterProperties.rarity - 1) / 32f;
							}
						}
						
						// One shared block is rewritten for each tile right before that tile's
						// draws.
						capsuleUVoffset.SetVector("_MainTex_ST", new Vector4(1,1, texCoord, 0));
						
						if (topMesh != null) {
							SceneRender.DrawMesh (topMesh, upperMatrix, wedgeMaterial, Layers.Default.Index, materialPropertyBlock: capsuleUVoffset);
							
						}
						
						if (lowerMesh != null) {
							SceneRender.DrawMesh (lowerMesh, lowerMatrix, wedgeMaterial, Layers.Default.Index, materialPropertyBlock: capsuleUVoffset);
							
						}
						
					}
	
					SceneRender.DrawMesh (tileMesh, mat, materialToRender, Layers.Default.Index, materialPropertyBlock: propertyBlockForRender);				
					
				}
				
			}

		}
	}
	/// <summary>
	/// Fraction of the flight done, from 0 at the hit to 1 after the chosen type's airFlyLength
	/// seconds, or 3 seconds without a selected type.
	/// </summary>
	float amountThroughJump {
		get {
			if (hitPlayerAtTime < 0f) {
				return 0f;
			}
			float duration = 3f;
			if (chosenLaunchType != null) {
				duration = chosenLaunchType.airFlyLength;
			}
			return Time.time.InverseLerp (hitPlayerAtTime, hitPlayerAtTime + duration);
		}
	}
	/// <summary>
	/// Handles collider safety, the scripted ragdoll flight and landing, and the claw pulling the
	/// head before the hit.
	/// </summary>
	void FixedUpdate () {

		if (machineAmountOut <= 0f) {
			if (notCollidingWithPlayerFrameCount < 4) {
				bool isCollidingWithPlayer = false;
				
				foreach (BoxCollider collider in colliders) {
					// Each box is tested at its world centre with half its size against the player
					// corpse layer, so colliders are not switched on inside the ragdoll.
					if (Physics.CheckBox (collider.transform.TransformPoint (collider.center), collider.size * 0.5f, transform.rotation, Layers.PlayerCorpse.Mask)) {
						isCollidingWithPlayer = true;
						break;
					}
				}
				if (!isCollidingWithPlayer) {
					notCollidingWithPlayerFrameCount ++;
					// Colliders turn on only after 4 consecutive clear steps. The count then stays
					// at 4, so no further checks run until the machine moves out.
					if (notCollidingWithPlayerFrameCount >= 4) {
						foreach (BoxCollider collider in colliders) {
							collider.enabled = true;
						}
					}
				}
				else {
					notCollidingWithPlayerFrameCount = 0;
				}
			}
		}
		else {
			// Moving out switches the colliders off and restarts the clear-step count.
			if (notCollidingWithPlayerFrameCount > 0 ) {
				foreach (BoxCollider collider in colliders) {
					collider.enabled = false;
				}
				notCollidingWithPlayerFrameCount = 0;
			}
		}
					


		BiPed bi = BiPed.Instance;
		
		if (bi != null) {
			// Turns HitPlayer's request into a real start time and records the belly's start
			// position for the flight.
			if (hitPlayerAtTime == -100f) {
				hitPlayerAtTime = Time.time;
				startingBellyPos = BiPed.Instance.bellyCenter;
			}
			
			if (hitPlayerAtTime >= 0f) {
				
				if (playerLandedOnTile < 0) {
					
					float distance = 5f;
					
					
					// Aims a quarter tile past the target tile's centre, just above its surface.
					Vector3 destination =  Vector3.forward * (GetPositionForTile (desiredLandingTile) + distancePerTile * 0.25f) + Vector3.up * 0.0625f * 3f;
					
					// Curves shape the path: the distance curve moves from start to target, and
					// the height curve, times 5, adds the arc.
					Vector3 target = Vector3.Lerp (startingBellyPos, destination, jumpDistanceCurve.Evaluate (amountThroughJump));
					target += Vector3.up * jumpHeightCurve.Evaluate (amountThroughJump) * distance;
					
					CharacterRigidbody belly = bi.belly;
					Vector3 bellyPos = belly.centerOfMassPos;
					
					float bodyDragFactor = 1f;
					// Limbs pull at half strength at launch and reach full strength at 5% of the
					// flight.
					float strengthFactor = Mathf.Lerp (0.5f, 1f, amountThroughJump * 20f);
					
					float torque = Mathf.Lerp (100f, 0f, amountThroughJump * 10f);
					
					Vector3 direction = target - bellyPos;
					Vector3 translationVelocity = direction * 0.05f;
					foreach (CharacterRigidbody body in AllBodies.ForBiPed (bi)) {
						if (body.IsStillConnectedToRootByJoint) {
							
							Vector3 bodyPos = body.centerOfMassPos;
							
							float friction = dragBellyFriction;
							float speed = dragBellySpeed;
							if (body != belly) {
								friction *= bodyDragFactor;
								speed *= strengthFactor;
							}
							// Each connected body is damped and freed from gravity, then pushed
							// toward the target as an acceleration, so mass does not change the
							// path.
							body.body.velocity *= friction;
							
							body.body.useGravity = false;
	
							Vector3 velocity = direction * speed;
							// Head, forearms and feet are also pushed away from the belly, which
							// spreads the ragdoll out in flight.
							if (body.IsHead || body.name.StartsWith ("Forearm") || body.foot != null) {
								velocity += (bodyPos - bellyPos) * 50f;
							}
							body.body.AddForceAtPosition (velocity, bodyPos, ForceMode.Acceleration);
							
							if (body.IsBelly || body.IsHead || body.IsPelvis) {
								// Core bodies spin around the random axis drawn in OnEnable.
								body.body.AddTorque (randomRotation * 50000f);
							}
						}
					}
					
					// On landing, the tile is recorded and, if it holds a piece, the piece is
					// unlocked, the capsule opens and the texts are set. gotNewPiece is read
					// before Unlock, because Unlock changes isUnlocked.
					if (amountThroughJump >= 1f) {
						playerLandedOnTile = desiredLandingTile;
						playerLandedAtTime = Time.time;
						
						CharacterSliceProperties prop = GetPropsForTile (playerLandedOnTile);
						
						if (prop != null) {

							foreach (CharacterRigidbody body in AllBodies.ForBiPed (bi)) {
								body.body.useGravity = true;
							}

							gotNewPiece = !prop.isUnlocked;
							
							prop.Unlock ();
							
							animator.SetTrigger ("OpenCapsule");
							
							unlockedSlice = CharacterSlice.CreateSlice (prop, Inventory.Instance.BeFemale.Bool);
							
							
							unlockedCharacterText.translationKey = prop.characterProperties.translatedNameKey;
							unlockedCharacterAmountText.numberToInsert = prop.characterProperties.numSlicesUnlocked;
							unlockedCharacterAmountText.translationKey = Strings.CharacterAmountUnlockedFormating;
							unlockedCharacterRarityText.color = chosenLaunchType.color;
							unlockedCharacterRarityText.translationKey = chosenLaunchType.rarityTranslation;
							
							unlockedCharacterText.gameObject.SetActive (true);
							unlockedCharacterAmountText.gameObject.SetActive (gotNewPiece);
							unlockedCharacterRarityText.gameObject.SetActive (gotNewPiece);
							
							LaunchType lt = GetLaunchTypeForTile (playerLandedOnTile);
							if (!gotNewPiece && lt != null) {
								coinsAwardedText.numberToInsert = lt.coinsToAward;
							}
							
							sparklesTransform.SetActive (gotNewPiece);
							newPieceText.gameObject.SetActive (gotNewPiece);

							if (!Yodo1AdManager.instance.isYodo1PurchaseLaunch) {
								// Coin text shows only for repeats on coin-paid launches.
								coinsAwardedText.gameObject.SetActive (!gotNewPiece);
							}
							if (!gotNewPiece) {
								Yodo1AdManager.instance.refreshGachaAdButtonRetry();
							}
						}
					}
				}
				else {
					// After landing, the ragdoll loses 1.5% of its speed each physics step so it
					// settles on the tile.
					foreach (CharacterRigidbody body in AllBodies.ForBiPed (bi)) {
						body.body.velocity *= 0.985f;
						body.body.angularVelocity *= 0.985f;
					}
				}
			}
			else {
				// Before the hit, the claw's pull grows from 0 to full as launcherInAmount goes
				// from 0.5 to 1.
				float inAmount = Game.Instance.launcherInAmount.InverseLerp (0.5f, 1f);
				
				if (inAmount > 0f) {
					CharacterRigidbody head = bi.head;
					
					if (head != null) {
						Vector3 targetPos = headPos.position;
						Vector3 clawPos = head.transform.TransformPoint (new Vector3 (0f, 0f, 0.4f));
						
						Vector3 offset = targetPos - clawPos;
						offset.y *= 2f;
						// Vertical error counts double and the pull distance is capped at 1.5,
						// which limits the force.
						offset = Utils.ClampMagnitude (offset, 1.5f);
						
						// A head more than 7.5 units away is moved straight to 3 units above the
						// claw point instead of being dragged.
						if ((targetPos - clawPos).sqrMagnitude > Utils.Squared (7.5f)) {
							BiPed.ActiveDeadInstance.RebaseWholeBody (targetPos + Vector3.up * 3f, Quaternion.identity);
						}
						else {
							
							head.body.AddForceAtPosition (offset * pickUpHeadSpeed * inAmount, clawPos, ForceMode.Acceleration);
							
							// Damping strengthens with inAmount, reaching the full per-step factor
							// when the claw is fully in.
							head.body.velocity *= Mathf.Pow (pickUpHeadFriction, inAmount);
							head.body.angularVelocity *= Mathf.Pow (pickUpHeadFriction, inAmount);
							if (hasClawStoppedMoving) {
								// Facing torque fades as the head moves away, from full at the
								// claw point to 0 at the 1.5 cap.
								BiPed.FaceForward (head, pickUpHeadSpeed * inAmount * 0.3f * (1f - Utils.Squared (offset.magnitude / 1.5f)));
								if (bi.desiredBodySlice != null) {
									BiPed.FaceForward (bi.desiredBodySlice.Shoulders, pickUpHeadSpeed * inAmount * 0.3f * (1f - Utils.Squared (offset.magnitude / 1.5f)));
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the last type whose range starts at or before the tile; tiles past the final range
	/// still map to the last type, and negative tiles give null.
	/// </summary>
	public LaunchType GetLaunchTypeForTile (int tileIndex) {
		if (tileIndex >= 0) {
			for (int ii = launchTypes.Length - 1; ii >= 0; ii--) {
				LaunchType launchType = launchTypes [ii];
				
				if (tileIndex >= launchType.firstTile) {
					return launchType;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Within a type, every 3 tiles belong to one character and the remainder picks the slice type
	/// (0, 1 or 2). The extra tile at the end of each type yields null. Example: tile 6 of a
	/// 2-character type gives character 2, which is not below 2, so null.
	/// </summary>
	public CharacterSliceProperties GetPropsForTile (int tileIndex) {
		if (tileIndex >= 0) {
		
			LaunchType launchType = GetLaunchTypeForTile (tileIndex);
			
			if (launchType != null) {
				int tileIndexZeroed = tileIndex - launchType.firstTile;
				
				int characterIndexInLaunchType = tileIndexZeroed / 3;
				
				if (characterIndexInLaunchType < launchType.numCharacters) {
					int innerTileIndex = tileIndexZeroed % 3;
					
					CharacterProperties c = launchType.characters.GetElementOrDefault (characterIndexInLaunchType);
					
					if (c != null) {
						return c.GetPropertiesForSliceType ((CharacterSlice.Type)innerTileIndex);
					}
				}
			}
		}
		return null;
	}


	bool IsValidGroundHittinBody(Collider collider) {
		return true;
	}
	void OnCollisionEnter (Collision col) {
	}
}
