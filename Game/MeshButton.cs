/*
 * Draws a pill-shaped 3D button every frame from shared meshes (left cap, middle, right cap, three
 * border pieces and an optional icon) and turns pointer, submit and key input into onClick calls.
 * Pointer handlers only record state, and OnPressed resets timeSincePressed. LateUpdate reads that
 * state to ease pressedAmount, play press and release sounds, invert colours and sink the face. It
 * then lays the pieces out from the RectTransform size, moves the inner content transforms to
 * match, and issues the draws through DrawMesh. An optional inventory item name makes the button a
 * toggle whose value flips on each press and can force the disabled look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Runs in the editor too, but LateUpdate returns at once outside play mode, so nothing is drawn
/// there.
/// </summary>
[ExecuteInEditMode]
public class MeshButton : UIBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
{
	bool _interactable = true;
	public bool interactable {
		get {
			return _interactable;
		}
		// The setter also mirrors the value onto selectable when one is present; the getter reads
		// only the backing field.
		set {
			_interactable = value;
			if ( selectable != null ) {
				selectable.interactable = value;
			}
		}
	}

	/// <summary>
	/// Invoked by OnPressed, and only while interactable.
	/// </summary>
	public Button.ButtonClickedEvent onClick;

	public float iconScale = 1.0f;
	public Mesh icon;
	/// <summary>
	/// When assigned, LateUpdate draws this instead of icon on every platform, because it checks
	/// only for null.
	/// </summary>
	public Mesh androidIcon;
	public bool recieveShadows = true;
	/// <summary>
	/// Only matters on the UI_World3D layer, where DrawMesh adds a second, shadow-only copy on the
	/// UI layer.
	/// </summary>
	public bool castShadowOnWorld = false;

	/// <summary>
	/// The three blocks are created lazily in LateUpdate and reused each frame: main for the faces,
	/// border for the border pieces, content for the icon and meshRenderers.
	/// </summary>
	MaterialPropertyBlock mainPropertyBlock;
	MaterialPropertyBlock borderPropertyBlock;
	MaterialPropertyBlock contentPropertyBlock;
	/// <summary>
	/// When set, the faces show this texture scrolling; a non-interactable button then stops
	/// scrolling instead of taking the sunken look.
	/// </summary>
	public Texture scrollingTexture;
	/// <summary>
	/// When set, inversion switches to this texture instead of swapping the main and border
	/// colours.
	/// </summary>
	public Texture scrollingTextureInverted;

	public Button[] alternateHitButtons = new Button[0];

	public Button alternateHitButton;

	/// <summary>
	/// A colour whose r, g and b are all zero (alpha is ignored) means use the global default, or
	/// the disabled colour when isDisabled is true.
	/// </summary>
	public Color mainColor;
	public Color borderColor;

	/// <summary>
	/// Inset from each rect edge used in the layout; with a rect height of 1.5 and 0.25 here,
	/// circleSize = (1.5 - 0.5) / 2.5 = 0.4.
	/// </summary>
	public float collisionBorder = 0.25f;

	/// <summary>
	/// These, innerImages and meshRenderers are tinted with the content colour each frame; null
	/// entries are skipped.
	/// </summary>
	public FontRenderer[] fontRenderers;
	public MeshRenderer[] meshRenderers;
	public Image[] innerImages;

	public string toggleInventoryItem;
	/// <summary>
	/// isDisabled is true when the toggle item's Bool equals this flag, so with false an item that
	/// is off makes the button look disabled.
	/// </summary>
	public bool invertLookOfToggleButton;
	InventoryItem _inventoryItemToToggle;
	public InventoryItem inventoryItemToToggle {
		get {
			// Drops the cached item when toggleInventoryItem has been renamed, so the next lookup
			// follows the new name.
			if ( _inventoryItemToToggle != null && _inventoryItemToToggle.name != toggleInventoryItem ) {
				_inventoryItemToToggle = null;
			}
			// Looked up lazily by name; an empty name leaves the property null and the button acts
			// as a plain button.
			if ( _inventoryItemToToggle == null && Utils.IsNotNullOrEmpty( toggleInventoryItem ) ) {
				_inventoryItemToToggle = Inventory.Instance.GetItem( toggleInventoryItem, 0 );
			}
			return _inventoryItemToToggle;
		}
		// Keeps the name and the cache in step; null clears the name to an empty string.
		set {
			if ( value == null ) {
				_inventoryItemToToggle = null;
				toggleInventoryItem = string.Empty;
			} else {
				_inventoryItemToToggle = value;
				toggleInventoryItem = value.name;
			}
		}
	}

	public bool isDisabled {
		get {
			// The toggle look overrides the stored flag, so the setter has no visible effect while
			// this condition holds.
			if ( inventoryItemToToggle != null && inventoryItemToToggle.Bool == invertLookOfToggleButton ) {
				return true;
			}
			return _isDisabled;
		}
		set {
			_isDisabled = value;
		}
	}

	Image tvOSPlayButtonGraphic;

	/// <summary>
	/// Depth scale of every piece; it also scales how far the face sinks when pressed (0.25 *
	/// pressedFactor * zScale).
	/// </summary>
	public float zScale = 1.0f;

	public RectTransform innerTransform;
	/// <summary>
	/// Shown in place of innerTransform while not interactable, but only when both transforms are
	/// assigned.
	/// </summary>
	public RectTransform disabledInnerTransform;

	/// <summary>
	/// Inverts during the second half of each second of unscaled time, and only while interactable.
	/// </summary>
	public bool flashInvertColours = false;

	public bool invertColours = false;

	public bool canBeActivatedByPlayButton = false;
	public bool canBeActivatedByMenuButton = false;
	/// <summary>
	/// Eased 0..1 blend between the normal icon and the TV menu icon; the snap flag lets the first
	/// frame after OnEnable jump straight to the goal.
	/// </summary>
	float TVmenuButtonInAmount = 0f;
	bool snapToTVMenuButtonInAmountNextFrame;

	/// <summary>
	/// Only left clicks count; OnPressed does the interactable check.
	/// </summary>
	virtual public void OnPointerClick( PointerEventData eventData )
	{
		if ( eventData.button != PointerEventData.InputButton.Left ) {
			return;
		}

		OnPressed();
	}

	/// <summary>
	/// Use() marks the event as consumed; any submit, with or without data, presses the button.
	/// </summary>
	virtual public void OnSubmit( BaseEventData data )
	{
		if ( data != null ) {
			data.Use();
		}
		OnPressed();
	}

	/// <summary>
	/// Listeners run before the toggle flips, so they see the old value. Setting timeSincePressed
	/// to 0 makes LateUpdate show the pressed look for about 0.1 s and play the down sound.
	/// </summary>
	public void OnPressed()
	{
		if ( interactable ) {
			timeSincePressed = 0;
			onClick.Invoke();

			if ( inventoryItemToToggle != null ) {
				// 0 becomes 1, and any other value becomes 0.
				inventoryItemToToggle.Value = inventoryItemToToggle.Value == 0 ? 1 : 0;
				// The sound and music toggles report their new on/off state as an analytics
				// setting event.
				if (toggleInventoryItem.Equals("SFXVolume"))
				{
					Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Setting,
						new System.Collections.Generic.Dictionary<string, string>() { { "SFXVolume", inventoryItemToToggle.Value == 0 ? "off" : "on" } });
				}
				else if (toggleInventoryItem.Equals("MusicVolume"))
				{
					Yodo1CurrentAnalytics.customEvent(Yodo1CurrentAnalytics.Yodo1Swrve_Setting,
						new System.Collections.Generic.Dictionary<string, string>() { { "MusicVolume", inventoryItemToToggle.Value == 0 ? "off" : "on" } });
				}
			}
		}
	}

	virtual public void OnPointerDown( PointerEventData eventData )
	{
		if ( eventData.button != PointerEventData.InputButton.Left ) {
			return;
		}

		// A press can only start while interactable, but OnPointerUp always clears it, so a press
		// never sticks if the button is disabled mid-press.
		if ( interactable ) {
			isPointerDown = true;
		}
	}

	virtual public void OnPointerUp( PointerEventData eventData )
	{
		if ( eventData.button != PointerEventData.InputButton.Left ) {
			return;
		}

		isPointerDown = false;
	}

	virtual public void OnPointerEnter( PointerEventData eventData )
	{
		// Enter and exit are tracked so that dragging off a held button drops the pressed look
		// (isPressed needs both flags).
		isPointerInside = true;
	}

	virtual public void OnPointerExit( PointerEventData eventData )
	{
		isPointerInside = false;
	}

	public Selectable selectable { get; private set; }
	float pressedAmount;
	bool isPointerInside;
	bool isPointerDown;

	/// <summary>
	/// Escape is read from the game's escapePressed flag rather than from Input, so it goes through
	/// the same path as other escape handling.
	/// </summary>
	public KeyCode respondToKey;
	bool _isDisabled;

	/// <summary>
	/// Zero centres the icon; the sign picks the right or left edge and the size counts circle
	/// widths inward. With width 4, circleSize 0.4 and 1, the icon sits at 2 - 0.4 = 1.6.
	/// </summary>
	public float iconDistanceFromEdge;

	/// <summary>
	/// Captured in Start; LateUpdate restores them each frame before applying the TV shrink, so the
	/// adjustment never accumulates.
	/// </summary>
	Vector2 innerTransformOriginalOffsetMin;
	Vector2 innerTransformOriginalOffsetMax;

	Vector2 disabledInnerTransformOriginalOffsetMin;
	Vector2 disabledInnerTransformOriginalOffsetMax;

	protected override void Start()
	{
		base.Start();
		if ( innerTransform != null ) {
			innerTransformOriginalOffsetMin = innerTransform.offsetMin;
			innerTransformOriginalOffsetMax = innerTransform.offsetMax;
		}
		if ( disabledInnerTransform != null ) {
			disabledInnerTransformOriginalOffsetMin = disabledInnerTransform.offsetMin;
			disabledInnerTransformOriginalOffsetMax = disabledInnerTransform.offsetMax;
		}
	}

	protected override void OnEnable()
	{
		// Resets the press animation so a re-enabled button is not caught mid-press;
		// timeSincePressed = 1 keeps the first frame from playing the release sound.
		snapToTVMenuButtonInAmountNextFrame = true;
		base.OnEnable();
		pressedAmount = 0f;
		timeSincePressed = 1;
		m_currentOffset = Vector3.zero;
	}

	bool dontDraw;

	/// <summary>
	/// Picks the world material for the UI_World3D and World layers and the default material
	/// otherwise; it draws with no specific camera and submesh 0.
	/// </summary>
	static void DrawMesh( int layer, bool castShadow, bool castShadowOnWorld, Mesh mesh, Matrix4x4 mtx, MaterialPropertyBlock properties, bool recieveShadows )
	{
		Material material = GlobalReferences.Instance.defaultMaterial;
		if ( layer == Layers.UI_World3D.Index || layer == Layers.World.Index ) {
			material = GlobalReferences.Instance.defaultWorldMaterial;
		}
		SceneRender.DrawMesh( mesh, mtx, material, layer, null, 0, properties, castShadow, recieveShadows );

		// Fake Shadow:
		if ( layer == Layers.UI_World3D && castShadow && castShadowOnWorld ) {
			SceneRender.DrawMesh( mesh, mtx, material, Layers.UI, null, 0, properties, UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly, false );
		}
	}

	public bool IsSelectedGameObject {
		get {
			return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
		}
	}

	/// <summary>
	/// One buffer shared by all instances, reused to avoid allocating on each query.
	/// </summary>
	static Vector3[] worldCorners = new Vector3[ 4 ];
	/// <summary>
	/// Requires all four points, each 85% of the way from the rect centre toward a corner, to be in
	/// view, so a slightly clipped border still counts as visible.
	/// </summary>
	public bool IsInViewOfMainCamera {
		get {
			Vector3 center = Vector3.zero;
			GetComponent<RectTransform>().GetWorldCorners( worldCorners );
			for ( int i = 0; i < worldCorners.Length; ++i ) {
				center += worldCorners[ i ];
			}
			center *= 0.25f;
			for ( int i = 0; i < worldCorners.Length; ++i ) {
				if ( !Utils.IsWorldPointInView( MainCamera.Instance, Vector3.LerpUnclamped( center, worldCorners[ i ], 0.85f ) ) ) {
					return false;
				}
			}
			return true;
		}
	}

	public bool isPressed {
		get {
			// On TV input, a push while this button is selected counts as pressed even without a
			// pointer.
			if ( TVOSInputModule.current != null && IsSelectedGameObject ) {
				if ( TVOSInputModule.current.IsButtonPushPressed ) {
					return true;
				}
			}
			return isPointerDown && isPointerInside;
		}
	}

	/// <summary>
	/// Static, so across all MeshButtons at most one key activation is accepted per 0.1 s of
	/// unscaled time.
	/// </summary>
	static float lastRespondedToKeyAtTime = -100f;
	public bool ActivateFromKey()
	{
		if ( Game.unscaledTime - lastRespondedToKeyAtTime > 0.1f ) {
			lastRespondedToKeyAtTime = Game.unscaledTime;
			// Activation is queued on Game for its next update rather than pressed here; the
			// method returns false when throttled.
			Game.Instance.activateButtonNextUpdate = this;
			return true;
		}
		return false;
	}

	float timeSincePressed = 1;

	void LateUpdate()
	{
		if ( !Application.isPlaying ) {
			return;
		}
		GlobalReferences glob = GlobalReferences.Instance;
		Mesh drawnIcon = icon;
		if ( androidIcon != null ) {
			drawnIcon = androidIcon;
		}

		// Read before the timer advances, so crossing the 0.1 s window is detected on exactly one
		// frame in each direction.
		bool wasPressed = timeSincePressed < 0.1f;

		timeSincePressed += Game.unscaledDeltaTime;
		if ( isPressed ) {
			timeSincePressed = 0;
		}

		// The goal is 1 only with TV input, interactable, menu activation allowed and the button
		// in view; a button with an icon alternates 2 s menu icon, 2 s own icon.
		float TVmenuButtonInAmountGoalValue = TVOSInputModule.current != null && interactable && canBeActivatedByMenuButton && IsInViewOfMainCamera && ( drawnIcon == null || Game.unscaledTime % 4.0f < 2.0f ) ? 1 : 0;
		// At 3 per second a full swing takes about a third of a second; the snap speed of 1 covers
		// the whole 0..1 range in one step.
		float TVmenuButtonInAmountSpeed = snapToTVMenuButtonInAmountNextFrame ? 1.0f : Game.unscaledDeltaTime * 3.0f;
		TVmenuButtonInAmount = Utils.MoveUnilateralTowards( TVmenuButtonInAmount, TVmenuButtonInAmountGoalValue, TVmenuButtonInAmountSpeed, -1.0f );
		snapToTVMenuButtonInAmountNextFrame = false;

		bool notInteractable = !interactable;
		if ( interactable ) {
			bool keyDown = false;
			if ( respondToKey == KeyCode.Escape ) {
				keyDown = Game.Instance.escapePressed;
			} else {
				keyDown = Input.GetKeyDown( respondToKey );
			}
			if ( keyDown ) {
				ActivateFromKey();
			}
		}

		if ( timeSincePressed < 0.1f ) {
			// At 20 per second the press eases fully in or out in 0.05 s; the down and up sounds
			// fire on the frame the window is entered or left.
			pressedAmount = Mathf.MoveTowards( pressedAmount, 1, Game.unscaledDeltaTime * 20 );
			if ( !wasPressed ) {
				MainCamera.PlaySound( glob.buttonDownSound, AudioMixerType.UI, 0.5f );
			}
		} else {
			pressedAmount = Mathf.MoveTowards( pressedAmount, 0, Game.unscaledDeltaTime * 20 );
			if ( wasPressed ) {
				MainCamera.PlaySound( glob.buttonUpSound, AudioMixerType.UI, 0.5f );
			}
		}

		float scrollSpeed = 0.25f;
		float pressedFactor = pressedAmount;

		// Disabled buttons with a scrolling texture just freeze the scroll; without one they are
		// pinned at the fully sunken look.
		if ( notInteractable ) {
			if ( scrollingTexture != null ) {
				scrollSpeed = 0;
			} else {
				pressedFactor = 1;
				timeSincePressed = 1;
				wasPressed = true;
			}
		}

		Rect rect = GetComponent<RectTransform>().rect;

		float innerScale = 1f;

		Vector3 offsetGoal = Vector3.zero;
		// While selected under TV input the button drifts toward 30% of the input module's
		// movement offset and is lifted with z = 0.1, with both halved while pressed.
		if ( TVOSInputModule.current != null && EventSystem.current.currentSelectedGameObject == gameObject ) {
			offsetGoal = TVOSInputModule.current.uiMovementOffset * 0.3f;
			offsetGoal.z = 0.1f;
			if ( isPressed ) {
				offsetGoal *= 0.5f;
			}
			// Frame-rate independent smoothing: each 1/60 s keeps half of the old offset. The else
			// branch decays the offset to 85% per 1/60 s.
			m_currentOffset = Vector3.Lerp( offsetGoal, m_currentOffset, Mathf.Pow( 0.5f, Game.unscaledDeltaTime * 60.0f ) );
		} else {
			m_currentOffset *= Mathf.Pow( 0.85f, Game.unscaledDeltaTime * 60.0f );
		}
		Vector3 offset = m_currentOffset;

		Vector3 offsetToCamera = offset;
		// A fixed z of 2 keeps the tilt small; an x offset of 0.3 turns the button about 8.5
		// degrees.
		offsetToCamera.z = 2f;
		Quaternion rotationToUser = Quaternion.LookRotation( offsetToCamera );

		// offset.z moves the button that fraction of the way toward the camera (0.1 means 10%),
		// converted to local space; the x and y drift is halved.
		Vector3 toCamera = MainCamera.InstancePos - transform.TransformPoint( rect.center );
		Vector3 offsetDist = transform.InverseTransformVector( toCamera * offset.z );
		offset.z = 0;
		offset *= 0.5f;
		offset += offsetDist;

		// The two caps plus the middle fill the rect. For a 4 x 1.5 rect and a 0.25 border:
		// circleSize = 0.4, middleSize = 4 - 0.5 - 0.6 = 2.9, and the caps sit at x = ±1.45.
		float circleSize = ( rect.size.y - collisionBorder * 2 ) / 2.5f;
		float middleSize = rect.size.x - collisionBorder * 2 - ( 3f ) * 0.5f * circleSize;

		Color mc = mainColor;
		Color bc = borderColor;
		if ( mc.r == 0 && mc.g == 0 && mc.b == 0 ) {
			mc = isDisabled ? glob.disabledButtonColour : glob.defaultButtonColour;
		}
		if ( bc.r == 0 && bc.g == 0 && bc.b == 0 ) {
			bc = isDisabled ? glob.disabledButtonBorderColour : glob.defaultButtonBorderColour;
		}

		if ( TVOSInputModule.current != null ) {
			// InverseLerp(0.05, 0, z) is 1 for an unselected button and 0 once z reaches 0.05.
			// Content takes only this first 12.5% blend, while the border gets the second 20%
			// blend as well.
			bc = Color.Lerp( bc, mc, Mathf.InverseLerp( 0.05f, 0, m_currentOffset.z ) * 0.125f );
		}

		Color baseContentColour = bc;

		if ( TVOSInputModule.current != null ) {
			bc = Color.Lerp( bc, mc, Mathf.InverseLerp( 0.05f, 0, m_currentOffset.z ) * 0.2f );
		}

		// Disabled buttons keep the default border colour whatever the blends above produced.
		if ( isDisabled ) {
			bc = glob.defaultButtonBorderColour;
		}

		bool shouldInvertColour = flashInvertColours && ( Game.unscaledTime % 1f ) >= 0.5f && !notInteractable;
		if ( invertColours ) {
			shouldInvertColour = true;
		}

		// The local notInteractable only means not interactable. The isDisabled property also
		// covers the toggle look.
		if ( scrollingTexture == null && notInteractable ) {//Don't flash disabled buttons
			shouldInvertColour = false;
			bc = Color.Lerp( bc, mc, 0.5f );
			baseContentColour = bc;
		} else if ( pressedFactor > 0 )//Invert while pressed
		  {
			shouldInvertColour = true;
		}

		// Without an inverted texture, inversion swaps the face and border colours, and content
		// follows the new border colour.
		if ( scrollingTextureInverted == null && shouldInvertColour ) {
			Utils.Swap( ref bc, ref mc );
			baseContentColour = bc;
		}

		Vector3 capScale = new Vector3( circleSize, circleSize, zScale );
		Vector3 middleScale = new Vector3( middleSize + 0.001f, circleSize, zScale );

		float zSize = 0f;
		float depth = Mathf.Lerp( 1.0f, 0f, pressedFactor );
		Vector3 mainScale = Vector3.one;

		// The face pieces move by zSize, the border pieces by half of it, and the icon by 0.01
		// less than the face.
		zSize = 0.25f * pressedFactor * zScale;

		// The base transform for every piece: rect centre plus the TV offset, tilted by
		// rotationToUser, in world space.
		Matrix4x4 mtxMain = transform.localToWorldMatrix * Matrix4x4.TRS( new Vector3( rect.center.x, rect.center.y, 0.0f ) + offset, rotationToUser, mainScale );

		float iconOffsetFromEdge = 0;
		float innerIconScale = iconScale;
		float iconDistance = iconDistanceFromEdge;

		// With TV input iconScale is ignored. Above 0.5 the menu icon replaces the icon and its
		// scale ramps over 0.5..1; below 0.5 the own icon ramps over 0.5..0, so the two hand over
		// at 0.5.
		if ( TVOSInputModule.current != null ) {
			if ( TVmenuButtonInAmount > 0.5f ) {
				innerIconScale = Game.GetDistanceForTimeHalfInverted( Mathf.InverseLerp( 0.5f, 1.0f, TVmenuButtonInAmount ) );
				drawnIcon = glob.UIButtonTVOSMenu;
				if ( innerTransform != null ) {
					iconDistance = 1.5f;
				}
			} else {
				innerIconScale = Game.GetDistanceForTimeHalfInverted( Mathf.InverseLerp( 0.5f, 0.0f, TVmenuButtonInAmount ) );
			}
		}

		if ( iconDistance != 0f ) {
			iconOffsetFromEdge = Mathf.Sign( iconDistance ) * rect.size.x * 0.5f - circleSize * iconDistance;
		}
		Matrix4x4 mtxIcon = mtxMain * Matrix4x4.TRS( new Vector3( iconOffsetFromEdge, 0, zSize - 0.01f ), Quaternion.identity, Vector3.Scale( new Vector3( innerIconScale, innerIconScale, 1 ), capScale ) );

		Matrix4x4 mtxMiddle = mtxMain * Matrix4x4.TRS( new Vector3( 0, 0, zSize ), Quaternion.identity, middleScale );

		Matrix4x4 mtxLeft = mtxMain * Matrix4x4.TRS( new Vector3( middleSize * -0.5f, 0, zSize ), Quaternion.identity, capScale );
		Matrix4x4 mtxRight = mtxMain * Matrix4x4.TRS( new Vector3( middleSize * 0.5f, 0, zSize ), Quaternion.identity, capScale );

		Matrix4x4 mtxMiddleBorder = mtxMain * Matrix4x4.TRS( new Vector3( 0, 0, zSize * 0.5f ), Quaternion.identity, middleScale );
		Matrix4x4 mtxLeftBorder = mtxMain * Matrix4x4.TRS( new Vector3( middleSize * -0.5f, 0, zSize * 0.5f ), Quaternion.identity, capScale );
		Matrix4x4 mtxRightBorder = mtxMain * Matrix4x4.TRS( new Vector3( middleSize * 0.5f, 0, zSize * 0.5f ), Quaternion.identity, capScale );

		int layer = gameObject.layer;

		const float canvasMinContentZOffset = 0.25f;
		const float canvasMinBorderZOffset = 0.125f;
		// Content sits behind the face by fixed margins: zSize - 0.375, so -0.375 at rest and
		// -0.125 fully pressed with zScale 1.
		float zPosOfCanvasAndContent = ( zSize - ( canvasMinContentZOffset ) - canvasMinBorderZOffset ) * mainScale.z;

		if ( innerTransform != null && Application.isPlaying ) {
			innerTransform.localScale = Vector3.one * innerScale;
			innerTransform.offsetMin = innerTransformOriginalOffsetMin;
			// Under TV input with menu activation, the right edge pulls in by up to 1.5 units to
			// make room for the menu icon.
			innerTransform.offsetMax = innerTransformOriginalOffsetMax - ( canBeActivatedByMenuButton && TVOSInputModule.current != null ? Vector2.right * 1.5f * Game.GetDistanceForTimeHalfInverted( Mathf.InverseLerp( 0.5f, 1.0f, TVmenuButtonInAmount ) ) : Vector2.zero );
			innerTransform.SetLocalZPosition( zPosOfCanvasAndContent );

			innerTransform.localRotation = rotationToUser;
			innerTransform.localPosition = Utils.RotateAroundPoint( innerTransform.localPosition, rotationToUser, rect.center ) + offset;
		}

		if ( disabledInnerTransform != null && Application.isPlaying ) {
			disabledInnerTransform.localScale = Vector3.one * innerScale;
			disabledInnerTransform.offsetMin = disabledInnerTransformOriginalOffsetMin;
			disabledInnerTransform.offsetMax = disabledInnerTransformOriginalOffsetMax;
			disabledInnerTransform.SetLocalZPosition( zPosOfCanvasAndContent );

			disabledInnerTransform.localRotation = rotationToUser;
			disabledInnerTransform.localPosition = Utils.RotateAroundPoint( disabledInnerTransform.localPosition, rotationToUser, rect.center ) + offset;
		}

		// Only with both transforms present does the button swap which one is active and hide the
		// icon while not interactable.
		if ( innerTransform != null && disabledInnerTransform != null ) {
			innerTransform.gameObject.SetActive( !notInteractable );
			disabledInnerTransform.gameObject.SetActive( notInteractable );

			if ( notInteractable ) {
				drawnIcon = null;
			}
		}
		if ( !dontDraw ) {
			if ( borderPropertyBlock == null ) {
				borderPropertyBlock = new MaterialPropertyBlock();
			}
			if ( mainPropertyBlock == null ) {
				mainPropertyBlock = new MaterialPropertyBlock();
			}
			if ( contentPropertyBlock == null ) {
				contentPropertyBlock = new MaterialPropertyBlock();
			}

			if ( scrollingTexture != null ) {

				if ( scrollingTextureInverted != null && shouldInvertColour ) {

					mainPropertyBlock.SetTexture( "_MainTex", scrollingTextureInverted );
				} else {
					// A flashing button with an inverted texture uses the global flashing border
					// colour during its non-inverted half.
					if ( flashInvertColours && !notInteractable && scrollingTextureInverted != null ) {
						bc = GlobalReferences.Instance.flashingButtonBorderColor;
						baseContentColour = bc;
					}

					mainPropertyBlock.SetTexture( "_MainTex", scrollingTexture );
				}

			} else {
				mainPropertyBlock.SetTexture( "_MainTex", GlobalReferences.Instance.blankTexture );
			}

			borderPropertyBlock.SetColor( "_Color", bc );
			mainPropertyBlock.SetColor( "_Color", mc );
			contentPropertyBlock.SetColor( "_Color", baseContentColour );

			// Scrolling uses scaled Time.time, unlike the rest of this method, and moves x at half
			// the rate of y.
			float offsetX = Time.time * scrollSpeed * 0.5f;
			float offsetY = Time.time * scrollSpeed;
			float capTiling = 0.6f;
			mainPropertyBlock.SetVector( "_MainTex_ST", new Vector4( capTiling, capTiling, offsetX, offsetY ) );

			DrawMesh( layer, true, castShadowOnWorld, glob.UIButtonLeft, mtxLeft, mainPropertyBlock, recieveShadows );

			// Tiling scales with width so texel density matches the caps: 0.6 * 2.9 / 0.4 = 4.35
			// for the example rect. The right cap's offset is shifted by half of that so its
			// texture lines up with the middle.
			float middleTiling = capTiling * middleSize / circleSize;
			mainPropertyBlock.SetVector( "_MainTex_ST", new Vector4( middleTiling, capTiling, offsetX, offsetY ) );
			DrawMesh( layer, true, castShadowOnWorld, glob.UIButtonMiddle, mtxMiddle, mainPropertyBlock, recieveShadows );

			mainPropertyBlock.SetVector( "_MainTex_ST", new Vector4( capTiling, capTiling, offsetX + middleTiling * 0.5f, offsetY ) );
			DrawMesh( layer, true, castShadowOnWorld, glob.UIButtonRight, mtxRight, mainPropertyBlock, recieveShadows );

			// Borders are skipped only for a non-interactable button with a scrolling texture.
			if ( !notInteractable || scrollingTexture == null ) {
				DrawMesh( layer, true, castShadowOnWorld, glob.UIButtonBorderMiddle, mtxMiddleBorder, borderPropertyBlock, recieveShadows );
				DrawMesh( layer, true, castShadowOnWorld, glob.UIButtonBorderLeft, mtxLeftBorder, borderPropertyBlock, recieveShadows );
				DrawMesh( layer, true, castShadowOnWorld, glob.UIButtonBorderRight, mtxRightBorder, borderPropertyBlock, recieveShadows );

			}
			if ( drawnIcon != null ) {
				// The icon is drawn without casting a shadow.
				DrawMesh( layer, false, castShadowOnWorld, drawnIcon, mtxIcon, contentPropertyBlock, recieveShadows );
			}
			if ( fontRenderers != null ) {
				foreach ( FontRenderer fr in fontRenderers ) {
					if ( fr != null ) {
						fr.color = baseContentColour;
					}
				}
			}
			if ( innerImages != null ) {
				foreach ( Image ii in innerImages ) {
					if ( ii != null ) {
						ii.color = baseContentColour;
					}
				}
			}
			if ( meshRenderers != null ) {
				foreach ( MeshRenderer mr in meshRenderers ) {
					if ( mr != null ) {
						mr.SetPropertyBlock( contentPropertyBlock );
					}
				}
			}
		}
	}

	/// <summary>
	/// Shared greyscale tints for Unity Selectable colour blocks; the disabled tint is fully
	/// transparent black.
	/// </summary>
	public static ColorBlock defaultColorBlock = new ColorBlock()
	{
		colorMultiplier = 1.0f,
		disabledColor = Color.white * 0.0f,
		fadeDuration = 0.0f,
		highlightedColor = Color.white * 0.5f,
		normalColor = Color.white * 0.75f,
		pressedColor = Color.white * 1.0f
	};

	/// <summary>
	/// Smoothed TV drift and lift; its z part also drives the move toward the camera and the colour
	/// blends. OnEnable resets it.
	/// </summary>
	Vector3 m_currentOffset;
}
