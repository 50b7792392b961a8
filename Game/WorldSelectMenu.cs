/*
 * Runs the world-selection carousel. Each UpdateMenu call reads the Game menu amounts and turns
 * pointer input into a fractional listPosition around currentSelectedWorld. It then decays
 * velocity with exponential friction so the list settles on a whole index, and moves
 * currentSelectedWorld whenever listPosition rounds away from zero. After that it draws the nearby
 * world minimaps and refreshes the texts, play button and arrows. AcceptWorld either saves the
 * choice and reloads the scene, letting a later UpdateMenu enter gameplay, or starts a purchase
 * for a locked world. switchToWorld and switchWorld queue jumps that UpdateMenu applies.
 */
using System.Collections.Generic;
using Steppy;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WorldSelectMenu : MonoBehaviour
{
	public Vector3 cameraPositionOffset;
	public Vector3 cameraLookatOffset;

	/// <summary>
	/// World-space anchor of the carousel; UpdateMenu moves this object along z each call, so the
	/// camera targets and minimap positions follow.
	/// </summary>
	public Vector3 origin
	{
		get
		{
			return Game.startCharacterOffset + transform.position;
		}
	}

	public Vector3 desiredCameraPosition
	{
		get
		{
			return origin + cameraPositionOffset;
		}
	}

	public Vector3 desiredCameraLookat
	{
		get
		{
			return origin + cameraLookatOffset;
		}
	}

	public bool enterGameWhenWorldIsLoaded = false;

	public GameObject challengesPrepareCanvas = null;

	public GameObject uiCanvas;
	public RectTransform topOffset;
	public RectTransform bottomOffset;

	public RectTransform worldInfoContainer;
	public RectTransform bottomInfo;

	public FontRenderer worldTitleText;
	public FontRenderer worldCounterText;

	public RectTransform infoContainer;
	public RectTransform buttonsContainer;

	public MeshButton playButton;

	public FontRenderer worldInfoText;
	public FontRenderer worldToGoText;

	public Transform leftArrowPos;
	public Transform rightArrowPos;
	public MeshButton quickMatchButton;

	public float m_distanceBetweenWorlds;

    /// <summary>
    /// Price label made on demand under the play button the first time a locked world is shown,
    /// then reused.
    /// </summary>
    private FontRenderer yodo1BuyMapFR = null;

	/// <summary>
	/// Widens spacing on wide screens: a spacing of 10 at aspect 1.78 gives 17.8; an aspect of 1 or
	/// less leaves it unchanged.
	/// </summary>
	public float distanceBetweenWorlds
	{
		get
		{
			float distance = m_distanceBetweenWorlds;
			if (Game.aspectRatio > 1) {
				distance *= Game.aspectRatio;
			}
			return distance;
		}
	}

	/// <summary>
	/// Smoothed offset from the TVOSInputModule; x and y shift bottomInfo, and z sets how far
	/// bottomInfo is pulled toward the camera position.
	/// </summary>
	Vector3 infoContainerUIOffset;

	/// <summary>
	/// Blends the midday lighting of the two worlds either side of listPosition; locked worlds get
	/// half global colour with alpha kept at 1, fog alpha and night light are zeroed, and the
	/// effect comes from the nearer side.
	/// </summary>
	public LightingState lightingState
	{
		get
		{
			World leftWorld = Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld);
			World rightWorld = Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld + 1);
			float p = listPosition;
			// A negative offset uses the previous and selected worlds instead: listPosition -0.3
			// becomes p 0.7 between world-1 and world.
			if (p < 0)
			{
				rightWorld = leftWorld;
				leftWorld = Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld - 1);
				p += 1;
			}
			var leftLightingState = leftWorld.weathers[0].midday.settings;
			var rightLightingState = rightWorld.weathers[0].midday.settings;
			if (!leftWorld.IsUnlockedOrIsCurrentChallengeWorld())
			{
				leftLightingState.globalColoring *= 0.5f;
				leftLightingState.globalColoring.a = 1;
			}
			if (!rightWorld.IsUnlockedOrIsCurrentChallengeWorld())
			{
				rightLightingState.globalColoring *= 0.5f;
				rightLightingState.globalColoring.a = 1;
			}
			var leftFogColor = leftLightingState.fogColor;
			leftFogColor.a = 0;
			leftLightingState.fogColor = leftFogColor;
			var rightFogColor = rightLightingState.fogColor;
			rightFogColor.a = 0;
			rightLightingState.fogColor = rightFogColor;
			leftLightingState.nightLightAmount = 0;
			rightLightingState.nightLightAmount = 0;
			var lightingState = LightingState.Lerp(leftLightingState, rightLightingState, p);
			lightingState.effect = (p < 0.5f ? leftLightingState : rightLightingState).effect;
			return lightingState;
		}
	}

	/// <summary>
	/// Index into World.worlds of the world centred in the carousel.
	/// </summary>
	public int currentSelectedWorld
	{
		get;
		set;
	}

	bool inputWasOn = false;
	bool inputTaken = false;
	Vector3 startTouchPos = Vector3.zero;
	float listPositionWhenTouchingStarted = 0;

	public const float e = 2.71828182846f;
	/// <summary>
	/// Natural log of 0.9 (about -0.105); velocity decays as e^(frictionLog·dt), so a velocity v
	/// coasts a total of -v/frictionLog slots.
	/// </summary>
	static float frictionLog = Mathf.Log(0.9f);

	/// <summary>
	/// Fractional slot offset from currentSelectedWorld, positive toward higher indices; clamped to
	/// -0.5..0.5 after each index shift.
	/// </summary>
	float listPosition = 0;
	public float velocity
	{
		get;
		private set;
	}
	/// <summary>
	/// Lets a press on a list still coasting from a drag be taken as a drag at once.
	/// </summary>
	bool lastMoveWasFromDrag = false;

	float totalMouseMoveDistance = 0;
	Vector3 previousMousePosition;

	/// <summary>
	/// Scales a per-1/60 s factor to the frame: at 30 fps, 0.9 becomes 0.81.
	/// </summary>
	static float GetFrictionForDt(float friction)
	{
		return Mathf.Pow(friction, Time.deltaTime * 60);
	}

	public void Start()
	{
        refreshNoviceButton();
        Yodo1AdManager.instance.showGachaAdButtonMenu();
        Yodo1AdManager.instance.refreshGachaAdButtonMenu();
        Yodo1UIManager.Instance.showYodo1ReviveTimeToSelectMenu();
    }

    public GameObject noviceGiftObj;
    public GameObject newYearGiftObj;
    public GameObject yodo1MissionObj;

    /// <summary>
    /// The novice gift hides once its shop entry reports purchased and is left as is when the entry
    /// is missing; the mission item breathes while a prize is ready, otherwise it stops and is
    /// reset to scale 4.5.
    /// </summary>
    public void refreshNoviceButton() {
        if (noviceGiftObj != null) {
            Yodo1ShopIAPInfo info = Yodo1ShopPropertyLiveOPS.Instance.GetShopInfo2("iap_gifts_newer");
            if (info != null)
            {
                if (info.IsPurchased())
                {
                    noviceGiftObj.SetActive(false);
                }
                else
                {
                    noviceGiftObj.SetActive(true);
                }
            }

        }

        if (yodo1MissionObj != null) {
            yodo1MissionObj.SetActive(Game.Instance.yodo1Control.isActiveYodo1Mission);
            BreathCode missionBreathCode = yodo1MissionObj.transform.Find("Button/item").GetComponent<BreathCode>();
            if (missionBreathCode != null && Yodo1MissionManager.Instance.isGetPrize() )
            {
                missionBreathCode.isBreathType = true;
            }
            else if (missionBreathCode != null)
            {
                missionBreathCode.isBreathType = false;
                missionBreathCode.transform.localScale = new Vector3(4.5f,4.5f,4.5f);
            }
        }
    }

	/// <summary>
	/// Starts true; while true, buttons fade after a level load and the selection is reloaded from
	/// the inventory on entering world select.
	/// </summary>
	bool hideMenuButtons = true;

	public CharacterTurnTable.ArrowState leftSetArrowState = new CharacterTurnTable.ArrowState();
	public CharacterTurnTable.ArrowState rightSetArrowState = new CharacterTurnTable.ArrowState();

	/// <summary>
	/// Steps run in order: restore the selection, set visibility, convert input to slots, move the
	/// list, apply queued jumps, shift the index, then draw and read texts from the updated state.
	/// </summary>
	public void UpdateMenu()
	{
		// Uses only the second half of the transition: worldSelectMenuAmount 0.75 gives 0.5, and
		// 0.5 or below gives 0.
		float menuAmount = Mathf.InverseLerp(0.5f, 1, Game.Instance.worldSelectMenuAmount);
		float challengesAmount = Mathf.InverseLerp(0.5f, 1, Game.Instance.worldSelectMenuAmount + Game.Instance.challengePrepareMenuAmount);
		float buttonOpacity = menuAmount;

        int worldCount = World.worldsLength;

        // While the activity runs and has not ended, the whole World.worlds array is scrollable.
        if (Game.Instance.yodo1Control.isActiveActivity && !Game.Instance.yodo1Control.isAfterActivity())
        {
            worldCount = World.worlds.Length;
        }

		// Set by AcceptWorld; buttons stay hidden until every chunk of the reloaded scene is
		// loaded, then gameplay starts and the flag clears.
		if (enterGameWhenWorldIsLoaded)
		{
			hideMenuButtons = true;
			if (Game.Instance.levelChunks.allChunksAreLoaded)
			{
				Game.Instance.menuState = MenuState.Gameplay;
				enterGameWhenWorldIsLoaded = false;
			}
		}

		if (hideMenuButtons)
		{
			// Caps opacity by a ramp from 1 at level load to 0 a quarter second later, so 0.1 s
			// after load caps it at 0.6.
			buttonOpacity = Mathf.Min(buttonOpacity, Mathf.InverseLerp(0.25f, 0, Game.unscaledTime - Game.Instance.unscaledTimeOfLevelLoad));
			if (Game.Instance.IsInWorldSelect)
			{
				// Without a challenge world, the selection comes from the saved world type; the
				// activity world falls back to Summer once the activity is off or over.
				if (SteppyChallenges.currentChallengeInfo.world == null)
				{
					currentSelectedWorld = Inventory.Instance.SelectedWorldType.Value;
					if (currentSelectedWorld == (int)WorldType.Yodo1Activity) {
						if ( !Game.Instance.yodo1Control.isActiveActivity || Game.Instance.yodo1Control.isAfterActivity()) {
							currentSelectedWorld = (int)WorldType.Summer;
						}
					}
				}

				hideMenuButtons = false;
				// Turns a switchToWorld request into offsets from the saved index;
				// switchWorldUnlock, set only for an unseen unlocked match, later drives an
				// animated scroll.
				if (switchToWorld != WorldType.AllWorlds)
				{
					if (!Game.Instance.yodo1Control.isActiveActivity)
					{
						for (int i = 0; i < World.worldsLength; ++i)
						{
							World world = World.worlds[i];
							if (world.worldType == switchToWorld) switchWorldIndex = i - Inventory.Instance.SelectedWorldType.Value;
							if (!world.HasBeenSeen && world.IsUnlocked() && world.worldType == switchToWorld)
							{
								switchWorldUnlock = i - Inventory.Instance.SelectedWorldType.Value;
								break;
							}
						}
					}
					else {
						for (int i = 0; i < World.worlds.Length; ++i)
						{
							World world = World.worlds[i];
							if (!world.HasBeenSeen && world.IsUnlocked() && world.worldType == switchToWorld)
							{
								switchWorldUnlock = i - Inventory.Instance.SelectedWorldType.Value;
								break;
							}
						}
					}
				}
				// The request is used up whether or not a matching world was found.
				switchToWorld = WorldType.AllWorlds;
			}
		}

		bool shouldShowUI = menuAmount > 0;

		// Outside world select, the UI stays up only while a selection menu is at least 75% in.
		if (!Game.Instance.IsInWorldSelect && Game.Instance.anySelectionMenuInAmount < 0.75f)
			shouldShowUI = false;

		uiCanvas.SetActive(shouldShowUI);

		if (challengesPrepareCanvas != null)
		{
			float challengesMenuAmount = Mathf.InverseLerp(0.5f, 1, Game.Instance.challengePrepareMenuAmount);
			bool shouldShowChallengeUI = challengesMenuAmount > 0
										&& SteppyChallenges.currentChallengeInfo.IsValidChallenge
										&& !SteppyChallenges.currentChallengeInfo.hasPerformedInChallenge;

			if (!Game.Instance.IsInChallengePrepare && Game.Instance.anySelectionMenuInAmount < 0.75f)
				shouldShowChallengeUI = false;

			challengesPrepareCanvas.SetActive(shouldShowChallengeUI);
		}

		bool playerDied = Game.Instance.HasPlayerDied;

		// After a death the anchor sits 2 units past the main-menu camera lookat on z; origin, the
		// camera targets and the minimaps all follow.
		if (playerDied)
		{
			transform.position = Vector3.forward * (Game.Instance.mainMenuCameraLookat.z + 2);
		}
		else
		{
			transform.position = Vector3.forward * Game.Instance.characterSpawnOffsetInChunk;
		}

		bottomOffset.gameObject.SetActive(buttonOpacity > 0);

		// anchorMin is one below anchorMax, so the bar keeps its full height and only its vertical
		// place follows eased opacity; the top bar mirrors this from above.
		bottomOffset.anchorMin = new Vector2(0, Game.GetDistanceForTimeHalfInverted(buttonOpacity) - 1);
		bottomOffset.anchorMax = new Vector2(1, Game.GetDistanceForTimeHalfInverted(buttonOpacity));

		topOffset.anchorMin = new Vector2(0, 1 - Game.GetDistanceForTimeHalfInverted(menuAmount));
		topOffset.anchorMax = new Vector2(1, 2 - Game.GetDistanceForTimeHalfInverted(menuAmount));

		// Dragging is allowed only once the menu is fully in.
		bool showPerWorldUI = menuAmount == 1;

		Vector3 mousePos = Input.mousePosition;
		// Normalised to viewport units, clamped so each stays below 1.
		mousePos.x = Mathf.Clamp(mousePos.x, 0, Screen.width - 1) / Screen.width;
		mousePos.y = Mathf.Clamp(mousePos.y, 0, Screen.height - 1) / Screen.height;
		Vector3 touchPos = Vector3.zero;

		bool inputHeld = Game.Instance.IsInputHeld && Game.Instance.IsInWorldSelect && showPerWorldUI;

		var dir = Vector3.left;
		var dir2 = Vector3.forward;
		var originZ = origin.z;
		if (inputHeld)
		{
			// Builds the plane seen at the pointer's viewport x from rays at heights 0, 0.5 and 1,
			// meets it with a line along -x at origin's z, and divides by the spacing to give
			// touchPos.x in slots.
			var touchRay = Camera.main.ViewportPointToRay(new Vector3(mousePos.x, 0, 0));
			var underTouchRay = Camera.main.ViewportPointToRay(new Vector3(mousePos.x, 0.5f, 0));
			var underHorizonTouchRay = Camera.main.ViewportPointToRay(new Vector3(mousePos.x, 1, 0));
			var planeDir = Vector3.Cross((touchRay.GetPoint(1) - underHorizonTouchRay.GetPoint(1)).normalized, underTouchRay.direction);
			var horizonPlane = new Plane();
			horizonPlane.SetNormalAndPosition(planeDir.normalized, underTouchRay.origin);
			var ray = new Ray((dir * -20) + Vector3.up + dir2 * originZ, dir);
			var distance = 0f;
			if (horizonPlane.Raycast(ray, out distance))
			{
				var point = ray.GetPoint(distance);
				point.y = 0;
				touchPos.x = Vector3.Dot(point, dir) / distanceBetweenWorlds;
			}

			// Plane z = originZ; touchPos.y is the height where the pointer ray crosses it.
			var yPlane = new Plane(dir2, -originZ);
			var yRay = Camera.main.ViewportPointToRay(new Vector3(mousePos.x, mousePos.y, 0));
			var yDist = 0f;
			if (yPlane.Raycast(yRay, out yDist))
			{
				touchPos.y = yRay.GetPoint(yDist).y;
			}
		}

		// A press cannot start a drag while an unlock scroll is pending.
		bool inputTurnedOn = inputHeld && !inputWasOn && switchWorldUnlock == 0;
		bool inputTurnedOff = !inputHeld && inputWasOn;
		inputWasOn = inputHeld;

		if (inputTurnedOn)
		{
			startTouchPos = touchPos;
			totalMouseMoveDistance = 0;

			previousMousePosition = mousePos;
		}
		if (inputHeld)
		{
			totalMouseMoveDistance += (mousePos - previousMousePosition).magnitude;
			previousMousePosition = mousePos;

			if (!inputTaken)
			{
				// A press becomes a drag after over 0.03125 of total viewport travel, or at once
				// on a list still coasting from a drag with more than 0.0125 slots left; taking it
				// clears velocity and its history.
				if (totalMouseMoveDistance > 0.03125f ||
					(inputTurnedOn && lastMoveWasFromDrag && Utils.Abs(velocity * (1 / frictionLog)) > 0.0125f))
				{
					velocity = 0;
					for (int i = 0; i < velocities.Length; ++i)
					{
						velocities[i] = 0;
					}
					listPositionWhenTouchingStarted = listPosition;
					inputTaken = true;
				}
			}
		}

		// Time in 1/120 s steps, the unit velocity is measured in; 60 fps gives dt 2.
		float dt = Time.deltaTime * 120;

		if (inputHeld && inputTaken)
		{
			float previous = listPosition;
			// Eases 30% of the way toward the start position plus the pointer's slot travel: a
			// target 1 from 0 gives 0.3, then 0.51.
			listPosition = Mathf.Lerp(listPosition, listPositionWhenTouchingStarted + (startTouchPos.x - touchPos.x), 0.3f);
			velocity = (listPosition - previous) / dt;
			// The new sample is averaged with old slots 1 to 3; afterwards slots 0 and 1 both hold
			// it.
			velocities[0] = velocity;
			for (int i = velocities.Length - 1; i >= 1; --i)
			{
				velocity += velocities[i];
				velocities[i] = velocities[i - 1];
			}
			velocity /= velocities.Length;
		}

		else
		{
			if (inputTurnedOff)
			{
				// Predicts where coasting would stop and steers exactly onto the rounded index:
				// position 0.2, velocity 0.05 stops near 0.67, target 1, new velocity
				// (0.2-1)·-0.105 ≈ 0.084.
				float whereWouldListStop = listPosition - velocity * (1 / frictionLog);
				int nextWorldIndex = Mathf.RoundToInt(whereWouldListStop);
				// A flick too short to leave the slot still moves one world its way; the threshold
				// shrinks on wide screens, 0.2/1.78 ≈ 0.11.
				if (inputTaken && nextWorldIndex == 0 && Mathf.Abs(velocity) > minVelocityThreshold / Mathf.Max(1f, Game.aspectRatio))
				{
					nextWorldIndex = (int)Mathf.Sign(velocity);
				}
				lastMoveWasFromDrag = inputTaken;
				if (inputTaken)
				{
					inputTaken = false;
				}
				else
				{
					// A tap that never became a drag steps one world when released in the outer
					// quarter of the screen.
					if (previousMousePosition.x > 0.75f)
					{
						nextWorldIndex += 1;
					}
					else if (previousMousePosition.x < 0.25f)
					{
						nextWorldIndex -= 1;
					}
				}
				velocity = (listPosition - nextWorldIndex) * frictionLog;
			}
			// Exact integration of dv/dt = frictionLog·v over dt, so travel is independent of
			// frame rate and totals -v/frictionLog.
			listPosition += velocity * (Mathf.Pow(e, frictionLog * dt) / frictionLog - 1 / frictionLog);
			velocity *= Mathf.Pow(e, frictionLog * dt);
			// Once velocity reaches exactly zero, the position decays straight toward the slot
			// centre.
			if (velocity == 0)
				listPosition *= GetFrictionForDt(0.9f);
		}

		if (switchWorldUnlock != 0 && Utils.IsAbout(menuAmount, 1, 0.001f))
		{
			// Sets velocity so coasting covers exactly switchWorldUnlock slots: 2 gives velocity ≈
			// 0.21.
			velocity = -(switchWorldUnlock * frictionLog);

			listPosition += velocity * (Mathf.Pow(e, frictionLog * dt) / frictionLog - 1 / frictionLog);
			velocity *= Mathf.Pow(e, frictionLog * dt);
			switchWorldUnlock = 0;
		}

		// listPosition 0.6 at world 2 moves to world 3 at -0.4; the shift is subtracted so the
		// view stays continuous, and at a list end nothing moves and velocity halves.
		int worldChangeAmount = Utils.RoundToInt(listPosition);

		if (worldChangeAmount != 0)
		{
			int worldToShift = 0;
			worldToShift = Mathf.Clamp(currentSelectedWorld + worldChangeAmount, 0, worldCount - 1);
			worldChangeAmount = worldToShift - currentSelectedWorld;
			currentSelectedWorld += worldChangeAmount;
			if (worldChangeAmount != 0)
			{
				listPosition -= worldChangeAmount;
				listPositionWhenTouchingStarted -= worldChangeAmount;
			}
			else
			{
				velocity *= 0.5f;
			}
			listPosition = Mathf.Clamp(listPosition, -0.5f, 0.5f);

            // Landing on the activity world sends an analytics event with entrance WorldSelect.
            if (currentSelectedWorld == (int)WorldType.Yodo1Activity) {
                string eventName = Yodo1CurrentAnalytics.Yodo1Swrve_CattyWalk;
                Dictionary<string, string> _parameters = new Dictionary<string, string>();
                _parameters.Add("Entrance", "WorldSelect");
                Yodo1CurrentAnalytics.customEvent(eventName, _parameters);
            }
		}

		// A switchWorld jump overrides the scroll result of this same call.
		if (isSwitchWorld)
		{
			isSwitchWorld = false;
			currentSelectedWorld = switchWorldIndex;
		}

		// Past either end, position and velocity are damped by 0.9 per 1/60 s, so the list springs
		// back.
		bool needsSlowdown = false;
		if (currentSelectedWorld <= 0 && listPosition < 0)
		{
			needsSlowdown = true;
		}
		if (currentSelectedWorld >= worldCount - 1 && listPosition > 0)
		{
			needsSlowdown = true;
		}
		if (needsSlowdown)
		{
			listPosition *= GetFrictionForDt(0.9f);
			velocity *= GetFrictionForDt(0.9f);
		}

        if (worldChangeAmount != 0 || menuAmount > 0)
		{
			// Shown one-based: index 0 of 5 reads "1 / 5".
			worldCounterText.SetActualText(string.Format("{0} / {1}", currentSelectedWorld + 1, worldCount));
		}

		if (worldChangeAmount != 0 && playButton != null)
		{
			playButton.flashInvertColours = false;
		}

		if (TVOSInputModule.current != null)
		{
			// Eases halfway per 1/60 s toward the module offset, with z 1 normally or 0.5 while
			// pushed; without the module, it decays by 0.85 per 1/60 s.
			Vector3 offset = (Vector3)TVOSInputModule.current.uiMovementOffset;
			offset.z = 1;
			if (TVOSInputModule.current.IsButtonPushPressed)
			{
				offset.z = 0.5f;
			}
			infoContainerUIOffset = Vector3.Lerp(offset, infoContainerUIOffset, Mathf.Pow(0.5f, Game.unscaledDeltaTime * 60));
		}
		else
		{
			infoContainerUIOffset *= Mathf.Pow(0.85f, Game.unscaledDeltaTime * 60);
		}

		if (challengesAmount > 0)
		{
			// Lifts the minimaps by ten times an eased value of 1 - challengesAmount.
			Vector3 offsetChallenge = Vector3.up * (Game.GetDistanceForTimeHalf(1 - challengesAmount)) * 10;

			DrawWorld(currentSelectedWorld, Vector3.right * listPosition * distanceBetweenWorlds + offsetChallenge);

			if (!Utils.IsAbout(listPosition, 0, 0.001f))
			{
				// Between slots, the neighbour on the moving side is drawn too: listPosition 0.3
				// draws world+1 at -0.7 slots.
				int neighbourSide = listPosition > 0 ? -1 : 1;
				DrawWorld(currentSelectedWorld - neighbourSide, Vector3.right * (listPosition + neighbourSide) * distanceBetweenWorlds + offsetChallenge);
			}

			World currentWorld = Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld);
			worldTitleText.translationKey = currentWorld.title;
			if (currentWorld.IsUnlocked())
			{
				// Activity worlds with no plays left disable the play button.
				if (World.Instance.isActivityWorldType(currentWorld.worldType) && Mathf.Min(( int)Inventory.Instance.Yodo1ActivityPlayCounts, 5) <= 0)
				{
					playButton.interactable = false;
				}
				else
				{
					playButton.icon = GlobalReferences.Instance.UIButtonPlayIcon;
					playButton.interactable = true;
					// The first view of an unlocked world flashes the play button and marks the
					// world seen.
					if (!currentWorld.HasBeenSeen)
					{
						playButton.flashInvertColours = true;
						currentWorld.HasBeenSeen = true;
					}
				}
				worldInfoText.translationKey = currentWorld.info;

                if (yodo1BuyMapFR != null)
                {
                    yodo1BuyMapFR.gameObject.SetActive(false);
                }

            }
			else
			{
				worldInfoText.translationKey = currentWorld.unlockRequirement;
				// Inserts the distance still needed: a requirement of 5000 with 3200 reached
				// inserts 1800.
				worldInfoText.numberToInsert = currentWorld.unlockRequirementInsertNumber - (int)Inventory.Instance.TotalDistanceReached;
				playButton.icon = null;

                // On the first locked view the label is made and replaces the button's first font
                // renderer and inner transform; later locked views fill it with the product price.
                if (yodo1BuyMapFR == null)
                {
                    yodo1BuyMapFR = new GameObject("Text").AddComponent<FontRenderer>();
                    yodo1BuyMapFR.transform.parent = playButton.transform;
                    yodo1BuyMapFR.gameObject.layer = playButton.gameObject.layer;
                    yodo1BuyMapFR.fontSize = 1.6f;

                    var playButtonInnerTransform = yodo1BuyMapFR.gameObject.AddComponent<RectTransform>();
                    playButtonInnerTransform.anchoredPosition3D = new Vector3(0, 1.7f, -3);
                    yodo1BuyMapFR.transform.localScale = Vector3.one;
                    yodo1BuyMapFR.transform.localRotation = Quaternion.identity;
                    yodo1BuyMapFR.alignment = new Vector3(0.5f, 0.5f, 1f);
                    yodo1BuyMapFR.gameObject.SetActive(true);

                    playButton.fontRenderers[0] = yodo1BuyMapFR;
                    playButton.innerTransform = playButtonInnerTransform;
                }
                else
                {
                    Valdedor.Purchasing.Product product = Inventory.GetProduct(GlobalReferences.Instance.steppyiaps[0].productID);
                    // Holiday uses the second listed product; other locked worlds use the first.
                    if (currentWorld.worldType == WorldType.Holiday)
                    {
                        product = Inventory.GetProduct(GlobalReferences.Instance.steppyiaps[1].productID);
                    }
                    if (product != null)
                    {
                        string priceString = product.metadata.localizedPriceString;
                        // With no localized price, the shop icon is shown beside the empty label.
                        if (priceString.IsNullOrEmpty())
                        {
                            playButton.icon = GlobalReferences.Instance.UIButtonShopIcon;
                        }

                        yodo1BuyMapFR.SetActualText(priceString);

                        yodo1BuyMapFR.gameObject.SetActive(true);
                    }
                }

				playButton.flashInvertColours = false;
			}

			worldInfoText.gameObject.SetActive(worldInfoText.translationKey.Key.IsNotNullOrEmpty());
			worldToGoText.gameObject.SetActive(!currentWorld.IsUnlocked());
		}

		else if (playButton != null)
		{
			playButton.flashInvertColours = false;
		}

		if (shouldShowUI)
		{
			bool hasMoreRecentLeft = false;
			bool hasMoreLeft = false;
			bool hasMoreRecentRight = false;
			bool hasMoreRight = false;

			// hasMore flags depend only on position; the recent flags scan every world beyond each
			// side for a new indicator.
			hasMoreLeft = currentSelectedWorld > 0;
			hasMoreRight = currentSelectedWorld < worldCount - 1;

			for (int i = currentSelectedWorld + 1; i < worldCount; ++i)
			{
				World element = Utils.GetElementOrDefault(World.worlds, i);
				if (element != null && element.ShouldShowNewIndicator)
				{
					hasMoreRecentRight = true;
				}
			}

			for (int i = currentSelectedWorld - 1; i >= 0; --i)
			{
				World element = Utils.GetElementOrDefault(World.worlds, i);
				if (element != null && element.ShouldShowNewIndicator)
				{
					hasMoreRecentLeft = true;
				}
			}

			// An arrow highlights while the pointer is held in its outer quarter without dragging.
			leftSetArrowState.UpdateAndDrawArrow(leftArrowPos.position, inputHeld && !inputTaken && mousePos.x < 0.25f, true, hasMoreLeft, CharacterTurnTable.Instance.setArrowScale, false, hasMoreRecentLeft);
			rightSetArrowState.UpdateAndDrawArrow(rightArrowPos.position, inputHeld && !inputTaken && mousePos.x > 0.75f, false, hasMoreRight, CharacterTurnTable.Instance.setArrowScale, false, hasMoreRecentRight);

			if (quickMatchButton != null)
			{
				quickMatchButton.gameObject.SetActive(SteppyChallenges.IsSupported);
			}
		}


		// The info panel slides at twice the list offset: 0.25 moves it half a width left.
		worldInfoContainer.anchorMin = new Vector2(0 - listPosition * 2, 0);
		worldInfoContainer.anchorMax = new Vector2(1 - listPosition * 2, 0);

		if (bottomInfo != null)
		{
			// Scales the TV offset by 0.1 to shift the panel, pulls it toward the camera position
			// by z·0.1, and tilts it toward (x, y, 5).
			bottomInfo.offsetMin = infoContainerUIOffset * 0.1f + new Vector3(3, -2.5f, 0);
			bottomInfo.offsetMax = infoContainerUIOffset * 0.1f + new Vector3(-3, 5.5f, 0);
			bottomInfo.SetLocalZPosition(0);
			bottomInfo.position = Vector3.LerpUnclamped(bottomInfo.position, desiredCameraPosition, infoContainerUIOffset.z * 0.1f);
			var offsetV = infoContainerUIOffset;
			offsetV.z = 5;
			bottomInfo.localRotation = Quaternion.LookRotation(offsetV);
		}

        Yodo1ActivityControl.Instance.RefreshActivityCooldownTime();
        Yodo1UIManager.Instance.updateYodo1ReviveTimeTextToSelcetMenu();
    }

    public WorldType switchToWorld = WorldType.AllWorlds;

	public float minVelocityThreshold = 0.2f;

	/// <summary>
	/// Recent drag velocities used to smooth the release speed.
	/// </summary>
	float[] velocities = new float[4];

	/// <summary>
	/// Draws the world's minimap with the character material at origin plus offset plus its own
	/// offset; draws nothing when there is no world or no mesh.
	/// </summary>
	public void DrawWorld(int worldIndex, Vector3 offset)
	{
		World world = Utils.GetElementOrDefault(World.worlds, worldIndex);
		if (world != null)
		{
			if (world.minimapMesh != null)
			{
				SceneRender.DrawMesh(world.minimapMesh, world.minimapMeshOffset + origin + offset, Quaternion.identity, GlobalReferences.Instance.characterMaterial, (int)Layers.Default);
			}
		}
	}

	/// <summary>
	/// Unlocked worlds, unless an activity world has no plays left, save the index, reload the
	/// scene and start the activity again; locked worlds buy the first product whose ID contains
	/// the lowercased world type name.
	/// </summary>
	public void AcceptWorld()
	{
		World currentWorld = Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld);
		if (currentWorld != null && currentWorld.IsUnlocked())
		{
            if (World.Instance.isActivityWorldType(currentWorld.worldType) && (int)Inventory.Instance.Yodo1ActivityPlayCounts <= 0)
            {
                return;
            }
			var game = Game.Instance;
			Inventory.Instance.SelectedWorldType.Value = currentSelectedWorld;
            currentWorld.HasBeenSeen = true;
            game.ReloadScene();
            enterGameWhenWorldIsLoaded = true;
			Inventory.Instance.CheckpointsInCurrentWorld.Value = 0;

            Yodo1ActivityControl.Instance.restart();
        }
		else
		{
			string worldTypeName = currentWorld.worldType.ToString().ToLower();
			foreach (var steppyiap in GlobalReferences.Instance.steppyiaps)
			{
				if (steppyiap != null && steppyiap.productID.Contains(worldTypeName))
				{
					var product = Inventory.GetProduct(steppyiap.productID);
					Inventory.Instance.PurchaseProduct(product, Yodo1BuyMapCallback);
					break;
				}
			}
		}
	}

    /// <summary>
    /// Reads currentSelectedWorld when the purchase completes, so the achievement belongs to
    /// whichever world is selected then.
    /// </summary>
    public void Yodo1BuyMapCallback()
    {
        World currentWorld = Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld);
        Achievements.Instance.GetAchievementById(currentWorld.achievementId).unlockedSaveValue.Bool = true;
    }

	public void StartQuickMatch()
	{
		SteppyChallenges.StartQuickMatch(Utils.GetClampedElementOrDefault(World.worlds, currentSelectedWorld));
	}

	/// <summary>
	/// Uses the same stop prediction as a release, moved by direction slots, and clears the drag
	/// flag so a following press is not caught as coasting.
	/// </summary>
	public void ScrollInDirection(int direction)
	{
		float whereWouldListStop = listPosition - velocity * (1 / frictionLog);
		int nextWorldIndex = Mathf.RoundToInt(whereWouldListStop) + direction;
		lastMoveWasFromDrag = false;
		velocity = (listPosition - nextWorldIndex) * frictionLog;
	}
	
	bool isSwitchWorld = false;
	/// <summary>
	/// Slot offset queued for an animated scroll to an unseen unlocked world; cleared once used.
	/// </summary>
	int switchWorldUnlock = 0;
	int switchWorldIndex = 0;

    private void LateUpdate()
    {
        Yodo1ActivityControl.Instance.RefreshCostumesButton();
    }

    /// <summary>
    /// Queues an index that replaces currentSelectedWorld during the next UpdateMenu.
    /// </summary>
    public void switchWorld(int value)
    {
        isSwitchWorld = true;
        switchWorldIndex = value;
    }
}
