/*
 * Runs the character-select turntable. It shows three stacked rows of character pieces, one per
 * slice type, with row 0 lowest. Each row scrolls sideways under its own SliceScrollState, which
 * holds an integer selectedIndex, a fractional listPosition and an exponentially decaying
 * velocity. Initialise builds those states from the saved inventory choices and calls
 * SortCharacterOrder, which fills characterOrder and every row's selectableSlices. Each
 * UpdateTurntable call then turns pointer input into scroll motion, creates, places and zooms the
 * visible pieces, draws backing bars, markers and arrows, refreshes the info and buy UI, and
 * destroys pieces not marked alive that frame. Pieces sit in a [type, character, gender] cache
 * mirrored by aliveSlices; FixedUpdate steps their physics. PlayPressed, AcceptCharacter,
 * BackoutFromMenu and SaveSelection confirm, buy or leave.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Valdedor.Purchasing;

public class CharacterTurnTable : MonoBehaviour {

	/// <summary>
	/// Base horizontal spacing between neighbouring characters in a row; read it through
	/// distanceBetweenCharacters, which scales it for the screen.
	/// </summary>
	[SerializeField]
	private float m_distanceBetweenCharacters;
	public float exponentialSeperation;
	public float exponentialSeperationStartDistance;
	public float titleBaseHeight = 0f;

	/// <summary>
	/// Spacing used for positioning, picking and arrows. It is widened by the aspect ratio only
	/// when that ratio is above 1, then cut to 65% on TV. Example: base 2, aspect 1.5 on TV gives 2
	/// * 1.5 * 0.65 = 1.95; a portrait aspect of 0.75 leaves 2.
	/// </summary>
	public float distanceBetweenCharacters {
		get {
			float characterSeperation = m_distanceBetweenCharacters;
			if (Game.aspectRatio > 1)
			{
				characterSeperation *= Game.aspectRatio;
			}
			if (Game.isTV)
			{
				characterSeperation *= 0.65f;
			}
			return characterSeperation;
		}
	}

	public float bottomBackingLayerBoxHeight = 0.75f;
	public float distanceBetweenBackingLayerBoxes = 1f;

	/// <summary>
	/// Set by BackoutFromMenu when the saved selection is not showing. While it is true,
	/// UpdateTurntable scrolls every row back to its saved character each frame, the buttons are
	/// hidden, AcceptCharacter does nothing and the suggested index is pinned to the saved piece.
	/// </summary>
	private bool scrollToPreviousSelectionAndExit;
	/// <summary>
	/// Cleared by UpdateTurntable once every level chunk has loaded, which also leaves character
	/// select; while true it hides the buttons.
	/// </summary>
	private bool waitForWorldToLoadAndEnterGameplay;

	/// <summary>
	/// Either exit phase hides the bottom buttons and arrows and blocks the sticker and gender
	/// actions.
	/// </summary>
	private bool forceHideButtons {
		get {
			return scrollToPreviousSelectionAndExit || waitForWorldToLoadAndEnterGameplay;
		}
	}
	
	/// <summary>
	/// Direction the rows scroll along, normalised on each use. The outward axis toward the camera
	/// is cross(axis, up).
	/// </summary>
	public Vector3 slicesAxis;
	public Vector3 slicesCameraAxis;

	public Transform buttonsCanvas;
	public RectTransform topCanvasOffset;
	public RectTransform buttonsCanvasOffset;
	public RectTransform characterInfoContainer;
	public RectTransform characterNameAndInfo;
	public RectTransform characterInfoAndBottomArrowsContainer;
	public FontRenderer limitedOfferTag;
	public FontRenderer unlockCounterText;
	public GameObject bottomButtons;

	public RectTransform leftSetArrowPos;
	public RectTransform rightSetArrowPos;

	/// <summary>
	/// Smoothed TV movement offset for the name and info panel; its z channel sets how far the
	/// panel is pulled toward the camera.
	/// </summary>
	Vector3 infoContainerUIOffset;

	public FontRenderer selectedCharacterFont;
	public FontRenderer shownPurchasableSliceTypesFont;
	public FontRenderer shownPurchasableDescriptionFont;
	public FontRenderer extraCoinsFromPurchaseText;
	
	/// <summary>
	/// Camera offset from origin: outward from the row axis by cameraDistance and up by
	/// cameraHeight. Example: slicesCameraAxis (1,0,0) gives outward (0,0,1), so the defaults 4 and
	/// 1 put the camera at (0,1,4).
	/// </summary>
	public Vector3 slicesCameraPosition
	{
		get
		{
			return GetOutwardAxis(slicesCameraAxis.normalized) * cameraDistance + Vector3.up * cameraHeight;
		}
	}

	public float backingLayerBoxesZPos = -1.9f;
	public float distanceBetweenLines = 0.215f;
	public float relativeArrowX = 0.55f;

	public float sliceArrowScale = 1f;
	public float setArrowScale = 0.4f;

	public ArrowState leftSetArrowState = new ArrowState();
	public ArrowState rightSetArrowState = new ArrowState();
	
	/// <summary>
	/// Animation state for one on-screen arrow glyph. newIndicatorOnAmount, inAmount and
	/// pressedAmount each ease between 0 and 1 and are advanced only by UpdateAndDrawArrow.
	/// </summary>
	public class ArrowState
	{
		public float newIndicatorOnAmount;
		public float inAmount;
		public float pressedAmount;
		public float pressedAtTime;
		public Vector3 uiOffset;
		
		/// <summary>
		/// Advances the fade, press and UI-offset animations, then draws the arrow glyph and, if
		/// requested, a '!' badge through SceneRender. When forceDisable is set it draws nothing
		/// and snaps the offsets back, so the next enable starts from hidden.
		/// </summary>
		public void UpdateAndDrawArrow(Vector3 arrowPos, bool isPressed, bool left, bool showArrow, float scale, bool forceDisable, bool showNewIndicator)
		{
			if (!forceDisable)
			{
				newIndicatorOnAmount = Utils.MoveUnilateralTowards(newIndicatorOnAmount, showNewIndicator, Time.deltaTime * 4f);

				if (TVOSInputModule.current != null && showArrow)
				{
					Vector3 uiOffsetToSet = TVOSInputModule.current.uiMovementOffset;
					// Keeps only the part of the negated controller motion that points toward this
					// arrow's side. Example: uiMovementOffset.x = -2 gives the left arrow 2 and
					// the right arrow min(2, 0) = 0; the result is then scaled to a tenth.
					if (left)
					{
						uiOffsetToSet.x = Mathf.Max(-uiOffsetToSet.x, 0);
					}
					else
					{
						uiOffsetToSet.x = Mathf.Min(-uiOffsetToSet.x, 0);
					}
					uiOffsetToSet *= 0.1f;
					// Lerp(target, current, 0.5^(dt*60)) keeps half of the old offset per 1/60 s
					// whatever the frame rate, so the arrow eases toward the nudge.
					uiOffset = Vector3.Lerp(uiOffsetToSet, uiOffset, Mathf.Pow(0.5f, Game.unscaledDeltaTime * 60));
				}
				else
				{
					// Without controller input the offset decays by 0.85 per 1/60 s toward zero.
					uiOffset *= Mathf.Pow(0.85f, Game.unscaledDeltaTime * 60);
				}

				// At 4 per second a full fade in or out takes a quarter second.
				inAmount = Mathf.MoveTowards(inAmount, (showArrow) ? 1f : 0f, Time.deltaTime * 4f);

				if (isPressed)
				{
					// A press refreshes the timestamp, so pressedAmount heads to 1 while the last
					// press is under 0.1 s old and back to 0 afterward, at 10 per second.
					pressedAtTime = Time.time;
				}
				pressedAmount = Mathf.MoveTowards(pressedAmount, Time.time - pressedAtTime < 0.1f ? 1f : 0f, Time.deltaTime * 10f);

				Vector3 arrowScale = new Vector3(0.05f, 0.05f, 0.1f);

				// Nothing is drawn while fully faded out, though the animation values above still
				// advance.
				if (inAmount > 0f)
				{
					Mesh ptrMesh = PCFFont.Instance.ReferenceMesh(left ? '<' : '>');
					// The property block is static and shared by every arrow, so both colours are
					// set again before each draw; the '!' draw below overwrites them with the coin
					// colours.
					if (arrowFontColors == null)
					{
						arrowFontColors = new MaterialPropertyBlock();
					}
					arrowFontColors.SetColor("_OutlineColor", GlobalReferences.Instance.defaultTextOutline);
					arrowFontColors.SetColor("_Color", Color.white);
					if (ptrMesh != null)
					{
						float xFlip = -Utils.Sign(left);
						// Moves the glyph's bounds centre to the local origin so scale, press
						// shrink and rotation pivot on the middle of the character rather than its
						// font origin.
						Matrix4x4 scaleMat = Matrix4x4.TRS(-ptrMesh.bounds.center, Quaternion.identity, Vector3.one);
						Vector3 scaleToWorld = Vector3.Scale(arrowScale, Game.Instance.mainButtons.GetScaleForInAmount(inAmount));
						// A full press shrinks the arrow to 0.8 of its size; scale applies to both
						// the glyph and the UI offset.
						scaleToWorld *= Mathf.Pow(0.8f, pressedAmount) * scale;
						Matrix4x4 matrix = Matrix4x4.TRS(arrowPos + uiOffset * scale, Quaternion.Euler(0, 180f, 0), scaleToWorld);
						
						SceneRender.DrawMesh(ptrMesh, matrix * scaleMat, PCFFont.Instance.sharedMaterial, (int)Layers.UI, null, 0, arrowFontColors);

						Mesh newActivityMesh = PCFFont.Instance.ReferenceMesh('!');
						if (newActivityMesh != null && newIndicatorOnAmount > 0f)
						{
							Matrix4x4 newActivityScaleMat = Matrix4x4.TRS(-newActivityMesh.bounds.center, Quaternion.identity, Vector3.one);
							Vector3 newActivityScaleToWorld = Game.Instance.mainButtons.GetScaleForInAmount(newIndicatorOnAmount) * 0.5f;
							arrowFontColors.SetColor("_OutlineColor", GlobalReferences.Instance.coinCounterTextOutsideColor);
							arrowFontColors.SetColor("_Color", GlobalReferences.Instance.coinCounterTextInsideColor);
							// The badge is placed in the arrow's own matrix, 3 glyph units up and
							// 3 toward the arrow's outer side, so it follows the arrow's position,
							// scale and press animation.
							SceneRender.DrawMesh(newActivityMesh, matrix * Matrix4x4.TRS(new Vector3(3f * xFlip, 3f, 0), Quaternion.identity, newActivityScaleToWorld) * newActivityScaleMat, PCFFont.Instance.sharedMaterial, (int)Layers.UI, null, 0, arrowFontColors);
						}
					}
				}
			}
			else
			{
				// pressedAmount and pressedAtTime are kept; only the offset and both fades are
				// cleared.
				uiOffset = Vector3.zero;
				inAmount = 0f;
				newIndicatorOnAmount = 0f;
			}
		}

		private static MaterialPropertyBlock arrowFontColors = null;

	}

	/// <summary>
	/// Scroll state for one row. The visible centre is selectedIndex + listPosition.
	/// UpdateTurntable folds whole steps of listPosition into selectedIndex, so during normal
	/// motion listPosition stays within about ±0.5. willLandAtSelectionOffset predicts where the
	/// current glide will stop, relative to selectedIndex.
	/// </summary>
	public class SliceScrollState
	{
		/// <summary>
		/// Persistent choice for this row. It stores a character index, not a row position:
		/// SaveSelection writes characterIndex, and other code casts it to int for
		/// GetPropertiesForCharacterAndType.
		/// </summary>
		public InventoryItem savedIndex;
		public int selectedIndex;
		public CharacterSliceProperties selectedSliceWhenEnteringShop;
		public float listPosition;
		/// <summary>
		/// listPosition with overshoot past the first or last entry bent through
		/// pullbackBoundsCurve; drawing and the info panel use it.
		/// </summary>
		public float cappedListPosition;
		/// <summary>
		/// Per-frame scroll speed in slots. It decays by 0.9 per 1/120 s, so an undisturbed glide
		/// comes to rest at listPosition - velocity / frictionLog.
		/// </summary>
		public float velocity;

		/// <summary>
		/// Summed normalised pointer travel since this row's touch began; it decides when a tap
		/// becomes a drag.
		/// </summary>
		public float totalMouseMoveDistance;
		public int indexWhenStartedTouching;
		public float listPositionWhenTouchingStarted;
		public Vector3 previousMousePosition;
		public Vector3 startTouchPos;
		
		/// <summary>
		/// True for a frame in which the row is not being dragged; it marks the centred slot as
		/// allowed to zoom in.
		/// </summary>
		public bool canConfirmSelection;
		public int willLandAtSelectionOffset;
		/// <summary>
		/// Last in-range unlocked landing index; ScrollToLastUnlocked searches from the current
		/// landing toward it.
		/// </summary>
		public int lastUnlockedIndexWasGoingToLandAt;

		public CharacterTurntableSelectableSlot uiSelectable;

		/// <summary>
		/// inputDown means the current touch belongs to this row. inputTaken means that touch has
		/// moved far enough to drag it. Down but not taken is a tap.
		/// </summary>
		public bool inputTaken;
		public bool inputDown;
		public bool lastMoveWasFromDrag;

		/// <summary>
		/// Scroll bounds; UpdateTurntable resets them only at touch start or when every row has a
		/// zero predicted offset.
		/// </summary>
		public int maxScrollIndex;
		public int minScrollIndex;

		/// <summary>
		/// History of the last per-frame drag deltas; while dragging, velocity is their average,
		/// which smooths the release flick.
		/// </summary>
		public float[] velocities = new float[4];
		
		public ArrowState leftArrowState = new ArrowState();
		public ArrowState rightArrowState = new ArrowState();
		
		/// <summary>
		/// Row entries in characterOrder order; an entry's position equals its properties'
		/// unlockedIndex after SortCharacterOrder.
		/// </summary>
		public CharacterSliceProperties[] selectableSlices = new CharacterSliceProperties[0];
		
		public CharacterSliceProperties selectedSlice
		{
			get {
				return selectableSlices.GetElementOrDefault(selectedIndex);
			}
		}

		public CharacterSliceProperties willLandAtSlice
		{
			get {
				return selectableSlices.GetElementOrDefault(willLandAtIndex);
			}
		}

		/// <summary>
		/// Demo builds treat everything as unlocked; an out-of-range or missing entry counts as
		/// locked.
		/// </summary>
		public bool isSelectedUnlocked
		{
			get {
				if (Game.IsDemo)
				{
					return true;
				}
				var slice = selectedSlice;
				return slice != null && slice.isUnlocked;
			}
		}

		public bool willLandOnUnlocked
		{
			get {
				var slice = willLandAtSlice;
				return slice != null && slice.isUnlocked;
			}
		}

		public bool isValidTapPress
		{
			get {
				return inputDown && !inputTaken;
			}
		}

		/// <summary>
		/// A row is settled once it is released, predicted to stay put, and both speed and offset
		/// are under 0.01.
		/// </summary>
		public bool isSettled
		{
			get {
				return willLandAtSelectionOffset == 0 && !inputDown && Mathf.Abs(velocity) < 0.01f && Mathf.Abs(listPosition) < 0.01f;
			}
		}

		/// <summary>
		/// Signed distance in slots from another row's visible centre to this one's; positive means
		/// this row is further along.
		/// </summary>
		public float GetDifferenceToOtherState(SliceScrollState otherState)
		{
			return GetDifferenceToIndex(otherState.selectedIndex, otherState.listPosition);
		}

		/// <summary>
		/// Example: selected 4 at position 0.2 against index 3 with offset -0.1 gives 4 - 3 + (0.2
		/// + 0.1) = 1.3.
		/// </summary>
		public float GetDifferenceToIndex(int toIndex, float withOffset = 0f)
		{
			return selectedIndex - toIndex + (listPosition - withOffset);	
		}

		/// <summary>
		/// selectedIndex plus the predicted offset, clamped to the scroll bounds; the sentinel
		/// offset is ignored, leaving just the clamped selectedIndex.
		/// </summary>
		public int willLandAtIndex
		{
			get
			{
				int willLandAt = selectedIndex;
				if (willLandAtSelectionOffset != InvalidWillLandAtSelectionOffset)
				{
					willLandAt += willLandAtSelectionOffset;
				}
				return Mathf.Clamp(willLandAt, minScrollIndex, maxScrollIndex);
			}
		}

		/// <summary>
		/// Gives the row a velocity whose glide ends exactly at the target. The rest point is
		/// listPosition - velocity / frictionLog = newSelectedIndex - selectedIndex. Example:
		/// selected 3, target 5, listPosition 0 gives velocity -2 * ln 0.9 ≈ 0.21, which coasts 2
		/// slots. The input flags are cleared so drag handling does not override the glide.
		/// </summary>
		public void ScrollToSelectionIndex(int newSelectedIndex)
		{
			inputDown = false;
			inputTaken = false;
			velocity = (listPosition - (newSelectedIndex - selectedIndex)) * frictionLog;
			willLandAtSelectionOffset = newSelectedIndex - selectedIndex;
			lastMoveWasFromDrag = false;
			if (willLandOnUnlocked)
			{
				lastUnlockedIndexWasGoingToLandAt = willLandAtIndex;
			}
		}

		/// <summary>
		/// Walks from startPoint itself, one step at a time, toward the sign of direction, where
		/// zero counts as -1. It returns the first unlocked entry within [0, maxScrollIndex], or
		/// -1.
		/// </summary>
		public int GetUnlockedIndexInDirection(int startPoint, int direction)
		{
			direction = direction > 0 ? 1 : -1;
			for(int index = startPoint; index >= 0 && index <= maxScrollIndex; index += direction)
			{
				var props = selectableSlices.GetElementOrDefault(index);
				if (props.isUnlocked)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Steers back onto an unlocked piece. It searches from the current landing toward the last
		/// unlocked landing, then the other way. If both searches fail, -1 is passed on, and
		/// willLandAtIndex clamps that to minScrollIndex.
		/// </summary>
		public void ScrollToLastUnlocked()
		{
			int scrollDirection = lastUnlockedIndexWasGoingToLandAt - willLandAtIndex;
			int targetIndex = GetUnlockedIndexInDirection(willLandAtIndex, scrollDirection);
			if (targetIndex < 0)
			{
				targetIndex = GetUnlockedIndexInDirection(willLandAtIndex, scrollDirection > 0 ? -1 : 1);
			}
			if (targetIndex != willLandAtIndex)
			{
				ScrollToSelectionIndex(targetIndex);
			}
		}

	}

	public enum SelectionType
	{
		Slice = 0,
		Set = 1,
	}
	public SelectionType selectionType;

	/// <summary>
	/// The setter acts only on a real change; the whoosh plays only while the menu is more than
	/// half open, leftward when switching to sets.
	/// </summary>
	public bool IsSelectingSets
	{
		get
		{
			return selectionType == SelectionType.Set;
		}
		set
		{
			SelectionType newType = value ? SelectionType.Set : SelectionType.Slice;
			if (newType != selectionType)
			{
				if (Game.Instance.characterSelectMenuAmount > 0.5f)
				{
					Utils.PlayUI(value ? GlobalReferences.Instance.uiCameraWooshLeft : GlobalReferences.Instance.uiCameraWooshRight, 0.3f);
				}
				selectionType = newType;
			}
		}
	}
	public bool IsSelectingSlices
	{
		get
		{
			return selectionType == SelectionType.Slice;
		}
		set
		{
			IsSelectingSets = !value;
		}
	}

	/// <summary>
	/// Row whose band received the most recent touch in slice mode.
	/// </summary>
	[NonSerialized]
	public int lastMovedSliceType;
	
	/// <summary>
	/// Row whose character drives the info panel and suggestion logic. UpdateTurntable moves it to
	/// whichever row scrolls noticeably faster; AcceptCharacter points it at a row on the suggested
	/// purchase.
	/// </summary>
	public int lastSliceTypeWithAnyVelocity;

	/// <summary>
	/// Advances only while the buy button can flash and resets to 0 on any other frame; its
	/// fractional second drives isFlashingPurchase.
	/// </summary>
	private float purchasableFlashingTimer;

	/// <summary>
	/// Lazily allocated cache indexed [slice type, character index, 0 male / 1 female]. GetSlice,
	/// MakeCorpse, UncorpsifyActiveDeadInstance, the end-of-frame cleanup and Destroy each update
	/// it together with aliveSlices.
	/// </summary>
	private CharacterSlice[,,] slices;

	/// <summary>
	/// Eases from 0 (slices) to 1 (sets) at 2 per second in UpdateTurntable and snaps to 0 while
	/// the menu is closed.
	/// </summary>
	public float selectionTypeTransitionAmount
	{
		get;
		private set;
	}

	/// <summary>
	/// Eases toward the inventory gender flag at 2 per second: 0 male, 1 female. Values strictly
	/// between mean a turn is in progress.
	/// </summary>
	public float genderTransitionAmount
	{
		get;
		private set;
	}

	public bool isMostlyFemales
	{
		get
		{
			return genderTransitionAmount > 0.5f;
		}
	}

	public bool isMostlySlicesSelect
	{
		get
		{
			return selectionTypeTransitionAmount < 0.5f;
		}
	}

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
			return slicesCameraPosition + origin;
		}
	}

	public Vector3 desiredCameraLookat
	{
		get
		{
			return cameraLookat + origin;
		}
	}

	public static CharacterTurnTable Instance
	{
		get
		{
			return Game.Instance.characterTurnTable;
		}
	}

	/// <summary>
	/// ln 0.9 ≈ -0.105. Because it is negative, dividing velocity by it and subtracting the result
	/// from listPosition gives the resting point of the current glide.
	/// </summary>
	private static float frictionLog = Mathf.Log(0.9f);

	/// <summary>
	/// One entry per slice type, filled by Initialise; every loop indexes it by slice type.
	/// </summary>
	public SliceScrollState[] scrollStates = new SliceScrollState[NumSliceTypes];

	public float cameraHeight = 1f;
	public float cameraDistance = 4f;
	public float moveSelectedTowardsCameraDistance = 1.5f;

	/// <summary>
	/// Incremented once per UpdateTurntable; pieces whose expectedToBeAliveOnFrame does not match
	/// at the end of that update are destroyed.
	/// </summary>
	int frame = 1; //set to 1, so that initial created sets are given frame 0

	List<CharacterSlice> aliveSlices = new List<CharacterSlice>();

	public float tickSoundThrottle = 0.1f;
	public float clickToTickSoundThrottle = 0.15f;
	public AudioClip changeGenderSound;
	public AudioClip clickInSound;
	public AudioClip clickOutSound;
	public AudioClip tickSound;

	public float lockedButtonXPos = 0.5f;

	/// <summary>
	/// Start time of the red flash on locked selected pieces; -100 keeps the 0.5 s window long
	/// expired until a failed Play sets it.
	/// </summary>
	float flashLockedSelectedSlicesFromTime = -100f;

	private CharacterTurntableSelectableSets uiSetsSelectable;

	// returns a valid index into the selectable slices on success and -1 on failure
	public int suggestedPurchasableSelectionIndex
	{
		// Priority order. During the back-out exit it returns the saved piece's row position. On
		// TV it returns the info row's selection, locked or not. Otherwise it returns the info
		// row's selection if that is locked, else the first locked selection scanning from the top
		// row down. Example: rows 0 and 1 unlocked, row 2 locked at index 7, info row 0 gives 7.
		get
		{
			SliceScrollState sliceScrollState = scrollStates.GetElementOrDefault(sliceToShowInfoFor);
			if (scrollToPreviousSelectionAndExit)
			{
				var selectedProp = CharacterSliceProperties.GetPropertiesForCharacterAndType((int)sliceScrollState.savedIndex, sliceToShowInfoFor);
				if (selectedProp != null)
				{
					return selectedProp.unlockedIndex;
				}
			}
			if (Game.isTV)
			{
				// on tvos we dont have the lock letters
				return sliceScrollState.selectedIndex;
			}
			if (sliceScrollState != null && !sliceScrollState.isSelectedUnlocked)
			{
				return sliceScrollState.selectedIndex;
			}
			for (int sliceTypeIndex = NumSliceTypes - 1; sliceTypeIndex >= 0; sliceTypeIndex--)
			{
				if (!scrollStates[sliceTypeIndex].isSelectedUnlocked)
				{
					return scrollStates[sliceTypeIndex].selectedIndex;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// Locked-combination masks use one bit per type, so this count also fixes the mask table at 1
	/// &lt;&lt; 3 = 8 entries.
	/// </summary>
	public const int NumSliceTypes = 3;
	public const int extrasToSpawnOnEachSide = 1;
	// 0 : nothing locked
	// value & (1 << sliceTypeIndex) > 0: locked for that slice type
	public int lockedCombinationIndexOfSuggestedPurchase
	{
		get
		{
		    int suggestedIndex = suggestedPurchasableSelectionIndex;
		    int combinationIndex = 0;
			if (Game.isTV && !Utils.IsCurrentlySelected(uiSetsSelectable) && (!allAreAtSameSelection || !Utils.IsNotNullOrEmpty(scrollStates[0].selectedSlice.characterProperties.premiumProductName)))
			{
				// on tvos we dont have the lock letters
				int showInfoFor = sliceToShowInfoFor;
				if (!scrollStates[showInfoFor].isSelectedUnlocked)
				{
					combinationIndex = 1 << showInfoFor;
				}
			}
			else
			{
				for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
				{
					if (scrollStates[sliceTypeIndex].selectedIndex == suggestedIndex && !scrollStates[sliceTypeIndex].isSelectedUnlocked)
					{
						combinationIndex |= 1 << sliceTypeIndex;
					}
				}
			}
			return combinationIndex;
		}
	}

	/// <summary>
	/// Requires the menu to be exactly fully open and every row's selected piece to exist for the
	/// current gender, be fully zoomed in and be unlocked. A piece lifted off the row has its zoom
	/// capped at 0.99, so it cannot be confirmed.
	/// </summary>
	public bool canConfirmSelection
	{
		get
		{
			if (Game.Instance.characterSelectMenuAmount == 1f)
			{
				for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
				{
					CharacterSlice slice = GetSelectedSlice((CharacterSlice.Type)sliceTypeIndex);
					if (slice == null || slice.zoomedInAmount < 1 || !slice.properties.isUnlocked)
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}

	// returns true if we should go to the game (because the slot was already free)
	// returns false if we should stay in the slot selection (because as the transaction was async, we have to wait for it to be done)
	public bool PlayPressed()
	{
		// When the choice cannot be confirmed, the locked pieces flash red and the buy flash
		// restarts from its visible phase.
		if (canConfirmSelection)
		{
			AcceptCharacter();
			return true;
		}
		flashLockedSelectedSlicesFromTime = Game.unscaledTime;
		purchasableFlashingTimer = 0f;
		return false;
	}

	public bool isFlashingPurchase
	{
		get
		{
			return purchasableFlashingTimer % 1f <= 0.5f;
		}
	}

	/// <summary>
	/// Three outcomes while in character select. A locked suggestion starts a purchase, or realigns
	/// every row onto the suggested character when there is no product for that lock mask. A
	/// confirmable choice is saved and the menu moves to world select. Anything else triggers the
	/// red flash.
	/// </summary>
	public void AcceptCharacter()
	{
		if (scrollToPreviousSelectionAndExit)
		{
			return;
		}
		Game game = Game.Instance;
		if (game.IsInCharacterSelect)
		{
			int suggestedIndex = suggestedPurchasableSelectionIndex;
			if (suggestedIndex >= 0 && lockedCombinationIndexOfSuggestedPurchase > 0)
			{
				CharacterSliceProperties suggestedSlice = scrollStates[0].selectableSlices.GetElementOrDefault(suggestedIndex);
				if (suggestedSlice != null)
				{
					// Points the info row at the first row standing on the suggested character
					// before buying.
					for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
					{
						if (scrollStates[sliceTypeIndex].selectedIndex == suggestedIndex)
						{
							lastSliceTypeWithAnyVelocity = sliceTypeIndex;
							break;
						}
					}
					Product product = suggestedSlice.characterProperties.GetPurchaseProductForLockedCombination(lockedCombinationIndexOfSuggestedPurchase);
					if (product != null)
					{
						Inventory.Instance.PurchaseProduct(product, null);
					}
					else
					{
						for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
						{
							scrollStates[sliceTypeIndex].ScrollToSelectionIndex(suggestedIndex);
						}
					}
				}
			}
			else if (canConfirmSelection)
			{
				// Saved before leaving, so savedIndex matches what the world select and later
				// sessions read.
				SaveSelection();
				Game.Instance.menuState = MenuState.WorldSelect;
				game.IsInCharacterSelect = false;
				Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Costumes, new Dictionary<string, string>()
				{
					{ "Change", "1" }
				});
			}
			else
			{
				flashLockedSelectedSlicesFromTime = Game.unscaledTime;
				purchasableFlashingTimer = 0f;
			}
		}
	}

	/// <summary>
	/// Moves every live piece by the same delta, and the camera too while a character-related menu
	/// is visible, so the view does not jump. The transform is set last because the delta is
	/// measured from the old position. Example: z 10 to 12 moves each piece by (0,0,2).
	/// </summary>
	public void UpdatePosition(Vector3 newPosition)
	{
		Vector3 delta = newPosition - transform.position;
		for (int index = 0; index < aliveSlices.Count; index++)
		{
			aliveSlices[index].Move(delta);
		}
		if (Game.Instance.characterSelectMenuAmount > 0f || Game.Instance.worldSelectMenuAmount > 0f || Game.Instance.challengePrepareMenuAmount > 0f)
		{
			MainCamera.InstancePos += delta;
		}
		transform.position = newPosition;
	}

	/// <summary>
	/// Removes any dead biped first, snaps to the chunk spawn offset and runs one update to rebuild
	/// the pieces.
	/// </summary>
	public void Reload()
	{
		BiPed.DestroyActiveDeadInstance();
		Vector3 spawnPos = Vector3.forward * Game.Instance.characterSpawnOffsetInChunk;
		UpdatePosition(spawnPos);
		UpdateTurntable();
	}

	/// <summary>
	/// Relies on scrollStates order matching the slice type enum. A row whose selected piece is not
	/// currently instantiated keeps its old saved value; each changed row adds one to the costume
	/// mission count.
	/// </summary>
	public void SaveSelection()
	{
		int sliceTypeIndex = 0;
		foreach (SliceScrollState sliceScrollState in scrollStates)
		{
			var selectedSlice = GetSelectedSlice((CharacterSlice.Type)sliceTypeIndex);
			if (selectedSlice != null)
			{
				if (sliceScrollState.savedIndex.Value != selectedSlice.characterIndex)
				{
					Yodo1MissionManager.Instance.MissionCountAdd(Yodo1Missions.MissionCountType.costumes);
				}
				sliceScrollState.savedIndex.Value = selectedSlice.characterIndex;
			}
			sliceTypeIndex++;
		}
	}

	/// <summary>
	/// Only meaningful once the choice is confirmable; it compares each row's selected properties
	/// object with the saved one by reference.
	/// </summary>
	bool isSavedSelectionSelected
	{
		get
		{
			if (canConfirmSelection)
			{
				for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
				{
					SliceScrollState sliceScrollState = scrollStates[sliceTypeIndex];
					if (sliceScrollState.selectedSlice != CharacterSliceProperties.GetPropertiesForCharacterAndType((int)sliceScrollState.savedIndex, sliceTypeIndex))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
	
	public bool reloadOnBack = false;
	
	public bool enteredFromWorldSelect
	{
		get;
		set;
	}

	/// <summary>
	/// If the slow exit is needed, this method only sets the flag; UpdateTurntable keeps scrolling
	/// rows home and calls it again once the saved pieces are showing. On that second call
	/// isSavedSelectionSelected is true, so the quick exit runs.
	/// </summary>
	public void BackoutFromMenu()
	{
		// only do the scroll->exit thing if we actually went through the "shop" phase in game
		bool shouldDoScrollToPreviousSelectionExit = enteredFromWorldSelect || !Game.Instance.HasPlayerStartedStepping || reloadOnBack;
		if (shouldDoScrollToPreviousSelectionExit && !isSavedSelectionSelected)
		{
			scrollToPreviousSelectionAndExit = true;
		}
		else
		{
			scrollToPreviousSelectionAndExit = false;
			// quick exit
			Game.Instance.IsInCharacterSelect = false;
			if (reloadOnBack)
			{
				Game.Instance.ReloadScene();
				reloadOnBack = false;
			}
			Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Costumes, new Dictionary<string, string>()
			{
				{ "Back", "1" }
			});
		}
	}

	/// <summary>
	/// Checks only the predicted offsets, not speed; rows can still be gliding into their slots.
	/// </summary>
	public bool allSlicesAreAtFinalDestination
	{
		get
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				if (scrollStates[sliceTypeIndex].willLandAtSelectionOffset != 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Compares current selections only, ignoring where rows will land.
	/// </summary>
	bool allAreAtSameSelection
	{
		get
		{
			int index = scrollStates[0].selectedIndex;
			for (int sliceTypeIndex = 1; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				if (scrollStates[sliceTypeIndex].selectedIndex != index)
				{
					return false;
				}
			}
			return true;
		}
	}

	bool willAllLandAtSameSelection
	{
		get
		{
			int index = scrollStates[0].willLandAtIndex;
			for (int sliceTypeIndex = 1; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				if (scrollStates[sliceTypeIndex].willLandAtIndex != index)
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool charactersAreSettled
	{
		get
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				if (!scrollStates[sliceTypeIndex].isSettled)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// True when every row's predicted landing position matches row 0's, so a side tap can step the
	/// whole set by one.
	/// </summary>
	public bool willAllLandOnSlicesFromTheSameCharacter
	{
		get
		{
			for (int sliceTypeIndex = 1; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				if (scrollStates[sliceTypeIndex].willLandAtIndex != scrollStates[0].willLandAtIndex)
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool willAllBeUnlocked
	{
		get
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				if (!scrollStates[sliceTypeIndex].willLandOnUnlocked)
				{
					return false;
				}
			}
			return true;
		}
	}
	/// <summary>
	/// The info row is the last row that scrolled fastest.
	/// </summary>
	public int sliceToShowInfoFor => lastSliceTypeWithAnyVelocity;
	private static TranslationReference[] _sliceTypeComboStrings;
	/// <summary>
	/// Builds one translation reference per non-zero lock mask on first use. Each key is
	/// "SliceTypeCombo_" plus the enum names of the set bits, highest bit first. Example: mask 5
	/// appends the name of type 2, then type 0.
	/// </summary>
	public static TranslationReference[] sliceTypeComboStrings
	{
		get
		{
			if (_sliceTypeComboStrings == null)
			{
				const int numCombos = 1 << NumSliceTypes;
				var sliceTypes = Enum.GetNames(typeof(CharacterSlice.Type));
				_sliceTypeComboStrings = new TranslationReference[numCombos];
				// the 0th combination means nothing locked. there is no string for this one
				for (int combinationIndex = 1; combinationIndex < numCombos; combinationIndex++)
				{
					string stringKey = "SliceTypeCombo_";
					for (int sliceType = NumSliceTypes - 1; sliceType >= 0; sliceType--)
					{
						if ((combinationIndex & (1 << sliceType)) != 0)
						{
							stringKey += sliceTypes[sliceType];
						}
					}
					_sliceTypeComboStrings[combinationIndex] = new TranslationReference(stringKey, true);
				}
			}
			return _sliceTypeComboStrings;
		}
	}
	
	public TranslationReference cantBeUnlockedTranslation;

	public Color playButtonColor;
	public Color buyButtonColor;
	public Color premiumButtonColor;
	public Color goToSuggestedPurchaseButtonColor;
	
	public Color unlockedBackingColor = new Color(1f, 1f, 0f);
	public Color suggestedPurchaseBackingColor = new Color(0, 0, 1f);
	public Color suggestedPremiumPurchaseBackingColor = new Color(0, 0, 1f);
	public Color lockedBackingColor = new Color(0, 0, 1f);
	public Color lockedPremiumBackingColor = new Color(0, 0, 1f);
	public Color activityBackingColor = new Color(0, 0, 1f);
	public Color activityCharacterColor = new Color(0, 0, 1f);
	/// <summary>
	/// Per-row multipliers for the backing bar colour; the index is clamped, so a short array
	/// reuses its last tint.
	/// </summary>
	public Color[] backingColorTints;
	public MeshButton buyButton;
	public MeshButton genderChangeButton;
	public MeshButton createStickerButton;
	public MeshButton badgeSelectButton;
	public Color[] rarityFontColors;
	public Color[] backingBarColours = new Color[3];
	
	/// <summary>
	/// Arrow height per row, indexed directly by slice type, so it needs at least NumSliceTypes
	/// entries.
	/// </summary>
	public float[] arrowHeights;
	public Vector3 cameraLookat;

	/// <summary>
	/// Returns null for an out-of-range type or character. A missing piece is built and added to
	/// both the cache and aliveSlices only when createIfNull is set; otherwise null means not
	/// currently live.
	/// </summary>
	public CharacterSlice GetSlice(int sliceTypeIndex, int characterIndex, bool female, bool createIfNull)
	{
		if (sliceTypeIndex < 0 || sliceTypeIndex >= NumSliceTypes)
		{
			return null;
		}
		if (characterIndex < 0 || characterIndex >= CharacterProperties.NumCharacters)
		{
			return null;
		}
		if (slices == null)
		{
			slices = new CharacterSlice[NumSliceTypes, CharacterProperties.NumCharacters, 2];
		}
		CharacterSlice slice = slices[sliceTypeIndex, characterIndex, female ? 1 : 0];
		if (slice == null && createIfNull)
		{
			slice = CharacterSlice.CreateSlice((CharacterSlice.Type)sliceTypeIndex, characterIndex, female);
			slices[sliceTypeIndex, characterIndex, female ? 1 : 0] = slice;
			aliveSlices.Add(slice);
		}
		return slice;
	}

	/// <summary>
	/// Translates a row position into a character through selectableSlices; out-of-range positions
	/// give null.
	/// </summary>
	public CharacterSlice GetSliceBySelectedIndex(int sliceTypeIndex, int selectedIndex, bool female, bool createIfNull)
	{
		if (sliceTypeIndex >= 0 && sliceTypeIndex < NumSliceTypes)
		{
			SliceScrollState scrollState = scrollStates[sliceTypeIndex];
			if (scrollState != null)
			{
				CharacterSliceProperties props = scrollState.selectableSlices.GetElementOrDefault(selectedIndex);
				if (props != null)
				{
					return GetSlice(sliceTypeIndex, props.characterIndex, female, createIfNull);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the piece in another row at the same offset from that row's selection as forSlice has
	/// in its own row. It never creates one. Example: forSlice at position 5 with its row on 4,
	/// other row on 6, gives position 5 + (6 - 4) = 7.
	/// </summary>
	public CharacterSlice GetMatchingSlice(CharacterSlice forSlice, int matchingType)
	{
		if (forSlice != null)
		{
			SliceScrollState forState = scrollStates.GetElementOrDefault((int)forSlice.type);
			SliceScrollState matchingState = scrollStates.GetElementOrDefault(matchingType);
			if (forState != null && matchingState != null)
			{
				return GetSliceBySelectedIndex(matchingType, forSlice.properties.unlockedIndex + (matchingState.selectedIndex - forState.selectedIndex), forSlice.beFemale, false);
			}
		}
		return null;
	}

	/// <summary>
	/// Gender comes from isMostlyFemales, so mid-turn it returns whichever gender is past halfway;
	/// pieces are never created here.
	/// </summary>
	public CharacterSlice GetSelectedSlice(CharacterSlice.Type sliceType)
	{
		int sliceTypeIndex = (int)sliceType;
		if (scrollStates != null && sliceTypeIndex >= 0 && sliceTypeIndex < NumSliceTypes && scrollStates[sliceTypeIndex] != null)
		{
			return GetSliceBySelectedIndex(sliceTypeIndex, scrollStates[sliceTypeIndex].selectedIndex, isMostlyFemales, false);
		}
		return null;
	}
	
	/// <summary>
	/// Rebuilds the row order and each row's entries. The current selection is kept by identity
	/// when it is unlocked, otherwise reset. Then come the activity override, the counter text, and
	/// the one-shot start requests.
	/// </summary>
	public void SortCharacterOrder()
	{
		firstSelectionIndexNonSeperatableSlices = -1;
		int numUnlocks;
		int characterToShowCount = GetNumCharactersToShowInList(out numUnlocks);
		// GetNumCharactersToShowInList applies the same visibility and exclusion filters, so this
		// loop fills exactly characterToShowCount slots.
		characterOrder = Utils.Resize(characterOrder, characterToShowCount);
		int characterToShowIndex = 0;
		for (int characterIndex = 0; characterIndex < CharacterProperties.NumCharacters; characterIndex++)
		{
			CharacterProperties character = CharacterProperties.GetCharacterProperties(characterIndex);
			if (ShowCharacterInList(character))
			{
				if (!Game.Instance.yodo1Control.isActiveActivity && Game.Instance.yodo1Control.isExclusionCharacterName(character.name))
				{
					continue;
				}
				characterOrder[characterToShowIndex] = characterIndex;
				characterToShowIndex++;
			}
		}
		
		Array.Sort<int>(characterOrder, characterComparer);

		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			SliceScrollState sliceScrollState = scrollStates.GetElementOrDefault(sliceTypeIndex);
			// Captured before the arrays are rebuilt so the selection survives reordering; a
			// locked selection is dropped and its saved value reset to 0.
			CharacterSliceProperties selectedSlice = sliceScrollState.selectableSlices.GetClampedElementOrDefault(sliceScrollState.selectedIndex);
			if (selectedSlice != null && !selectedSlice.isUnlocked)
			{
				selectedSlice = null;
				sliceScrollState.savedIndex.Value = 0;
			}
			sliceScrollState.maxScrollIndex = characterOrder.Length - 1;
			sliceScrollState.selectableSlices = Utils.Resize(sliceScrollState.selectableSlices, characterOrder.Length);
			sliceScrollState.selectedIndex = 0;
			for (int index = 0; index < characterOrder.Length; index++)
			{
				CharacterSliceProperties selectableSlice = CharacterSliceProperties.GetPropertiesForCharacterAndType(characterOrder[index], sliceTypeIndex);
				if (selectableSlice != null)
				{
					if (selectedSlice != null && selectedSlice == selectableSlice)
					{
						sliceScrollState.selectedIndex = index;
					}
					if (selectableSlice != null)
					{
						// unlockedIndex records the sorted position; GetMatchingSlice and the
						// back-out scroll rely on it.
						selectableSlice.unlockedIndex = index;
					}
				}
				sliceScrollState.selectableSlices[index] = selectableSlice;
			}

			// While an activity is running and characters are not sorted, every row starts on
			// position 1.
			if (Game.Instance.yodo1Control.isActiveActivity && !Game.Instance.yodo1Control.isAfterActivity() && !Game.Instance.yodo1Control.isSortCharacter())
			{
				sliceScrollState.selectedIndex = 1;
			}
		}

		if (unlockCounterText != null)
		{
			// "{0}" is filled from numberToInsert with the unlocked piece count; the total is
			// visible characters times three. Example: 10 characters gives "{0}/30".
			unlockCounterText.SetActualText("{0}/"+(characterOrder.Length * NumSliceTypes));
			unlockCounterText.numberToInsert = numUnlocks;
		}


		// One-shot request: collect characters from the end of the list backward, keep only those
		// whose lock mask has a limited offer running, pick one at random and put every row on it.
		if (startOnFirstMostLockedCharacter)
		{
			List<int> candidates = new List<int>();
			bool hasUnlockedStart = false;
			for (int indexToCheck = characterOrder.Length - 1; indexToCheck >= 0; indexToCheck--)
			{
				CharacterProperties character = CharacterProperties.GetCharacterProperties(characterOrder[indexToCheck]);
				if (character != null)
				{
					bool isCandidate = false;
					if (character.numSlicesUnlocked == 0)
					{
						isCandidate = true;
					}
					// this is really ugly - we select the first character after one without any slices unlocked, no matter how many "possibly unlocked but not 3 stickers" there are 
					// i couldnt think of a good way to collect them all to select a random one if we couldnt find a fully locked one otherwise that also worked with the premium ordering stuff
					else if (candidates.Count == 0 || hasUnlockedStart)
					{
						hasUnlockedStart = true;
						isCandidate = true;
					}
					if (isCandidate && character.IsLimitedOfferRunningForLockedCombination(character.lockedCombinationIndex))
					{
						candidates.Add(indexToCheck);
					}
				}
			}
			if (candidates.Count > 0)
			{
				int chosenIndex = candidates.RandomElement();
				for (int sliceTypeIndex = 0; sliceTypeIndex < scrollStates.Length; sliceTypeIndex++)
				{
					scrollStates[sliceTypeIndex].selectedIndex = chosenIndex;
				}
			}
			startOnFirstMostLockedCharacter = false;
		}

		// One-shot request matched against premiumProductName; if several entries match, the later
		// one in the list wins.
		if (!string.IsNullOrEmpty(startOnCharacter))
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < scrollStates.Length; sliceTypeIndex++)
			{
				for(int characterIndex = 0; characterIndex < scrollStates[sliceTypeIndex].selectableSlices.Length; characterIndex++)
				{
					if (scrollStates[sliceTypeIndex].selectableSlices[characterIndex].characterProperties.premiumProductName.Equals(startOnCharacter))
					{
						scrollStates[sliceTypeIndex].selectedIndex = characterIndex;
					}
				}
			}
			startOnCharacter = string.Empty;
		}
	}

	/// <summary>
	/// True when this row is ahead of every other row. On an exact tie the lower slice type wins.
	/// Example: type 1 level with type 0 is not furthest.
	/// </summary>
	public bool IsSliceTypeFurthest(int type)
	{
		SliceScrollState scrollState = scrollStates[type];
		bool isFurthest = true;
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			if (sliceTypeIndex != type)
			{
				float difference = scrollState.GetDifferenceToOtherState(scrollStates[sliceTypeIndex]);
				if (difference < 0f || (difference == 0f && sliceTypeIndex < type))
				{
					isFurthest = false;
				}
			}
		}
		return isFurthest;
	}

	bool ShowCharacterInList(CharacterProperties character)
	{
		return character != null && (!character.dontShowIfFullyLocked || character.numSlicesUnlocked > 0);
	}

	/// <summary>
	/// Counts listed characters and sums their unlocked pieces. UpdateTurntable re-sorts when the
	/// count no longer matches characterOrder.Length.
	/// </summary>
	int GetNumCharactersToShowInList(out int numSlicesUnlocked)
	{
		numSlicesUnlocked = 0;
		int showCount = 0;
		for (int charactersIndex = 0; charactersIndex < CharacterProperties.NumCharacters; charactersIndex++)
		{
			CharacterProperties character = CharacterProperties.GetCharacterProperties(charactersIndex);
			if (ShowCharacterInList(character))
			{
				if (!Game.Instance.yodo1Control.isActiveActivity && Game.Instance.yodo1Control.isExclusionCharacterName(character.name))
				{
					continue;
				}
				numSlicesUnlocked += character.numSlicesUnlocked;
				showCount++;
			}
		}
		return showCount;
	}
	

	public bool startOnFirstMostLockedCharacter { get; set; }

	public int[] characterOrder = new int[0];

	CharacterIndexOrderComp characterComparer = new CharacterIndexOrderComp();
	
	/// <summary>
	/// Orders by unlockedCombinationIndex descending, then rarity ascending, then character index,
	/// so no two characters compare equal. Example: A with 7 and B with 3 gives 3 - 7 = -4, so A
	/// comes first.
	/// </summary>
	public class CharacterIndexOrderComp : IComparer<int>
	{

		public int Compare(int indexA, int indexB)
		{
			CharacterProperties propsA = CharacterProperties.GetCharacterProperties(indexA);
			CharacterProperties propsB = CharacterProperties.GetCharacterProperties(indexB);

			if (propsA != null && propsB != null)
			{
				int comparison = propsB.unlockedCombinationIndex - propsA.unlockedCombinationIndex;
				if (comparison != 0)
				{
					return comparison;
				}

				comparison = propsA.rarity - propsB.rarity;
				if (comparison != 0)
				{
					return comparison;
				}
			}
			return indexA - indexB;
		}
	}

	/// <summary>
	/// Extra gate on the bottom buttons, separate from the menu amount; it is driven toward shown
	/// or hidden in UpdateTurntable.
	/// </summary>
	private float bottomButtonsInAmountOverride = 1f;

	public bool ShouldShowLockedInfoForType(CharacterSlice.Type type)
	{
		return false;
	}

	string currentCharacterName = string.Empty;
	
	private int firstSelectionIndexNonSeperatableSlices = -1;

	private float killOffCorpsesFromTime = -1f;

	/// <summary>
	/// canvasZPos starts at -1, so the canvas depth is captured only once. Outside demo builds the
	/// sticker button's active state is set from the local flag, which is false here.
	/// </summary>
	public void Awake()
	{
		if (canvasZPos < 0f)
		{
			canvasZPos = buttonsCanvas.localPosition.z;
		}

		bool seperateFurScalesFeathers = false;
		if (!Game.IsDemo)
		{
			createStickerButton.gameObject.SetActive(seperateFurScalesFeathers);
		}
	}

	/// <summary>
	/// Opens the sticker editor only when no piece of the suggested purchase is locked.
	/// </summary>
	public void CreateSticker()
	{
		if (!forceHideButtons && lockedCombinationIndexOfSuggestedPurchase == 0)
		{
			Game.Instance.IsInStickerEditor = true;
		}
	}

	/// <summary>
	/// Flips only the inventory flag; genderTransitionAmount follows it over the next updates,
	/// turning both gender sets.
	/// </summary>
	public void ChangeGender()
	{
		if (!forceHideButtons)
		{
			Inventory.Instance.BeFemale.Bool = !Inventory.Instance.BeFemale.Bool;
			MainCamera.PlaySound(changeGenderSound, AudioMixerType.UI);
			Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Costumes, new Dictionary<string, string>()
			{
				{ "Sex", Inventory.Instance.BeFemale.Bool ? "Female" : "Male" }
			});
		}
	}
	

	public float distanceBewteenBackLayers = 0f;
	
	/// <summary>
	/// Scroll states must exist before SortCharacterOrder reads them. Both transitions are snapped
	/// so the first frame shows no animation, then one update builds the pieces.
	/// </summary>
	public void Initialise()
	{
		Navigation noAutoNavigation;
		noAutoNavigation = new Navigation();
		noAutoNavigation.mode = Navigation.Mode.Vertical;
		
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			InventoryItem selectionValue = Inventory.GetSelectionValueForSliceType(sliceTypeIndex);
			scrollStates[sliceTypeIndex] = new SliceScrollState { savedIndex = selectionValue, selectedIndex = selectionValue.Value };
		}

		selectionTypeTransitionAmount = IsSelectingSets ? 1f : 0f;

		genderTransitionAmount = Inventory.Instance.BeFemale.Bool ? 1f : 0f;

		SortCharacterOrder();

		UpdateTurntable();
	}

	/// <summary>
	/// Hands the selected set to a dead biped. Each piece is switched to the corpse layer and
	/// dropped from the cache and aliveSlices, so the turntable builds fresh pieces while the
	/// corpse stays. GetMatchingSlice with the biped's own type returns the biped.
	/// </summary>
	public void MakeCorpse(BiPed biPed)
	{
		BiPed.ActiveDeadInstance = biPed;
		biPed.forcedBiPedConnection = biPed;
		Layers.PlayerCorpse.ApplyToObject(biPed.gameObject, applyToChildren: true);
		if (biPed.desiredBodySlice != null)
		{
			Layers.PlayerCorpse.ApplyToObject(biPed.desiredBodySlice.gameObject, applyToChildren: true);
			biPed.desiredBodySlice.forcedBiPedConnection = biPed;
			biPed.forcedBodySlice = biPed.desiredBodySlice;
		}
		if (biPed.desiredHeadSlice != null)
		{
			Layers.PlayerCorpse.ApplyToObject(biPed.desiredHeadSlice.gameObject, applyToChildren: true);
			biPed.desiredHeadSlice.forcedBiPedConnection = biPed;
			biPed.forcedHeadSlice = biPed.desiredHeadSlice;
		}
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			CharacterSlice slice = GetMatchingSlice(biPed, sliceTypeIndex);
			slices[sliceTypeIndex, slice.characterIndex, biPed.beFemale ? 1 : 0] = null;
			aliveSlices.Remove(slice);
		}
	}

	/// <summary>
	/// Reverses MakeCorpse for the active dead biped: pieces return to the player layer and are put
	/// back into the cache and aliveSlices under their own type, character and gender.
	/// </summary>
	public void UncorpsifyActiveDeadInstance(BiPed biPed)
	{
		if (BiPed.ActiveDeadInstance == biPed)
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				CharacterSlice slice = biPed.GetMatchingSlice(sliceTypeIndex);
				if (slice != null)
				{
					Layers.Player.ApplyToObject(slice.gameObject, applyToChildren: true);
					slices[sliceTypeIndex, slice.characterIndex, slice.beFemale ? 1 : 0] = slice;
					aliveSlices.Add(slice);
				}
			}
			BiPed.ActiveDeadInstance = null;
		}
	}

	/// <summary>
	/// Example: across (1,0,0) gives (1,0,0) × (0,1,0) = (0,0,1).
	/// </summary>
	static Vector3 GetOutwardAxis(Vector3 acrossAxis)
	{
		return Vector3.Cross(acrossAxis.normalized, Vector3.up);
	}

	/// <summary>
	/// Converts a per-1/60 s factor to this frame. Example: 0.9 at 30 fps gives 0.9^2 = 0.81.
	/// </summary>
	static float GetFrictionForDt(float friction)
	{
		return Mathf.Pow(friction, Time.deltaTime * 60f);
	}

	/// <summary>
	/// Draws a flat cube between two x edges and two heights. Sizes use absolute differences, so
	/// edge order does not matter. The centre is rotated about rotateAroundPoint by baseRot and the
	/// box turned by rot * baseRot; it is 0.1 thick and pulled 0.05 along -z.
	/// </summary>
	public void DrawBox(Color numberColor, int type, float minX, float maxX, float yMin, float yMax, float zPos, Quaternion baseRot, Quaternion rot, MaterialPropertyBlock block, Vector3 rotateAroundPoint)
	{
		// bounds we actually draw at
		float yPos = Mathf.Lerp(yMin, yMax, 0.5f);
		float height = Utils.Abs(yMin - yMax);
		Vector3 pos = new Vector3((minX + maxX) * 0.5f, yPos, zPos - 0.05f);
		pos = rotateAroundPoint + baseRot * (pos - rotateAroundPoint);
		Matrix4x4 matrix = Matrix4x4.TRS(pos, rot * baseRot, Vector3.one);
		Vector3 size = new Vector3(Utils.Abs(minX - maxX), height, 0.1f);
		SceneRender.DrawMesh(cubeMesh, matrix * Matrix4x4.Scale(size), GlobalReferences.Instance.defaultMaterial, (int)Layers.Default, null, 0, block, true, true);
	}
	
	/// <summary>
	/// One turntable frame. Its phases run in order: menu transitions, pointer picking in world
	/// units, scroll bounds and exit modes, per-row scroll physics, phase syncing of held rows,
	/// piece creation, placement and drawing, arrows, the info panel, cleanup and piece updates,
	/// buy button state, then joint click sounds.
	/// </summary>
	public void UpdateTurntable()
	{
		if (!Application.isPlaying) return;

		bool shouldShowButtons = Game.Instance.IsInCharacterSelect;
		
		// Keyboard Return or joystick button 15 acts as Play, but only while the menu is fully
		// open.
		if (!Game.BlockInput && shouldShowButtons && Game.Instance.characterSelectMenuAmount == 1f)
		{
			if (Input.GetKeyDown(KeyCode.Joystick1Button15) || Input.GetKeyDown(KeyCode.Return))
			{
				PlayPressed();
			}
		}

		// Incremented before pieces are marked, so only pieces touched below survive the cleanup.
		frame++;

		selectionTypeTransitionAmount = Mathf.MoveTowards(selectionTypeTransitionAmount, IsSelectingSets ? 1f : 0f, Time.deltaTime * 2f);
		genderTransitionAmount = Mathf.MoveTowards(genderTransitionAmount, Inventory.Instance.BeFemale.Bool ? 1f : 0f, Time.deltaTime * 2f);
		
		// Heads toward shown while buttons are not forced hidden and either the gate is already at
		// least half open or buttons should show; otherwise it heads toward hidden.
		bottomButtonsInAmountOverride = Utils.MoveUnilateralTowards(bottomButtonsInAmountOverride, !forceHideButtons && (bottomButtonsInAmountOverride >= 0.5f || shouldShowButtons), Game.unscaledDeltaTime * 2f);

		// Menu amounts under 0.25 map to 0. Example: 0.625 gives 0.5.
		float characterSelectInFrac = Mathf.InverseLerp(0.25f, 1f, Game.Instance.characterSelectMenuAmount);
		float bottomButtonsInAmount = Utils.Min(characterSelectInFrac, Mathf.InverseLerp(0.25f, 1f, bottomButtonsInAmountOverride));
		float charactersInFrac = Mathf.InverseLerp(0.25f, 1f, Game.Instance.anySelectionMenuWithCharacterInAmount);

		// A closed menu snaps back to slice mode without a transition.
		if (characterSelectInFrac == 0)
		{
			IsSelectingSlices = true;
			selectionTypeTransitionAmount = 0f;
		}

		bool isOnResults = Game.Instance.HasPlayerDied;
		
		Vector3 spawnPos = Vector3.forward * Game.Instance.characterSpawnOffsetInChunk;
		
		// After a game ends the turntable is parked 2 units past the main menu look-at depth.
		if (Game.Instance.HasEndedGame)
		{
			spawnPos = Vector3.forward * (Game.Instance.mainMenuCameraLookat.z + 2f);
		}

		UpdatePosition(spawnPos);

		// The canvas stays hidden outside character select unless a character menu is at least 75%
		// in.
		bool shouldShowCanvas = characterSelectInFrac > 0;
		if (!shouldShowButtons && Game.Instance.anySelectionMenuWithCharacterInAmount < 0.75f)
		{
			shouldShowCanvas = false;
		}
		buttonsCanvas.gameObject.SetActive(shouldShowCanvas);

		buttonsCanvasOffset.gameObject.SetActive(bottomButtonsInAmount > 0f);
		// The anchor span stays exactly one unit tall, so the button layer slides without
		// resizing.
		buttonsCanvasOffset.anchorMin = new Vector2(0f, Game.GetDistanceForTimeHalfInverted(bottomButtonsInAmount) - 1f);
		buttonsCanvasOffset.anchorMax = new Vector2(1f, Game.GetDistanceForTimeHalfInverted(bottomButtonsInAmount));

		float desiredBackingBarPosition = 0f;

		Vector3 slicesAxisNormalized = slicesAxis.normalized;
		Vector3 outwardAxis = GetOutwardAxis(slicesAxisNormalized);

		// Touch, scrolling physics and tick sounds run only when the menu is fully open.
		bool doTouchControl = characterSelectInFrac == 1;
		
		Vector3 mousePositionClampedNormalized = Input.mousePosition;
		// Clamped and divided so the pointer lies in [0, 1) on both axes even off screen.
		mousePositionClampedNormalized.x = Mathf.Clamp(mousePositionClampedNormalized.x, 0, Screen.width - 1) / (float)Screen.width;
		mousePositionClampedNormalized.y = Mathf.Clamp(mousePositionClampedNormalized.y, 0, Screen.height - 1) / (float)Screen.height;

		Vector3 fromOffset = Game.startCharacterOffset;
		// Depth of the backing-box plane, used both for picking the pointer and for drawing boxes
		// and arrows.
		float turnTableZOffset = backingLayerBoxesZPos + fromOffset.z + transform.position.z;
		Vector3 mousePosition = Vector3.zero;
		bool isHoldingInput = Game.Instance.IsInputHeld && shouldShowButtons && doTouchControl && !forceHideButtons;
		if (isHoldingInput)
		{
			Camera mainCamera = MainCamera.Instance;
			Ray mousePositionCharacterAreaTop = mainCamera.ViewportPointToRay(new Vector3(mousePositionClampedNormalized.x, 0f, 0f));
			Ray mousePositionCharacterAreaMid = mainCamera.ViewportPointToRay(new Vector3(mousePositionClampedNormalized.x, 0.5f, 0f));
			Ray mousePositionCharacterAreaBottom = mainCamera.ViewportPointToRay(new Vector3(mousePositionClampedNormalized.x, 1f, 0f));
			// Horizontal picking. A plane is built from the camera rays through the pointer's
			// screen column. A ray along the row axis at height 1 on the backing plane is
			// intersected with it. Projecting the hit onto the axis and dividing by the spacing
			// gives the pointer x in slots from the centre. Example: 1.5 slots out gives x = 1.5,
			// a side tap.
			Vector3 normalToDragAlongSortaCross = Vector3.Cross((mousePositionCharacterAreaTop.GetPoint(1f) - mousePositionCharacterAreaBottom.GetPoint(1f)).normalized, mousePositionCharacterAreaMid.direction);
			Plane charactersPlane = new Plane();
			charactersPlane.SetNormalAndPosition(normalToDragAlongSortaCross.normalized, mousePositionCharacterAreaMid.origin);
			Ray mousePositionInCharacterAreaHorizontal = new Ray(slicesAxisNormalized * -20f + Vector3.up + outwardAxis * turnTableZOffset, slicesAxisNormalized);
			float castDistance = 0f;
			if (charactersPlane.Raycast(mousePositionInCharacterAreaHorizontal, out castDistance))
			{
				Vector3 fromOriginPoint = mousePositionInCharacterAreaHorizontal.GetPoint(castDistance);
				fromOriginPoint.y = 0f;
				mousePosition.x = Vector3.Dot(fromOriginPoint, slicesAxisNormalized) / distanceBetweenCharacters;
			}
			// MOUSE Y RAYCAST
			Plane mousePositionInCharacterPlane = new Plane(outwardAxis, -turnTableZOffset);
			Ray mousePositionInCharacterRay = mainCamera.ViewportPointToRay(new Vector3(mousePositionClampedNormalized.x, mousePositionClampedNormalized.y, 0f));
			float rayCastDistance = 0f;
			if (mousePositionInCharacterPlane.Raycast(mousePositionInCharacterRay, out rayCastDistance))
			{
				mousePosition.y = mousePositionInCharacterRay.GetPoint(rayCastDistance).y;
			}

			currentCharacterName = string.Empty;
		}

		// DISABLE PLAYER MOUSE INPUT IF USING CONTROLLER ON TVOS
		if (TVOSInputModule.current != null)
		{
			// On TV the controller drives selection, so pointer holding is ignored.
			isHoldingInput = false;
		}

		// Rising edge of the hold; inputWasOn is stored at the end of this update.
		bool justStartedInput = isHoldingInput && !inputWasOn;

		// Vertical slide offset grown from how far the menu is from fully in, scaled by 12.5. It
		// is added to rows, arrows and the top canvas so they leave together.
		float yShow = Game.GetDistanceForTimeHalf(1f - characterSelectInFrac) * 12.5f;
		float yShowExtra = Game.GetDistanceForTimeHalf(1f - charactersInFrac) * 12.5f;
		// Touch band limits for the whole stack. Example: base 0.75, box spacing 1 gives 0.25 to
		// 3.25. Near the centre or on narrow screens each end widens by half a box, giving -0.25
		// to 3.75.
		float backingBarHeightBottom = bottomBackingLayerBoxHeight - distanceBetweenBackingLayerBoxes * 0.5f;
		float backingBarHeightTop = bottomBackingLayerBoxHeight + distanceBetweenBackingLayerBoxes * 2.5f;
		if (Utils.Abs(mousePosition.x) < 0.5f || Game.aspectRatio < 0.9f)
		{
			backingBarHeightBottom -= distanceBetweenBackingLayerBoxes * 0.5f;
			backingBarHeightTop += distanceBetweenBackingLayerBoxes * 0.5f;
		}

		if (topCanvasOffset != null)
		{
			topCanvasOffset.localPosition = Vector3.zero;
			topCanvasOffset.position += Vector3.up * yShow;
		}

		bool shouldDrawPlatform = false;
		if (!shouldShowButtons && !isOnResults)
		{
			shouldDrawPlatform = true;
		}

		if (characterSelectInFrac < 1f)
		{
			// Re-armed whenever the menu is not fully open, so the first joint connection after
			// opening plays no click.
			hasDoneInitialClickIn = false;
		}

		// False only when a dead biped exists and both menus are fully out; then no slot is marked
		// alive, and the cleanup destroys every live piece.
		bool shouldUpdateSets = BiPed.ActiveDeadInstance == null || characterSelectInFrac > 0f || charactersInFrac > 0f;

		Quaternion currentRotation = Quaternion.identity;
		
		// Snapshot taken before the pieces update; the matching check near the end plays click
		// sounds when it changes. Only rows above 0 are checked, since they connect from a body.
		bool allJointsWereConnected = true;
		for (int sliceTypeIndex = 1; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			CharacterSlice slice = GetSelectedSlice((CharacterSlice.Type)sliceTypeIndex);
			if (slice == null || slice.connectFromBody == null || !slice.connectFromBody.jointIsConnected)
			{
				allJointsWereConnected = false;
				break;
			}
		}
		
		int numSlicesUnlocked = 0;
		int numCharactersToShow = GetNumCharactersToShowInList(out numSlicesUnlocked);
		
		// Re-sorts when the number of visible characters changes, for example after an unlock
		// reveals a hidden character.
		if (characterOrder.Length != numCharactersToShow)
		{
			SortCharacterOrder();
		}
		
		if (unlockCounterText != null)
		{
			unlockCounterText.numberToInsert = numSlicesUnlocked;
		}

		bool isPartiallyLockedCombination = false;
		if (firstSelectionIndexNonSeperatableSlices >= 0)
		{
			// A non-separable range exists only when the index is non-negative. Rows count as
			// partially locked once they all land together at or just before its start.
			if (willAllLandAtSameSelection && scrollStates[0].selectedIndex >= firstSelectionIndexNonSeperatableSlices-1)
			{
				isPartiallyLockedCombination = true;
			}
		}

		// Bounds are recomputed only at touch start or when every row has a zero predicted offset,
		// so limits never change mid-glide.
		if (justStartedInput || allSlicesAreAtFinalDestination)
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				var scrollState = scrollStates[sliceTypeIndex];
				scrollState.minScrollIndex = 0;
				if (isPartiallyLockedCombination || firstSelectionIndexNonSeperatableSlices < 0)
				{
					scrollState.maxScrollIndex = characterOrder.Length - 1;
				}
				else
				{
					scrollState.maxScrollIndex = firstSelectionIndexNonSeperatableSlices - 1;
				}
			}
		}

		if (waitForWorldToLoadAndEnterGameplay && Game.Instance.levelChunks.allChunksAreLoaded)
		{
			waitForWorldToLoadAndEnterGameplay = false;
			Game.Instance.IsInCharacterSelect = false;
		}

		// Re-aims every row at its saved piece each frame. Once confirmable with the saved pieces
		// showing, BackoutFromMenu takes the quick exit.
		if (scrollToPreviousSelectionAndExit)
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				SliceScrollState scrollState = scrollStates[sliceTypeIndex];
				CharacterSliceProperties selectedProp = CharacterSliceProperties.GetPropertiesForCharacterAndType((int)scrollState.savedIndex, sliceTypeIndex);
				if (selectedProp != null)
				{
					scrollState.ScrollToSelectionIndex(selectedProp.unlockedIndex);
				}
			}
			if (canConfirmSelection)
			{
				if (isSavedSelectionSelected)
				{
					BackoutFromMenu();
				}
			}
		}
		
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			SliceScrollState scrollState = scrollStates[sliceTypeIndex];
			int selectedIndex = scrollState.selectedIndex;
			// Kept so the real per-frame movement can be measured after the index is re-based.
			float listPositionBeforeUpdate = scrollState.listPosition;
			// Stays the sentinel while the row is dragged, because the prediction is made only in
			// the not-dragged branch; it becomes 0 below.
			int offsetSelectionIndex = InvalidWillLandAtSelectionOffset;
			scrollState.canConfirmSelection = false;
			
			// Natural touch band of this row. Example: row 1 with base 0.75 and spacing 1 spans
			// 1.25 to 2.25; the outer rows use the stack limits instead.
			float backingBarBoxNaturalYMin = bottomBackingLayerBoxHeight + distanceBetweenBackingLayerBoxes * (sliceTypeIndex - 0.5f);
			float backingBarBoxNaturalYMax = bottomBackingLayerBoxHeight + distanceBetweenBackingLayerBoxes * (sliceTypeIndex + 0.5f);
			if (sliceTypeIndex == 0)
			{
				backingBarBoxNaturalYMin = backingBarHeightBottom;
			}
			if (sliceTypeIndex == 2)
			{
				backingBarBoxNaturalYMax = backingBarHeightTop;
			}


			// With the menu closed, the saved piece is made the visible centre by shifting
			// listPosition. The re-basing below then moves selectedIndex there. Example: selected
			// 2, saved at 5 gives listPosition 3, then selected 5 and listPosition 0. A locked
			// saved piece falls back to 0.
			if (characterSelectInFrac == 0f && !Game.Instance.IsInCharacterSelect && !Game.Instance.IsInStickerEditor && !Game.Instance.IsInBadgeSelect)
			{
				CharacterSliceProperties savedSlice = CharacterSliceProperties.GetPropertiesForCharacterAndType((int)scrollState.savedIndex, sliceTypeIndex);
				if (savedSlice != null)
				{
					var savedSliceUnlockedIndex = savedSlice.unlockedIndex;
					if (!savedSlice.isUnlocked)
					{
						scrollState.savedIndex.Value = 0;
						savedSliceUnlockedIndex = 0;
					}
					scrollState.listPosition += (savedSliceUnlockedIndex - (selectedIndex + scrollState.listPosition));
				}
			}
			else if (IsSelectingSets)
			{
				backingBarBoxNaturalYMin = float.MaxValue;
			}

			// In the sticker editor a locked selection is pulled back onto the saved piece the
			// same way.
			if (Game.Instance.IsInStickerEditor)
			{
				CharacterSliceProperties selectedSlice = scrollState.selectedSlice;
				if (selectedSlice == null || !selectedSlice.isUnlocked)
				{
					CharacterSliceProperties savedSlice = CharacterSliceProperties.GetPropertiesForCharacterAndType((int)scrollState.savedIndex, sliceTypeIndex);
					if (savedSlice != null)
					{
						scrollState.listPosition += (savedSlice.unlockedIndex - (selectedIndex + scrollState.listPosition));
					}
				}
			}

			// Assigns a new touch to rows. In sets mode every row takes it. In slice mode the row
			// whose band holds the pointer takes it, and a touch above or below the stack, or on a
			// partially locked combination, takes every row.
			if (!scrollState.inputDown && justStartedInput)
			{
				if (IsSelectingSets)
				{
					scrollState.inputDown = true;
				}
				else
				{
					if (mousePosition.y >= backingBarBoxNaturalYMin && mousePosition.y < backingBarBoxNaturalYMax)
					{
						lastMovedSliceType = sliceTypeIndex;
						scrollState.inputDown = true;
					}
					if (mousePosition.y < backingBarHeightBottom || mousePosition.y >= backingBarHeightTop || isPartiallyLockedCombination)
					{
						scrollState.inputDown = true;
					}
				}
				if (scrollState.inputDown)
				{
					// Touch-start snapshot; the drag offset and later tap side are measured from
					// it.
					scrollState.startTouchPos = mousePosition;
					scrollState.totalMouseMoveDistance = 0f;
					scrollState.previousMousePosition = mousePositionClampedNormalized;
					scrollState.listPositionWhenTouchingStarted = scrollState.listPosition;
					scrollState.inputTaken = false;
				}
			}
			// With the menu not fully open, all input is dropped and the row stops, leaving only
			// the pull toward its slot.
			if (!doTouchControl)
			{
				scrollState.inputTaken = false;
				scrollState.inputDown = false;
				scrollState.velocity = 0f;
				scrollState.lastMoveWasFromDrag = false;
			}
			
			// Friction is defined per 1/120 s, so 60 fps advances two friction steps per frame.
			float timeScale = Time.deltaTime * 120f;
			if (scrollState.inputDown)
			{
				scrollState.totalMouseMoveDistance += (mousePositionClampedNormalized - scrollState.previousMousePosition).magnitude;
				scrollState.previousMousePosition = mousePositionClampedNormalized;
				// A drag is captured once summed pointer travel exceeds 1/32 of the screen, or at
				// once when re-touching a row still coasting from a drag with over 0.25 slots
				// left. Zeroing velocity, history and the drag origin stops the row from jumping.
				if (!scrollState.inputTaken && (scrollState.totalMouseMoveDistance > 0.125f*0.25f || (justStartedInput && scrollState.lastMoveWasFromDrag && Utils.Abs(scrollState.velocity*(1f/frictionLog)) > 0.25f)))
				{
					scrollState.velocity = 0f;
					for (int velocitiesIndex = 0; velocitiesIndex < scrollState.velocities.Length; velocitiesIndex++)
					{
						scrollState.velocities[velocitiesIndex] = 0f;
					}
					scrollState.listPositionWhenTouchingStarted = scrollState.listPosition;
					scrollState.inputTaken = true;
				}
			}
			if (isHoldingInput && scrollState.inputTaken)
			{
				// Target is the start position plus the pointer's travel in slots; the row moves
				// 30% of the way each frame.
				scrollState.listPosition = Mathf.Lerp(scrollState.listPosition, (scrollState.listPositionWhenTouchingStarted + (scrollState.startTouchPos.x - mousePosition.x)), 0.3f);
			}
			else
			{
				bool allAreInputDown = true;
				for (int typeIndex = 0; typeIndex < NumSliceTypes; typeIndex++)
				{
					if (!scrollStates[typeIndex].inputDown)
					{
						allAreInputDown = false;
					}
				}
				// Group release when every row held the touch. A side tap steps one character if
				// all rows land together; a drag rounds this row's landing using the fastest
				// velocity. The base is the minimum landing going back, the maximum going forward,
				// else the info row's selection. Example: side tap right with landings 3, 3, 4
				// gives 4.
				if (!isHoldingInput && scrollState.inputDown && allAreInputDown)
				{
					int multiCharacterChange = 0;
					int trueSign = 0;
					bool wasTouched = scrollState.inputTaken;
					if (!scrollState.inputTaken)
					{
						if (Utils.Abs(scrollState.startTouchPos.x) > 0.5f)
						{
							trueSign = (int)Mathf.Sign(scrollState.startTouchPos.x);
							if (willAllLandOnSlicesFromTheSameCharacter)
							{
								multiCharacterChange = trueSign;
							}
						}
					}
					else
					{
						float longestVelocity = 0f;
						for (int typeIndex = 0; typeIndex < NumSliceTypes; typeIndex++)
						{
							if (Utils.Abs(scrollStates[typeIndex].velocity) > Utils.Abs(longestVelocity))
							{
								longestVelocity = scrollStates[typeIndex].velocity;
							}
						}
						multiCharacterChange = Mathf.RoundToInt(scrollState.listPosition - longestVelocity * (1f/frictionLog));
						if (Utils.Abs(longestVelocity) > 0.1f)
						{
							trueSign = (int)Mathf.Sign(longestVelocity);
						}
					}
					
					int scrollIndexAtPreferedType = scrollStates.GetClampedElementOrDefault(sliceToShowInfoFor).selectedIndex;
					
					if (multiCharacterChange < 0 || trueSign < 0)
					{
						scrollIndexAtPreferedType = int.MaxValue;
						for (int typeIndex = 0; typeIndex < NumSliceTypes; typeIndex++)
						{
							scrollIndexAtPreferedType = Mathf.Min(scrollIndexAtPreferedType, scrollStates[typeIndex].willLandAtIndex);
						}
					}
					else if (multiCharacterChange > 0 || trueSign > 0)
					{
						scrollIndexAtPreferedType = int.MinValue;
						for (int typeIndex = 0; typeIndex < NumSliceTypes; typeIndex++)
						{
							scrollIndexAtPreferedType = Mathf.Max(scrollIndexAtPreferedType, scrollStates[typeIndex].willLandAtIndex);
						}
					}
					scrollIndexAtPreferedType += multiCharacterChange;
					for (int typeIndex = 0; typeIndex < NumSliceTypes; typeIndex++)
					{
						// ScrollToSelectionIndex clears inputDown on every row, so the group
						// release runs once, for the first row processed, and the single-row
						// release below is skipped for all rows.
						scrollStates[typeIndex].ScrollToSelectionIndex(scrollIndexAtPreferedType);
						scrollStates[typeIndex].lastMoveWasFromDrag = wasTouched;
					}
				}
				// Single-row release. The glide's rest point is rounded to a slot. A side tap adds
				// one step that way. A settled centre tap, when not every row is held, aligns the
				// other rows to this row.
				if (!isHoldingInput && scrollState.inputDown)
				{
					float scrollToFloat = scrollState.listPosition - scrollState.velocity * (1f/frictionLog);
					int scroolToInt = Mathf.RoundToInt(scrollToFloat);
					scrollState.lastMoveWasFromDrag = scrollState.inputTaken;
					if (!scrollState.inputTaken)
					{
						scrollState.inputTaken = false;
						scrollState.velocity = 0f;
						if (Utils.Abs(scrollState.startTouchPos.x) > 0.5f)
						{
							scroolToInt += (int)Mathf.Sign(scrollState.startTouchPos.x);
						}
						else if (Utils.Abs(scrollState.listPosition) < 0.01f && !allAreInputDown)
						{
							int pressIndexInt = scroolToInt + scrollState.selectedIndex;
							for (int otherTypeIndex = 0; otherTypeIndex < NumSliceTypes; otherTypeIndex++)
							{
								if (otherTypeIndex != sliceTypeIndex)
								{
									SliceScrollState otherState = scrollStates[otherTypeIndex];
									otherState.ScrollToSelectionIndex(pressIndexInt);
								}
							}
						}
					}
					// The velocity is set or rescaled so the glide stops exactly on the rounded
					// slot. Example: listPosition 0.2, velocity -0.21 rests near -1.8, rounded to
					// -2; the ratio -2.2 / -2.0 = 1.1 gives -0.231, which lands on -2.
					if (scrollState.velocity == 0f)
					{
						scrollState.velocity = (scrollState.listPosition - scroolToInt) * frictionLog;
					}
					else
					{
						scrollState.velocity *= Utils.SafeRatio1(scroolToInt - scrollState.listPosition, scrollToFloat - scrollState.listPosition);
					}
					scrollState.inputTaken = false;
					scrollState.inputDown = false;
				}
				scrollState.canConfirmSelection = true;
				// Predicted whole-slot offset where the glide will stop.
				offsetSelectionIndex = Mathf.RoundToInt(scrollState.listPosition - scrollState.velocity * 1f * (1f/frictionLog));
				// Exact step of exponential decay over timeScale: listPosition += v(r - 1) / k and
				// v *= r, with r = e^(k t). Example at 60 fps: r = 0.81, so velocity 0.21 moves
				// 0.379 and drops to 0.170.
				scrollState.listPosition += scrollState.velocity * (Mathf.Pow(e, frictionLog * timeScale) / frictionLog - 1f / frictionLog);
				scrollState.velocity *= Mathf.Pow(e, frictionLog * timeScale);
				if (scrollState.velocity == 0f)
				{
					// Once the row has fully stopped, any leftover offset eases toward the slot.
					scrollState.listPosition *= GetFrictionForDt(0.9f);
				}
			}

			if (offsetSelectionIndex == InvalidWillLandAtSelectionOffset) offsetSelectionIndex = 0;

			int selectionIndex = scrollState.selectedIndex;
			
			// Folds whole steps of listPosition into selectedIndex, playing a throttled tick. It
			// shifts listPosition, the drag origin and the landing offset by the same amount, so
			// motion stays continuous. Example: selected 3 at 0.7 becomes 4 at -0.3.
			int newVirtualSelectionIndex = Mathf.Clamp(selectionIndex + Mathf.RoundToInt(scrollState.listPosition), scrollState.minScrollIndex, scrollState.maxScrollIndex);
			if (newVirtualSelectionIndex != selectionIndex)
			{
				// then changed character in-position without stopping
				if (doTouchControl && Game.unscaledTime - lastPlayedTickAtTime > tickSoundThrottle && Game.unscaledTime - lastPlayedClickOutAtTime > clickToTickSoundThrottle)
				{					
					lastPlayedTickAtTime = Game.unscaledTime;
					Utils.PlayUI(tickSound, 0.8f);
				}
				offsetSelectionIndex += selectionIndex - newVirtualSelectionIndex;
				scrollState.listPosition += selectionIndex - newVirtualSelectionIndex;
				scrollState.listPositionWhenTouchingStarted += selectionIndex - newVirtualSelectionIndex;
				scrollState.listPosition = Mathf.Clamp(scrollState.listPosition, -0.5f, 0.5f);
				scrollState.selectedIndex = newVirtualSelectionIndex;
			}
			// Keeps the predicted landing inside the bounds. Example: index 9, offset 3, max 10
			// gives offset 1.
			offsetSelectionIndex = Mathf.Clamp(offsetSelectionIndex + newVirtualSelectionIndex, scrollState.minScrollIndex, scrollState.maxScrollIndex) - newVirtualSelectionIndex;
			// Extra damping when released and predicted to stay, settling the row onto its slot.
			if (!scrollState.inputTaken && offsetSelectionIndex == 0)
			{
				scrollState.listPosition *= GetFrictionForDt(0.9f);
				scrollState.velocity *= GetFrictionForDt(0.9f);
			}


			// Pushing past either end zeroes the landing offset and damps motion, so the row
			// springs back.
			bool needsCapping = false;
			if (newVirtualSelectionIndex <= scrollState.minScrollIndex && scrollState.listPosition < 0f)
			{
				needsCapping = true;
			}
			else if (newVirtualSelectionIndex >= scrollState.maxScrollIndex && scrollState.listPosition > 0f)
			{
				needsCapping = true;
			}
			if (needsCapping)
			{
				offsetSelectionIndex = 0;
				scrollState.velocity *= GetFrictionForDt(0.9f);
				scrollState.listPosition *= GetFrictionForDt(0.9f);
			}
			// With the menu not fully open, a stronger 0.6 factor pulls the row to its slot.
			if (!doTouchControl)
			{
				scrollState.listPosition *= GetFrictionForDt(0.6f);
			}
			scrollState.willLandAtSelectionOffset = offsetSelectionIndex;

			if (scrollState.willLandOnUnlocked)
			{
				scrollState.lastUnlockedIndexWasGoingToLandAt = scrollState.willLandAtIndex;
			}

			// Real movement this frame with re-basing undone. Example: before 0.4 at index 3,
			// after -0.45 at index 4 gives -0.45 + 1 - 0.4 = 0.15.
			float differnenceInListPosition = scrollState.listPosition - (selectionIndex - newVirtualSelectionIndex) - listPositionBeforeUpdate;
			// While dragging, velocity becomes the average of this delta and the three previous
			// ones, and the newest delta is pushed into the history.
			if (scrollState.inputTaken)
			{
				scrollState.velocity = differnenceInListPosition;
				scrollState.velocities[0] = scrollState.velocity;
				for (int indexReverse = scrollState.velocities.Length - 1; indexReverse >= 1; indexReverse--)
				{
					scrollState.velocity += scrollState.velocities[indexReverse];
					scrollState.velocities[indexReverse] = scrollState.velocities[indexReverse-1];
				}
				scrollState.velocity /= scrollState.velocities.Length;
			}

			// Overshoot past either end goes through the pullback curve with its sign kept, so
			// drawing resists going beyond the list.
			scrollState.cappedListPosition = scrollState.listPosition;
			if (newVirtualSelectionIndex == scrollState.minScrollIndex && scrollState.cappedListPosition < 0f)
			{
				scrollState.cappedListPosition = -pullbackBoundsCurve.Evaluate(-scrollState.cappedListPosition);
			}
			if (newVirtualSelectionIndex == scrollState.maxScrollIndex && scrollState.cappedListPosition > 0f)
			{
				scrollState.cappedListPosition = pullbackBoundsCurve.Evaluate(scrollState.cappedListPosition);
			}
		}
		
		// SAME SLICE TYPE, NEW VELOCITY
		float totalHeld = 0f;
		float totalHeldInput = 0f;
		// When several rows are dragged together, the fractional parts of their drag origins are
		// averaged and blended in, so the rows share the same sub-slot offset. Example: origins
		// 2.3 and 4.1 average 0.2, giving 2.2 and 4.2.
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			SliceScrollState scrollStateHeldList = scrollStates[sliceTypeIndex];
			if (scrollStateHeldList.inputDown && scrollStateHeldList.inputTaken)
			{
				totalHeld += scrollStateHeldList.listPositionWhenTouchingStarted - Mathf.Round(scrollStateHeldList.listPositionWhenTouchingStarted);
				totalHeldInput += 1;
			}
		}
		
		if (totalHeldInput > 0f)
		{
			float average = totalHeld / totalHeldInput;
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				SliceScrollState scrollStateHeldList = scrollStates[sliceTypeIndex];
				if (scrollStateHeldList.inputDown && scrollStateHeldList.inputTaken)
				{
					scrollStateHeldList.listPositionWhenTouchingStarted = Mathf.Lerp(Mathf.Round(scrollStateHeldList.listPositionWhenTouchingStarted) + average, scrollStateHeldList.listPositionWhenTouchingStarted, GetFrictionForDt(0.8f));
				}
			}
		}
		// /SAME SLICE TYPE, NEW VELOCITY

		
		bool willHaveWitheredCharacters = true;
		// True only when every row's landing piece already exists for the current gender; until
		// then a nearly unzoomed centre piece waits, so the set zooms in together.
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			SliceScrollState scrollStateHeldList = scrollStates[sliceTypeIndex];
			CharacterSlice slice = GetSliceBySelectedIndex(sliceTypeIndex, scrollStateHeldList.willLandAtIndex, genderTransitionAmount >= 0.5f, false);
			if (slice == null || slice.gameObject == null)
			{
				willHaveWitheredCharacters = false;
			}
		}

		using (ProfilerBlock.Start("Create and Position Charactes"))
		{
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				SliceScrollState scrollState = scrollStates[sliceTypeIndex];
	
				bool isCenteredSlot = scrollState.canConfirmSelection;
				
				bool inGenderSwitch = genderTransitionAmount > 0f && genderTransitionAmount < 1f;
				
				int selectionIndex = scrollState.selectedIndex;

				// Visible window is the selection and one neighbour on each side, clamped to the
				// list; with the menu closed it is just the selection.
				int upperBoundIndex = scrollState.selectableSlices.Length - 1;
				int previousSelectionIndex = Mathf.Max(selectionIndex - 1, 0);
				int nextSelectionIndex = Mathf.Min(selectionIndex + 1, upperBoundIndex);

				if (characterSelectInFrac == 0f)
				{
					previousSelectionIndex = nextSelectionIndex = selectionIndex;
				}

				float genderTransitionAlpha = Game.GetDistanceForTime(genderTransitionAmount);

				float backingBarBoxNaturalYBottom = bottomBackingLayerBoxHeight + (distanceBetweenBackingLayerBoxes - distanceBetweenLines * Game.GetDistanceForTime(desiredBackingBarPosition)) * sliceTypeIndex;
				backingBarBoxNaturalYBottom += yShow;
				
				MaterialPropertyBlock outlinedBackingBox = null;
				float markerCentre = 0f;
				float markerWidth = 0f;

				if (characterSelectInFrac > 0f && characterOrder.Length > 0)
				{
					float extraSeperationWhenLeaving = distanceBetweenCharacters * -0.5f - distanceBetweenLines * 0.5f;
					float extraSeperationWhenLeavingRight = distanceBetweenCharacters * 0.5f + distanceBetweenLines * 0.5f;
					
					float oneFractionalValue = 1f / characterOrder.Length;
					
					// At either end the fraction is clamped and that edge of the marker track is
					// pushed by the overshoot, so the marker still moves during a pullback.
					float numberOfFracsInALine = (float)scrollState.selectedIndex / (float)(characterOrder.Length - 1) + scrollState.cappedListPosition / (characterOrder.Length - 1);

					if (numberOfFracsInALine < 0)
					{
						numberOfFracsInALine = 0f;
						extraSeperationWhenLeaving += scrollState.cappedListPosition * -distanceBetweenCharacters;
					}
					if (numberOfFracsInALine > 1)
					{
						numberOfFracsInALine = 1f;
						extraSeperationWhenLeavingRight += scrollState.cappedListPosition * -distanceBetweenCharacters;
					}

					// Scroll-position marker. (selected + offset) / (N − 1) is mapped into [0.5/N,
					// 1 − 0.5/N] across the span, and markerWidth is 1/N of that span.
					// Example: 5 characters at index 2 give the middle.
					numberOfFracsInALine = Mathf.LerpUnclamped(oneFractionalValue * 0.5f, 1f - oneFractionalValue * 0.5f, numberOfFracsInALine);
					
					markerCentre = Mathf.Lerp(extraSeperationWhenLeaving, extraSeperationWhenLeavingRight, numberOfFracsInALine);
					
					markerWidth = (extraSeperationWhenLeavingRight - extraSeperationWhenLeaving) * oneFractionalValue;
				}

				// Folds the turn into a range of -0.5 to 0.5, so backing boxes rotate at most 90
				// degrees either way and end unrotated for both genders. Example: 0.7 gives -0.3,
				// that is -54 degrees.
				float reverseGenderPerSlot = genderTransitionAlpha;
				if (reverseGenderPerSlot > 0.5f){
					reverseGenderPerSlot -= 1.0f;
				}

				// Both gender sets are placed half a turn apart and turn together, so at 0 the
				// male set faces 0 degrees and at 1 the female set has come round to face that
				// way.
				for (int genderIndex = 0; genderIndex < 2; genderIndex++)
				{
					for (int slotIndex = previousSelectionIndex; shouldUpdateSets && slotIndex <= nextSelectionIndex; slotIndex++)
					{
						bool seperateAndExponent = firstSelectionIndexNonSeperatableSlices >= 0 && slotIndex >= firstSelectionIndexNonSeperatableSlices;
						
						Vector3 characterPosition = fromOffset + transform.position;
						Quaternion characterRotation = Quaternion.Euler(0f, 180f * (genderIndex + genderTransitionAlpha), 0f);
						float speciesShowSetsFrac = characterSelectInFrac;

						int relativeIndex = selectionIndex - slotIndex;
						bool isSelected = relativeIndex == 0;

						// Signed offset of the slot from the row centre in slots. Example:
						// selected 5, capped 0.2, slot 6 gives -(0.2 - 1) = 0.8.
						float selectionPosition = scrollState.cappedListPosition;
						selectionPosition += relativeIndex;
						selectionPosition *= -1f;
						
						// Slots in the non-separable range take the furthest offset of all rows,
						// so their pieces move as one.
						if (seperateAndExponent)
						{
							for (int typeIndex = 0; typeIndex < NumSliceTypes; typeIndex++)
							{
								float otherCappedListPosition = scrollStates[typeIndex].cappedListPosition;
								otherCappedListPosition += scrollStates[typeIndex].selectedIndex - slotIndex;
								otherCappedListPosition *= -1f;
								selectionPosition = Mathf.Max(selectionPosition, otherCappedListPosition);
							}
						}
						
						// The selected slot always shows at full strength and slides to the centre
						// as the menu closes.
						if (isSelected)
						{
							speciesShowSetsFrac = 1f;
							selectionPosition *= characterSelectInFrac;
						}
	
						bool shouldShowCharacter = speciesShowSetsFrac > 0f && Utils.Abs(selectionPosition) < 1.8f || isSelected;
						
						// Near either end of a gender turn, the set that faces away is skipped,
						// and so is not marked alive.
						if  ((genderIndex == 1 && genderTransitionAlpha < 0.15f) || (genderIndex == 0 && genderTransitionAlpha > 0.85f))
						{
							shouldShowCharacter = false;
						}

						CharacterSlice slot = GetSliceBySelectedIndex(sliceTypeIndex, slotIndex, genderIndex == 0 ? false : true, shouldShowCharacter);

						if (shouldShowCharacter)
						{
	
							float drawFontsExtraPosition = 0;
							if (!isSelected || !shouldDrawPlatform)
							{
								drawFontsExtraPosition = yShow;
								if (isSelected)
								{
									drawFontsExtraPosition = yShowExtra;
								}
							}

							bool slotExists = slot.gameObject != null;

							// In sets mode, rows above 0 copy the zoom of the body-row piece at
							// the same offset; with none there, they fade out.
							if (!isMostlySlicesSelect && sliceTypeIndex > 0)
							{
								CharacterSlice matchingSlice = GetMatchingSlice(slot, 0);
								if (matchingSlice != null)
								{
									slot.zoomedInAmount = matchingSlice.zoomedInAmount;
								}
								else
								{
									slot.zoomedInAmount = Mathf.MoveTowards(slot.zoomedInAmount, 0f, Time.deltaTime * 4f);
								}
							}
							else
							{
								// Zoom cap is 1 at the centre and 0 half a slot away (example:
								// 0.255 slots off gives 0.5). The landing selected slot zooms in
								// at 2 per second; others shrink at 4 per second. Gender turns,
								// unready sets and new pieces in the menu start unzoomed.
								bool isGoingToBeCenteredSlot = scrollState.willLandAtSelectionOffset == -relativeIndex && isSelected && isCenteredSlot;
								
								float additionalZoomedInAmount = Mathf.InverseLerp(0.5f, 0.01f, Utils.Abs(selectionPosition));
								if (inGenderSwitch)
								{
									isGoingToBeCenteredSlot = false;
									if (!slotExists)
									{
										additionalZoomedInAmount = 0f;
									}
								}

								if (!willHaveWitheredCharacters && slot.zoomedInAmount < 0.1f)
								{
									isGoingToBeCenteredSlot = false;
								}

								if (!slotExists)
								{
									if (Game.Instance.IsInCharacterSelect)
									{
										additionalZoomedInAmount = 0f;
									}
									slot.zoomedInAmount = additionalZoomedInAmount;
								}
								else if (isGoingToBeCenteredSlot)
								{
									slot.zoomedInAmount = Mathf.Min(slot.zoomedInAmount + Time.deltaTime * 2f, additionalZoomedInAmount);
								}
								else
								{
									slot.zoomedInAmount = Mathf.Clamp(slot.zoomedInAmount - Time.deltaTime * 4f, 0f, additionalZoomedInAmount);
								}
							}
							
							if (drawFontsExtraPosition > 0f)
							{
								// A piece lifted off the row can never reach full zoom, which
								// keeps canConfirmSelection false.
								slot.zoomedInAmount = Mathf.Min(slot.zoomedInAmount, 0.99f);
							}

							// Blends the row position with a zoomed position. The zoomed one is
							// pulled toward the camera, raised per row, swung with the gender turn
							// about the backing depth and, when locked, shifted by
							// lockedButtonXPos.
							characterPosition += slicesAxisNormalized * selectionPosition * distanceBetweenCharacters;
	
							Vector3 zoomedInPosition = characterPosition - outwardAxis * moveSelectedTowardsCameraDistance;
							zoomedInPosition += Vector3.up * distanceBewteenBackLayers*sliceTypeIndex*Game.GetDistanceForTime(1f - (desiredBackingBarPosition));
							Vector3 zoomedInPositionCached = zoomedInPosition;
							zoomedInPositionCached.z = turnTableZOffset;
							zoomedInPosition = zoomedInPositionCached + (characterRotation * (zoomedInPosition - zoomedInPositionCached));
							if (!slot.properties.isUnlocked)
							{
								zoomedInPosition.x += lockedButtonXPos;
							}
							zoomedInPosition = characterPosition + currentRotation * (zoomedInPosition - characterPosition);
							characterPosition = Vector3.Lerp(zoomedInPosition, characterPosition, Game.GetDistanceForTime(slot.zoomedInAmount));
							
							characterPosition += Vector3.up * drawFontsExtraPosition;
						
							// Marks the piece for this frame so the end-of-update cleanup keeps
							// it.
							slot.expectedToBeAliveOnFrame = frame;
							slot.AttemptCreation(characterPosition, characterRotation * currentRotation * Quaternion.Euler(0f, angledAmountWhenForwards * slot.zoomedInAmount * charactersInFrac, 0f));
							// A piece that just gained its object ignores collisions with its
							// joint partner and with any body pair ShouldIgnoreCollision allows,
							// for every live piece.
							if (slot.gameObject != null && !slotExists)
							{
								foreach (CharacterSlice otherSlice in aliveSlices)
								{
									CharacterRigidbody.ConnectionPair connectionToOtherSlice = slot.GetConnectionToOtherSlice(otherSlice);
									if (connectionToOtherSlice.isValid)
									{
										CharacterRigidbody.IgnoreCollision(connectionToOtherSlice.bodyToAddJointTo, connectionToOtherSlice.parentToConnectTo);
									}
									for (int bodyIndex = 0; bodyIndex < otherSlice.bodies.Count; bodyIndex++)
									{
										for (int index = 0; index < slot.bodies.Count; index++)
										{
											CharacterRigidbody body = slot.bodies[index];
											CharacterRigidbody otherBody = otherSlice.bodies[bodyIndex];
											if (CharacterRigidbody.ShouldIgnoreCollision(body, otherBody))
											{
												CharacterRigidbody.IgnoreCollision(body, otherBody);
											}
										}
									}
								}
							}
						}
						
						if (characterSelectInFrac > 0f && slot != null)
						{
							Color backingBarColor = unlockedBackingColor;
							if (!slot.properties.isUnlocked)
							{
								bool hasPremiumProductName = !string.IsNullOrEmpty(slot.properties.characterProperties.premiumProductName);
								backingBarColor = hasPremiumProductName ? lockedPremiumBackingColor : lockedBackingColor;
								// Only the settled selected locked piece reacts. For 0.5 s after a
								// failed Play it blinks red twice, then, if its row is in the
								// suggested lock mask, it alternates with the suggestion colour.
								if (relativeIndex == 0 && charactersAreSettled)
								{
									float flashingCycle = Game.unscaledTime - flashLockedSelectedSlicesFromTime;
									if (flashingCycle < 0.5f)
									{
										if (flashingCycle % 0.25f < 0.125f)
										{
											backingBarColor = Color.Lerp(Color.red, backingBarColor, 0.2f);
										}
									}
									else if ((lockedCombinationIndexOfSuggestedPurchase & 1 << sliceTypeIndex) != 0 && !isFlashingPurchase)
									{
										backingBarColor = hasPremiumProductName ? suggestedPremiumPurchaseBackingColor : suggestedPurchaseBackingColor;
									}
								}
							}

							// Tinted per row and forced opaque.
							backingBarColor *= backingColorTints.GetClampedElementOrDefault(sliceTypeIndex);

							backingBarColor.a = 1f;
							
							if (slot.backingBarColorBlock == null)
							{
								slot.backingBarColorBlock = new MaterialPropertyBlock();

								slot.currentBackingBarColor = backingBarColor;
							}
							slot.currentBackingBarColor = Color.Lerp(slot.currentBackingBarColor, backingBarColor, 1f);

							slot.backingBarColorBlock.SetColor("_Color", slot.currentBackingBarColor);
	
							float slotMaxEdge = (selectionPosition + 0.5f)*distanceBetweenCharacters;
							float slotMinEdge = (selectionPosition - 0.5f)*distanceBetweenCharacters;

							// The slot under the scroll marker lends its colour block to the
							// marker strips drawn after the row.
							if (markerCentre <= slotMaxEdge && markerCentre >= slotMinEdge)
							{
								outlinedBackingBox = slot.backingBarColorBlock;
							}
							
							Color rarityFontColor = rarityFontColors.GetClampedElementOrDefault(slot.properties.characterProperties.rarity);

							float backingBarBoxNaturalYMin = backingBarBoxNaturalYBottom - distanceBetweenBackingLayerBoxes * 0.5f;
							float backingBarBoxNaturalYMax = backingBarBoxNaturalYBottom + distanceBetweenBackingLayerBoxes * 0.5f;

							// On a TV push over the landing slot, z encodes the reaction: 1.5 for
							// unlocked, 0.001 for locked with nothing suggested, 0.5 for rows in
							// the suggested mask.
							float tryToSelect = 0f;
							if (scrollState.willLandAtSelectionOffset == -relativeIndex && TVOSInputModule.current != null && TVOSInputModule.current.IsButtonPushPressed)
							{
								if (lockedCombinationIndexOfSuggestedPurchase == 0)
								{
									tryToSelect = slot.properties.isUnlocked ? 1.5f : 0.001f;
								}
								else if ((lockedCombinationIndexOfSuggestedPurchase & 1 << sliceTypeIndex) != 0)
								{
									tryToSelect = 0.5f;
								}
							}


							if (Utils.IsCurrentlySelected(scrollState.uiSelectable) || Utils.IsCurrentlySelected(uiSetsSelectable) || tryToSelect != 0f)
							{
								if (scrollState.willLandAtSelectionOffset == -relativeIndex)
								{
									Vector3 uiOffsetToSet = TVOSInputModule.current.uiMovementOffset;
									uiOffsetToSet.z = 1f;
									if (tryToSelect != 0f)
									{
										uiOffsetToSet.z = tryToSelect;
									}
									slot.uiSelectionOffset = Vector3.Lerp(uiOffsetToSet, slot.uiSelectionOffset, Mathf.Pow(0.5f, Game.unscaledDeltaTime * 60));
								}
								else
								{
									slot.uiSelectionOffset *= Mathf.Pow(0.85f, Game.unscaledDeltaTime * 60);
								}
							}
							else
							{
								slot.uiSelectionOffset *= Mathf.Pow(0.85f, Game.unscaledDeltaTime * 60);
							}

							float extraUIBackingBarSize = distanceBetweenLines;
							// On TV the margin is Lerp(0.6, 0, z) times the line spacing. Example:
							// z 1.5 gives -0.3, so the bar grows; elsewhere it is half a line.
							if (Game.isTV)
							{
								extraUIBackingBarSize *= Mathf.LerpUnclamped(0.6f, 0f, slot.uiSelectionOffset.z);
							}
							else
							{
								extraUIBackingBarSize *= 0.5f;
							}

							Vector2 uiOffsetInXY = slot.uiSelectionOffset.GetXY() * distanceBetweenLines * 0.3f;

							// The margin widens the bar and trims its height; the trim applies
							// only at the stack's outer edges for non-separable slots.
							if (sliceTypeIndex == 0 || !seperateAndExponent)
							{
								backingBarBoxNaturalYMin += extraUIBackingBarSize;
							}
							if (sliceTypeIndex == 2 || !seperateAndExponent)
							{
								backingBarBoxNaturalYMax -= extraUIBackingBarSize;
							}
							DrawBox(rarityFontColor, sliceTypeIndex, slotMaxEdge + extraUIBackingBarSize - uiOffsetInXY.x, slotMinEdge - extraUIBackingBarSize - uiOffsetInXY.x, backingBarBoxNaturalYMin + uiOffsetInXY.y, backingBarBoxNaturalYMax + uiOffsetInXY.y, turnTableZOffset, currentRotation, Quaternion.Euler(0f, 180f * reverseGenderPerSlot, 0f), slot.backingBarColorBlock, origin);
							
						}
					}
				}
				// The marker is two half-line strips, at the top and bottom of the row band,
				// coloured like the slot beneath it.
				if (characterSelectInFrac > 0f && outlinedBackingBox != null)
				{
					float markerMinEdge = markerCentre - markerWidth*0.5f;
					float markerMaxEdge = markerCentre + markerWidth*0.5f;
					
					Vector3 extraPosition = Vector3.forward*(turnTableZOffset - 0.05f);

					DrawBox(Color.white, sliceTypeIndex, markerMinEdge, markerMaxEdge, backingBarBoxNaturalYBottom + distanceBetweenBackingLayerBoxes * 0.5f - distanceBetweenLines * 0.5f, backingBarBoxNaturalYBottom + distanceBetweenBackingLayerBoxes * 0.5f, turnTableZOffset, Quaternion.Euler(0f, 180f * reverseGenderPerSlot, 0f), Quaternion.identity, outlinedBackingBox, extraPosition);
					
					DrawBox(Color.white, sliceTypeIndex, markerMinEdge, markerMaxEdge, backingBarBoxNaturalYBottom - distanceBetweenBackingLayerBoxes * 0.5f, backingBarBoxNaturalYBottom - distanceBetweenBackingLayerBoxes * 0.5f + distanceBetweenLines * 0.5f, turnTableZOffset, Quaternion.Euler(0f, 180f * reverseGenderPerSlot, 0f), Quaternion.identity, outlinedBackingBox, extraPosition);
				}
			}
		}

		// A tap held by every row at once is a set-arrow press, not a row-arrow press.
		bool allAreTapPressed = true;
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			if (!scrollStates[sliceTypeIndex].isValidTapPress)
			{
				allAreTapPressed = false;
			}
		}

		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			SliceScrollState scrollState = scrollStates[sliceTypeIndex];
			Vector3 arrowPos = Vector3.zero;
			arrowPos.y = arrowHeights[sliceTypeIndex] + yShow;
			arrowPos.z = turnTableZOffset + 2f;
			UpdateAndDrawArrow(arrowPos, scrollState, true);
			UpdateAndDrawArrow(arrowPos, scrollState, false);
		}

		bool isLeftSetArrowPressed = allAreTapPressed && scrollStates[0].startTouchPos.x < -0.5f;
		bool isRightSetArrowPressed = allAreTapPressed && scrollStates[0].startTouchPos.x > 0.5f;

		// Set arrows stay available while rows disagree, since a tap realigns them; otherwise they
		// stop at the bounds. On TV they show only while the sets selectable is focused.
		bool hasPrev = !willAllLandOnSlicesFromTheSameCharacter || scrollStates[0].selectedIndex > scrollStates[0].minScrollIndex;
		bool hasNext = !willAllLandOnSlicesFromTheSameCharacter || scrollStates[0].selectedIndex < scrollStates[0].maxScrollIndex;
		if (TVOSInputModule.current != null && !Utils.IsCurrentlySelected(uiSetsSelectable))
		{
			hasPrev = false;
			hasNext = false;
		}

		UpdateAndDrawArrow(leftSetArrowPos.position, leftSetArrowState, isLeftSetArrowPressed, true, hasPrev, setArrowScale);
		UpdateAndDrawArrow(rightSetArrowPos.position, rightSetArrowState, isRightSetArrowPressed, false, hasNext, setArrowScale);

		float pressTouchDistance = 0f;
		// The TV push pulls the info panel halfway; focusing the sets selectable pulls it fully.
		// The z channel carries that amount.
		if (TVOSInputModule.current != null && TVOSInputModule.current.IsButtonPushPressed)
		{
			pressTouchDistance = 0.5f;
		}
		if (TVOSInputModule.current != null)
		{
			if (pressTouchDistance != 0f || Utils.IsCurrentlySelected(uiSetsSelectable))
			{
				Vector3 uiOffsetToSet = TVOSInputModule.current.uiMovementOffset;
				uiOffsetToSet.z = 1f;
				if (pressTouchDistance != 0f)
				{
					uiOffsetToSet.z = pressTouchDistance;
				}
				infoContainerUIOffset = Vector3.Lerp(uiOffsetToSet, infoContainerUIOffset, Mathf.Pow(0.5f, Game.unscaledDeltaTime * 60));
			}
			else
			{
				infoContainerUIOffset *= Mathf.Pow(0.85f, Game.unscaledDeltaTime * 60);
			}
		}
		else
		{
			infoContainerUIOffset *= Mathf.Pow(0.85f, Game.unscaledDeltaTime * 60);
		}

		if (shouldShowCanvas)
		{
			// find highest velocity slot
			for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
			{
				SliceScrollState scrollState = scrollStates[sliceTypeIndex];
				if (Utils.Abs(scrollState.velocity) > Utils.Abs(scrollStates[lastSliceTypeWithAnyVelocity].velocity) + 0.001f)
				{
					lastSliceTypeWithAnyVelocity = sliceTypeIndex;
				}
			}

			SliceScrollState bestInfoState = scrollStates.GetElementOrDefault(sliceToShowInfoFor);
			if (bestInfoState != null)
			{
				characterInfoContainer.gameObject.SetActive(true);
				// The panel names the suggested purchase's character, falling back to the info
				// row's selection.
				int suggestedSelectionIndex = suggestedPurchasableSelectionIndex;
				if (suggestedSelectionIndex < 0)
				{
					suggestedSelectionIndex = bestInfoState.selectedIndex;
				}
				CharacterProperties character = bestInfoState.selectableSlices.GetClampedElementOrDefault(suggestedSelectionIndex).characterProperties;
				selectedCharacterFont.translationKey = character.translatedNameKey;
				
				var showForCombinationIndex = lockedCombinationIndexOfSuggestedPurchase;
				var showForCombinationIndexForTypes = showForCombinationIndex;

				var cantBeUnlocked = !character.canBeUnlockedInLauncher;
				
				// On TV, the type text covers only the info row. A premium character with aligned
				// rows and something locked shows the full mask 7; any other case hides the
				// cannot-unlock message.
				if (Game.isTV)
				{
					if (!Utils.IsCurrentlySelected(uiSetsSelectable))
					{
						showForCombinationIndexForTypes = 1 << sliceToShowInfoFor;
						if (Utils.IsNotNullOrEmpty(character.premiumProductName) && allAreAtSameSelection && showForCombinationIndex > 0)
						{
							showForCombinationIndex = 7;
						}
						else
						{
							cantBeUnlocked = false;
						}
					}

					shownPurchasableSliceTypesFont.gameObject.SetActive(showForCombinationIndexForTypes > 0);
					
					TranslationReference cantBeUnlockedReference = cantBeUnlocked ? cantBeUnlockedTranslation : sliceTypeComboStrings.GetElementOrDefault(showForCombinationIndexForTypes);
					
					string purchasableTypesText = cantBeUnlockedReference == null ? string.Empty : cantBeUnlockedReference.Translation;
					
					// The price is appended in brackets. A premium character with misaligned rows
					// shows "!" instead. Text and outline colours swap with the flash phase.
					if (showForCombinationIndex > 0)
					{
						string localisedPrice = character.GetLocalizedPriceForLockedCombination(showForCombinationIndex);
						bool hasPremiumProduct = Utils.IsNotNullOrEmpty(character.premiumProductName);
						Color premiumColor = suggestedPurchaseBackingColor;
						if (hasPremiumProduct)
						{
							premiumColor = premiumButtonColor;
							if (!allAreAtSameSelection)
							{
								localisedPrice = null;
								purchasableTypesText = "!";
							}
						}
						
						if (Utils.IsNotNullOrEmpty(localisedPrice))
						{
							purchasableTypesText += " (" + localisedPrice + ")";
						}
						shownPurchasableSliceTypesFont.color = (!isFlashingPurchase) ? Color.white : premiumColor;
						shownPurchasableSliceTypesFont.outlineColor = (isFlashingPurchase) ? Color.white : premiumColor;
						
					}
					else
					{
						shownPurchasableSliceTypesFont.color = Color.white;
						shownPurchasableSliceTypesFont.outlineColor = Color.black;
					}
					shownPurchasableSliceTypesFont.SetActualText(purchasableTypesText);
				}
				else
				{
					shownPurchasableSliceTypesFont.gameObject.SetActive((showForCombinationIndex > 0));
					shownPurchasableSliceTypesFont.translationKey = cantBeUnlocked ? cantBeUnlockedTranslation : sliceTypeComboStrings.GetElementOrDefault(showForCombinationIndex);
				}
				

				// The purchase description shows only when rows agree, something is locked and the
				// key is valid.
				if (character.translatedPurchaseDescriptionKey.StringIndex >= 0 && allAreAtSameSelection && showForCombinationIndex > 0)
				{
					shownPurchasableDescriptionFont.translationKey = character.translatedPurchaseDescriptionKey;
					shownPurchasableDescriptionFont.gameObject.SetActive(true);
				}
				else
				{
					shownPurchasableDescriptionFont.translationKey = TranslationReference.Empty;
					shownPurchasableDescriptionFont.gameObject.SetActive(false);
				}
				
				// The info panel slides a full width for every half slot of scroll. Example:
				// capped 0.25 gives anchors -0.5 to 0.5. It holds still during the back-out exit.
				float slidePosition = bestInfoState.cappedListPosition;
				if (scrollToPreviousSelectionAndExit)
				{
					slidePosition = 0;
				}
				characterInfoContainer.anchorMin = new Vector2(-2 * slidePosition, 0);
				characterInfoContainer.anchorMax = new Vector2(-2 * slidePosition + 1f, 1f);
			}
			else
			{
				characterInfoContainer.gameObject.SetActive(false);
			}

			if (genderChangeButton != null)
			{
				// The button shows the gender it would switch to.
				genderChangeButton.icon = Inventory.Instance.BeFemale.Bool ? GlobalReferences.Instance.UIButtonPickMalesIcon : GlobalReferences.Instance.UIButtonPickFemalesIcon;
			}

			if (characterNameAndInfo != null)
			{
				// The panel is nudged by controller motion, pulled toward the camera by a tenth of
				// the z amount, and tilted toward the motion, with z fixed at 5.
				characterNameAndInfo.offsetMin = (Vector2)(infoContainerUIOffset * 0.1f + new Vector3(3f, -2.5f));
				characterNameAndInfo.offsetMax = (Vector2)(infoContainerUIOffset * 0.1f + new Vector3(-3f, 5.5f));
				characterNameAndInfo.SetLocalZPosition(0f);
				characterNameAndInfo.position = Vector3.LerpUnclamped(characterNameAndInfo.position, desiredCameraPosition, infoContainerUIOffset.z * 0.1f);
				Vector3 adjustedForwards = infoContainerUIOffset;
				adjustedForwards.z = 5f;
				Quaternion newRotation = Quaternion.LookRotation(adjustedForwards);
				characterNameAndInfo.localRotation = newRotation;
			}
		}

		// Walks backward so RemoveAt does not skip entries; every piece not marked this frame is
		// uncached and destroyed.
		for (int index = aliveSlices.Count - 1; index >= 0; index--)
		{
			CharacterSlice slot = aliveSlices[index];
			if (slot.expectedToBeAliveOnFrame != frame)
			{
				slices[(int)slot.type, slot.characterIndex, slot.beFemale ? 1 : 0] = null;
				aliveSlices.RemoveAt(index);
				slot.Destroy();
			}
		}
		using (ProfilerBlock.Start("UpdateSlices"))
		{
			for (int index = 0; index < aliveSlices.Count; ++index)
			{
				CharacterSlice slot = aliveSlices[index];
				slot.Update();
			}
			BiPed.UpdateActiveDeadInstance();
		}

		bool resetFlashInFrame = true;

		if (shouldShowCanvas)
		{
			// Purchase mode when a suggested piece is locked; otherwise the button becomes Play.
			FontRenderer firstFont = buyButton.fontRenderers.GetElementOrDefault(0);
			buyButton.invertColours = false;
			CharacterSliceProperties selectProp = scrollStates[sliceToShowInfoFor].selectableSlices.GetElementOrDefault(suggestedPurchasableSelectionIndex);
			bool showLimitedOfferTag = false;
			var bodyProp = GetSelectedSlice(CharacterSlice.Type.Body).properties;
			badgeSelectButton.interactable = bodyProp != null ? bodyProp.isUnlocked : false;
			if (selectProp != null && lockedCombinationIndexOfSuggestedPurchase > 0)
			{
				bool hasPremiumProductName = Utils.IsNotNullOrEmpty(selectProp.characterProperties.premiumProductName);
				buyButton.interactable = Inventory.Instance.canInteractWithPurchaseUI;
				buyButton.mainColor = hasPremiumProductName ? premiumButtonColor : buyButtonColor;
				buyButton.icon = null;
				buyButton.fontRenderers[0].alignment = new Vector3(0.5f, 0.5f, 0.1f);
				buyButton.iconDistanceFromEdge = 0f;
				// Flashing runs only when settled and purchasable; the button inverts in the first
				// half of each second, and any other frame resets the timer below.
				if (charactersAreSettled && buyButton.interactable)
				{
					resetFlashInFrame = false;
					purchasableFlashingTimer += Game.unscaledDeltaTime;
					if (purchasableFlashingTimer % 1f <= 0.5f)
					{
						buyButton.invertColours = true;
					}
				}
				string localisedPrice = null;
				if (hasPremiumProductName && !allAreAtSameSelection)
				{
					localisedPrice = "!"; 
				}
				else
				{
					localisedPrice = selectProp.characterProperties.GetLocalizedPriceForLockedCombination(lockedCombinationIndexOfSuggestedPurchase);
					// The limited-offer tag needs a price plus a running offer both globally and
					// for this lock mask.
					if (Utils.IsNotNullOrEmpty(localisedPrice) && Inventory.Instance.IsLimitedOfferRunning && selectProp.characterProperties.IsLimitedOfferRunningForLockedCombination(lockedCombinationIndexOfSuggestedPurchase))
					{
						showLimitedOfferTag = true;
					}
				}
				// A price replaces the icon; with no text the shop icon shows.
				if (firstFont != null && Utils.IsNotNullOrEmpty(localisedPrice))
				{
					firstFont.enabled = true;
					firstFont.SetActualText(localisedPrice);
				}
				else
				{
					firstFont.enabled = false;
					buyButton.icon = GlobalReferences.Instance.UIButtonShopIcon;
				}

				createStickerButton.interactable = false;
				badgeSelectButton.flashInvertColours = false;
			}
			else
			{
				buyButton.mainColor = playButtonColor;
				buyButton.icon = GlobalReferences.Instance.UIButtonPlayIcon;
				buyButton.fontRenderers[0].alignment = new Vector3(0.5f, 0.5f, 0.1f);
				buyButton.iconDistanceFromEdge = 0f;
				buyButton.interactable = true;
				createStickerButton.interactable = true;
				if (firstFont != null)
				{
					firstFont.enabled = false;
				}
				// With badges owned, the badge button flashes while the body's character has no
				// badge selected (-1).
				if (Inventory.Instance.BadgeCount.Value > 0)
				{
					badgeSelectButton.flashInvertColours = bodyProp.characterProperties.selectedBadgeItem.Value == -1;
				}
				else
				{
					badgeSelectButton.flashInvertColours = false;
				}
			}

			limitedOfferTag.gameObject.SetActive(showLimitedOfferTag);
		}

		if (resetFlashInFrame)
		{
			purchasableFlashingTimer = 0f;
		}

		bool allJointsConnected = true;
		for (int sliceTypeIndex = 1; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			CharacterSlice slice = GetSelectedSlice((CharacterSlice.Type)sliceTypeIndex);
			if (slice == null || slice.connectFromBody == null || !slice.connectFromBody.jointIsConnected)
			{
				allJointsConnected = false;
				break;
			}
		}

		// Click sounds play only once the initial connection since opening has happened; that
		// first connection just arms them. Any click also throttles the next tick.
		if (allJointsConnected != allJointsWereConnected)
		{
			if (hasDoneInitialClickIn && doTouchControl)
			{
				lastPlayedClickOutAtTime = Game.unscaledTime;
				Utils.PlayUI(allJointsConnected ? clickInSound : clickOutSound, 0.7f);
			}
			if (!hasDoneInitialClickIn && allJointsConnected)
			{
				hasDoneInitialClickIn = true;
			}
		}

		// Stored for the rising-edge test in the next update.
		inputWasOn = isHoldingInput;
	}

	/// <summary>
	/// Row arrow. It shows when a neighbour exists on that side and, on TV, only while the row's
	/// selectable is focused. It is pressed when this row alone is tapped on that side and sits
	/// relativeArrowX spacings out. Example: spacing 2 gives x = 1.1.
	/// </summary>
	private void UpdateAndDrawArrow(Vector3 arrowPos, SliceScrollState state, bool left)
	{
		bool allAreTapPressed = true;
		for (int sliceTypeIndex = 0; sliceTypeIndex < NumSliceTypes; sliceTypeIndex++)
		{
			if (!scrollStates[sliceTypeIndex].isValidTapPress)
			{
				allAreTapPressed = false;
			}
		}

		float xFlip = -Utils.Sign(left);

		ArrowState arrowState = left ? state.leftArrowState : state.rightArrowState;
		bool showArrow = left ? state.selectedIndex > 0 : state.selectedIndex < state.maxScrollIndex;
		bool isPressed = !allAreTapPressed && state.isValidTapPress && state.startTouchPos.x * xFlip > 0.5f;
		
		if (TVOSInputModule.current != null && !Utils.IsCurrentlySelected(state.uiSelectable))
		{
			showArrow = false;
		}

		arrowPos.x = distanceBetweenCharacters * xFlip * relativeArrowX;

		UpdateAndDrawArrow(arrowPos, arrowState, isPressed, left, showArrow, sliceArrowScale);
	}
	
	/// <summary>
	/// Arrows are disabled unless slices mode is mostly shown and the menu is over half open. They
	/// hide during either exit phase or outside character select, and never show the new badge.
	/// </summary>
	void UpdateAndDrawArrow(Vector3 arrowPos, ArrowState arrowState, bool isPressed, bool left, bool showArrow, float scale)
	{
		bool forceDisable = !(isMostlySlicesSelect && Game.Instance.characterSelectMenuAmount > 0.5f);
		
		if (forceHideButtons || !Game.Instance.IsInCharacterSelect)
		{
			showArrow = false;
		}
		
		arrowState.UpdateAndDrawArrow(arrowPos, isPressed, left, showArrow, scale, forceDisable, false);
	}

	/// <summary>
	/// Pushes gravity as an acceleration on the bodies of the selected legs piece cast to a biped,
	/// then refreshes body properties and steps each live piece and the dead biped.
	/// </summary>
	private void FixedUpdate()
	{
		CharacterSlice selectedLeg = GetSelectedSlice(CharacterSlice.Type.Legs);
		BiPed biPed = selectedLeg as BiPed;
		foreach (CharacterRigidbody body in AllBodies.ForBiPed(biPed))
		{
			body.body.AddForce(gravity, ForceMode.Acceleration);
		}

		using (ProfilerBlock.Start("CharacterSlice.UpdateBodyProperties"))
		{
			for (int index = 0; index < aliveSlices.Count; ++index)
			{
				CharacterSlice slot = aliveSlices[index];
				slot.UpdateBodyProperties();
			}
			BiPed.UpdateActiveDeadInstanceBodyProperties();
		}
		for (int index = 0; index < aliveSlices.Count; ++index)
		{
			CharacterSlice slot = aliveSlices[index];
			slot.FixedUpdate();
		}
		if (BiPed.ActiveDeadInstance != null)
		{
			BiPed.ActiveDeadInstance.FixedUpdate();
		}
	}

	/// <summary>
	/// Destroys and uncaches every live piece in reverse order, then removes the dead biped.
	/// </summary>
	private void Destroy()
	{
		for (int index = aliveSlices.Count - 1; index >= 0; index--)
		{
			CharacterSlice slot = aliveSlices[index];
			slot.Destroy();
			slices[(int)slot.type, slot.characterIndex, slot.beFemale ? 1 : 0] = null;
			aliveSlices.RemoveAt(index);
		}
		BiPed.DestroyActiveDeadInstance();
	}

	/// <summary>
	/// Yaw in degrees a piece turns at full zoom while character menus are fully in.
	/// </summary>
	public float angledAmountWhenForwards = 20f;
	private float canvasZPos = -1;

	private float lastPlayedTickAtTime = -100f;
   
	private float lastPlayedClickOutAtTime = -100f;

	/// <summary>
	/// Maps overshoot past the list ends to a drawn overshoot; it is evaluated on positive values
	/// with the sign restored by the caller.
	/// </summary>
	public AnimationCurve pullbackBoundsCurve; 

	private bool inputWasOn;

	private bool hasDoneInitialClickIn;

	[NonSerialized]
	public Vector3 gravity;

	/// <summary>
	/// Used as Mathf.Pow(e, x) for the exponential friction step.
	/// </summary>
	public const float e = 2.7182817f;

	private static MaterialPropertyBlock fontBlock;

	/// <summary>
	/// Sentinel for no prediction on a dragged row; it is replaced by 0 before storing, and
	/// willLandAtIndex ignores it.
	/// </summary>
	private const int InvalidWillLandAtSelectionOffset = int.MaxValue - 1000;

	/// <summary>
	/// One-shot start request matched against premiumProductName and cleared by SortCharacterOrder.
	/// </summary>
	public string startOnCharacter;

	private string currentPrice;

	public Color minimapColor;

	public Color arrowColor;

	public Color arrowOutlineColor;

	/// <summary>
	/// Box mesh scaled by DrawBox for backing bars and markers.
	/// </summary>
	public Mesh cubeMesh;
}
