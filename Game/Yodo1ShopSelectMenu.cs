/*
 * Drives a horizontally scrolling shop carousel of in-app purchase offers whose entries come from
 * the Yodo1ShopPropertyLiveOPS singleton. SortIapOrder builds shopResortOrder, which maps each
 * carousel position to an offer index, and every later lookup goes through that map. Update runs
 * each frame: it slides the UI in and out with Game.Instance.shopSelectMenuAmount, turns drag, tap
 * and coasting input into listPosition, and steps currentSelectedShop when listPosition passes
 * half a slot. AdjustPreviewObjects then shifts or rebuilds the three 3D previews around the
 * selection, and Update places them and fills in the price, title, description and purchase state.
 * AcceptPressed buys the selected offer and BackPressed returns to the state saved by
 * RecordBackState.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Valdedor.LiveOps.Entity;

public class Yodo1ShopSelectMenu : MonoBehaviour
{
	private const int MaxShopPreviews = 3;
	/// <summary>
	/// Holds up to three preview slots for positions currentSelectedShop-1, currentSelectedShop and
	/// currentSelectedShop+1, in that order; out-of-range positions hold a placeholder whose shop
	/// is null.
	/// </summary>
	private List<Yodo1ShopPreviewInfo> previewObjects = new List<Yodo1ShopPreviewInfo>(MaxShopPreviews);
	/// <summary>
	/// Menu state that BackPressed restores; it is only set through RecordBackState.
	/// </summary>
	private MenuState backState;
	public RectTransform canvas; // This canvas only comes into view when this menu is selected
	public RectTransform buttonCanvasOffset;
	public RectTransform coinCanvasOffset;
	public RectTransform countCanvasOffset;
	public RectTransform boardCanvasOffset;
	public Vector3 cameraOffset;
	/// <summary>
	/// Offer index to focus the next time the menu opens; Update resets it to 0 after using it.
	/// </summary>
	[NonSerialized] public int overrideIndex = -1;
	public MeshButton acceptButton;
	public AudioClip purchaseSound;
	public float purchaseSoundVol = 1f;
	public Transform leftArrowPos;
	public Transform rightArrowPos;
	public CharacterTurnTable.ArrowState leftSetArrowState = new CharacterTurnTable.ArrowState();
	public CharacterTurnTable.ArrowState rightSetArrowState = new CharacterTurnTable.ArrowState();
	public FontRenderer priceText;
	public FontRenderer shopTitle;
	public FontRenderer shopDesc;
	public FontRenderer limitShopDesc;
	public FontRenderer event_name;
	public static bool showFirstAffordable = false;
	bool selectIndexFromSlice = true;
	int firstAffordableIndex = -1;
	public GameObject boardObj;
	public Transform badgePos;
	public GameObject singleObj;
	public GameObject doubleObj;
	public GameObject tripleObj;

	/// <summary>
	/// Last valid carousel position, taken from the current offer count; it is -1 when there are no
	/// offers.
	/// </summary>
	public int maxScrollIndex { get { return Yodo1Singleton<Yodo1ShopPropertyLiveOPS>.Instance.GetIapInfos().Length - 1;} }
	public int currentSelectedShop { get; private set; }
	public int lastSelectedShop { get; private set; }
	/// <summary>
	/// Maps carousel position to offer index, e.g. shopResortOrder[0] is the offer shown first. It
	/// is built by SortIapOrder and must exist before Update shows the menu.
	/// </summary>
	private int[] shopResortOrder;

	// DOCS: Public Variables
	public Transform shopView;
	public float m_distanceBetweenShop; // The distance between shops in view space (where 1.0f is the same screen width)
	/// <summary>
	/// Shop spacing widened for screens wider than tall, e.g. aspect 1.5 with m_distanceBetweenShop
	/// 4 gives 6; narrower screens keep the base value.
	/// </summary>
	public float distanceBetweenShop { get { return Mathf.Max(1f, Game.aspectRatio) * m_distanceBetweenShop; } }
	public float listPosition { get; private set; } // The shop currently in focus, in view space (where 1.0f is how far the shops are apart)
	public float backingZ;

	// DOCS: Private Data
	private bool inputWasOn = false;
	private bool inputTaken = false;
	private Vector3 startTouchPos;
	/// <summary>
	/// Snapshot of listPosition when a drag is claimed, so the drag offset is applied to it rather
	/// than accumulating.
	/// </summary>
	private float listPositionWhenTouchingStarted;
	/// <summary>
	/// Whether the last release ended a drag; a new touch may then grab the still-coasting list at
	/// once.
	/// </summary>
	private bool lastMoveWasFromDrag;
	/// <summary>
	/// Total pointer travel in viewport units since the touch began, used to tell a drag from a
	/// tap.
	/// </summary>
	private float totalMouseMoveDistance;
	private Vector3 previousMousePosition;
	/// <summary>
	/// Scroll speed in shops per 1/120 s tick, negative when listPosition is falling.
	/// </summary>
	private float velocity;
	/// <summary>
	/// The last four drag velocity samples, averaged so a single jerky frame does not set the fling
	/// speed.
	/// </summary>
	private float[] velocities = new float[4];
	public float minVelocityThreshold = 0.2f;
	public const float e = 2.7182817f; // The closest float approximation to Euler's number
	/// <summary>
	/// Natural log of the 0.95 per-tick friction, about -0.0513. Dividing a velocity by it gives
	/// how far the list will still coast: total travel is -velocity/frictionLog.
	/// </summary>
	private static float frictionLog = Mathf.Log(0.95f);
	/// <summary>
	/// Scales a per-1/60 s friction factor to this frame's length, e.g. 0.9 at 30 fps becomes 0.9^2
	/// = 0.81.
	/// </summary>
	private static float GetFrictionForDt(float friction) { return Mathf.Pow(friction, Time.deltaTime * 60.0f); }
	/// <summary>
	/// Drives the accept button's colour flashing; see shouldFlashShop.
	/// </summary>
	private float flashShopTimer = 0.0f;
	/// <summary>
	/// Set to 1 while the menu is hidden; while negative, Update counts it up to 0 and then
	/// switches to character select. It also caps how far the button canvas slides in.
	/// </summary>
	private float delayForZoomOut = 1f;

	public Vector3 desiredCameraPosition { get { return CharacterTurnTable.Instance.desiredCameraPosition+cameraOffset; } }
	public Vector3 desiredCameraLookat { get { return CharacterTurnTable.Instance.desiredCameraLookat+cameraOffset; } }
	/// <summary>
	/// Flashes in a one-second cycle, on for the first half. Update resets the timer to 0.9 while
	/// the list moves, so the flashing starts 0.1 s after the list settles.
	/// </summary>
	public bool shouldFlashShop { get { return (flashShopTimer % 1f) <= 0.5f; } }

	public void SortShopOrder()
	{
		// Disposes the singleton's state before the offers are read again for sorting.
		Yodo1Singleton<Yodo1ShopPropertyLiveOPS>.Instance.Dispose();
		SortIapOrder();
		currentSelectedShop = 0;
		// A count of MaxShopPreviews removes every existing preview before rebuilding from
		// position 0.
		AdjustPreviewObjects( MaxShopPreviews );
	}

	/// <summary>
	/// Rebuilds shopResortOrder with every offer that is not purchased first, in its original
	/// order, followed by the purchased offers in their original order. For example, offers [A
	/// bought, B, C bought, D] give [1, 3, 0, 2].
	/// </summary>
	void SortIapOrder()
	{
		List<int> lockedList = new List<int>();
		List<int> unlockedList = new List<int>();
		List<int> purchasedList = new List<int>();

		int count = Yodo1Singleton<Yodo1ShopPropertyLiveOPS>.Instance.GetIapInfos().Length;
		shopResortOrder = new int[count];

		for( int i = 0; i < count; i++ )
		{
			Yodo1ShopInfoBase info = Yodo1Singleton<Yodo1ShopPropertyLiveOPS>.Instance.GetIapInfos()[i];
			if( info.IsPurchased() )
			{
				purchasedList.Add( i );
			}
			else
			{
				lockedList.Add( i );
			}
		}

		unlockedList.CopyTo( shopResortOrder, 0 );
		lockedList.CopyTo( shopResortOrder, unlockedList.Count );
		purchasedList.CopyTo( shopResortOrder, unlockedList.Count + lockedList.Count );

		firstAffordableIndex = 0;
	}

	public void Awake()
	{
		// Makes sure the accept button carries a Yodo1ShopSelectable component before any frame
		// runs.
		Utils.GetOrCreateComponent<Yodo1ShopSelectable>( acceptButton.transform );
	}

	/// <summary>
	/// Runs the whole menu each frame in a fixed order: UI slide, input, scroll physics, selection
	/// stepping, preview placement, then text and button state. Selection stepping must come after
	/// the physics so that listPosition is re-centred before the previews are placed from it.
	/// </summary>
	public void Update()
	{
		float facadeT;

		// (Update) move the buttons up into view
		facadeT = Mathf.InverseLerp( 0.25f, 1.0f, Mathf.Min( Game.Instance.shopSelectMenuAmount, Mathf.Abs( delayForZoomOut ) ) );
		buttonCanvasOffset.anchorMin = new Vector2( 0.0f, Game.GetDistanceForTimeHalfInverted( facadeT ) - 1.0f );
		buttonCanvasOffset.anchorMax = new Vector2( 1.0f, Game.GetDistanceForTimeHalfInverted( facadeT ) );


		boardCanvasOffset.anchorMin = new Vector2( 0.0f, Game.GetDistanceForTimeHalfInverted( facadeT ) + 1 );
		boardCanvasOffset.anchorMax = new Vector2( 1.0f, Game.GetDistanceForTimeHalfInverted( facadeT ) );

		facadeT = Mathf.InverseLerp( 0.25f, 1.0f, Game.Instance.shopSelectMenuAmount );
		// The canvas is off while the menu amount is at or below 0.25, because InverseLerp clamps
		// that range to 0.
		canvas.gameObject.SetActive( facadeT > 0);

		float reverseT = Game.GetDistanceForTimeHalfInverted( facadeT );
		float moveT = 1.0f - reverseT;

		// At moveT 0 the coin and count panels sit at (±0, -0.75). At moveT 1 they move to (4.5,
		// 1.5) and (-4.5, 1.5).
		coinCanvasOffset.anchoredPosition = new Vector2(moveT * 4.5f, -0.75f + moveT * 2.25f);
		countCanvasOffset.anchoredPosition = new Vector2(moveT * -4.5f, -0.75f + moveT * 2.25f);

		if( facadeT == 0 )
		{
			delayForZoomOut = 1f;
		}
		else
		if( delayForZoomOut < 0f )
		{
			delayForZoomOut += Game.unscaledDeltaTime*2f;

			if( delayForZoomOut >= 0f )
			{
				Game.Instance.IsInCharacterSelect = true;
				delayForZoomOut = 0f;
			}
		}

		// Input and flashing only run when the menu is fully in, i.e. facadeT is exactly 1.
		bool showShop = facadeT == 1.0f;
		// (Update) receive mouse input if relevant
		Vector3 mousePosition = Input.mousePosition;
		// Converts the pointer to viewport coordinates in [0, 1), which later tests split into
		// left quarter, right quarter and middle.
		mousePosition.x = Mathf.Clamp( mousePosition.x, 0, Screen.width-1 ) / Screen.width;
		mousePosition.y = Mathf.Clamp( mousePosition.y, 0, Screen.height-1 ) / Screen.height;
		Vector3 localMousePos = Vector3.zero;
		bool inputIsOn = Game.Instance.IsInputHeld && Game.Instance.IsInYodo1ShopSelect && showShop;
		if( inputIsOn )
		{
			Vector3 positiveXAxis = Vector3.left;
			Vector3 positiveZAxis = Vector3.forward;
			Plane uiPlane = new Plane();
			// Pointer picking uses a plane facing along +Z through shopView, so a hit point's x
			// can be read directly.
			uiPlane.SetNormalAndPosition( Vector3.forward, shopView.position );

			Ray pickRay = UnityEngine.Camera.main.ViewportPointToRay( new Vector3( mousePosition.x, mousePosition.y, 0.0f ) );
			float distance = 0.0f;
			if( uiPlane.Raycast( pickRay, out distance ) )
			{
				localMousePos = pickRay.GetPoint( distance );
				// Negates x and divides it by the shop spacing, so one unit of localMousePos.x
				// equals one carousel slot in the same direction as listPosition.
				localMousePos.x = -localMousePos.x / distanceBetweenShop;
			}
		}

		// (Update) accept mouse dragging input, or update the list position
		bool inputOn = inputIsOn && !inputWasOn;
		bool inputOff = !inputIsOn && inputWasOn;
		inputWasOn = inputIsOn;
		if( inputOn )
		{
			startTouchPos = localMousePos;
			totalMouseMoveDistance = 0.0f;
			previousMousePosition = mousePosition;
		}
		if( inputIsOn )
		{
			totalMouseMoveDistance += (mousePosition - previousMousePosition).magnitude;
			previousMousePosition = mousePosition;
			if( !inputTaken )
			{
				// Claims the touch as a drag after the pointer has moved more than 1/32 of the
				// screen. A fresh touch also claims it if the list is still coasting from a drag
				// with more than 1/80 of a slot left to travel. Claiming clears the velocity
				// history and snapshots listPosition.
				if( totalMouseMoveDistance > (0.5f / 16.0f) || (inputOn && lastMoveWasFromDrag && Utils.Abs(velocity * (1.0f/frictionLog)) > (1.0f / 80.0f)) )
				{
					velocity = 0.0f;
					for( int i = 0; i < velocities.Length; i++ )
					{
						velocities[i] = 0.0f;
					}
					listPositionWhenTouchingStarted = listPosition;
					inputTaken = true;
				}
			}
		}
		// The physics steps in ticks of 1/120 s, so at 60 fps dt is 2.
		float dt = Time.deltaTime * 120.0f;
		if( inputIsOn && inputTaken )
		{
			float prevPos = listPosition;
			// Moves listPosition 40% of the way per tick toward the snapshot plus the pointer
			// offset, which smooths the finger's motion.
			listPosition = Mathf.Lerp( listPositionWhenTouchingStarted + (startTouchPos.x - localMousePos.x), listPosition, Mathf.Pow( 0.6f, dt ) );
			velocity = ((listPosition - prevPos) / dt);

			velocities[0] = velocity;
			// Shifts the samples along while adding the previous three to the current one, then
			// divides by four: a moving average of the last four samples.
			for( int i = velocities.Length-1; i >= 1; i-- )
			{
				velocity += velocities[i];
				velocities[i] = velocities[i-1];
			}
			velocity /= velocities.Length;
		}
		else
		{
			if( inputOff )
			{
				// Predicts where coasting would stop. Because frictionLog is negative, the list
				// travels velocity/|frictionLog| further.
				float projectPosition = listPosition-velocity*(1.0f/frictionLog);
				int target = Mathf.RoundToInt( projectPosition );

				// If the velocity was fast enough, but nothing would be selected, select the previous or next option.
				if( inputTaken && target == 0 && Mathf.Abs(velocity) > (minVelocityThreshold / Mathf.Max(1f, Game.aspectRatio)) )
					target = (int)Mathf.Sign(velocity);
				// A release without a drag is a tap: a tap in the right quarter moves one slot
				// forward and one in the left quarter moves one slot back.
				lastMoveWasFromDrag = inputTaken;
				if( inputTaken )
					inputTaken = false;
				else if( previousMousePosition.x > 0.75f )
					target++;
				else if( previousMousePosition.x < 0.25f )
					target--;
				// Picks the velocity whose coasting ends exactly on target. For example,
				// listPosition 0.3 and target 0 give velocity 0.3 × -0.0513 ≈ -0.0154, which
				// coasts -0.3.
				velocity = ((listPosition-target) * frictionLog);
			}

			// Integrates the exponential decay exactly over dt, so the coasting distance does not
			// depend on the frame rate: the list travels velocity × (e^(k·dt) − 1)/k, and the
			// velocity is then multiplied by e^(k·dt).
			listPosition += (velocity * (Mathf.Pow(e, frictionLog*dt) / frictionLog - (1f/frictionLog)));
			velocity *= Mathf.Pow(e, frictionLog*dt);

			if( Utils.IsAbout( velocity, 0, 0.001f) )
			{
				// Once the list has almost stopped, eases any leftover offset toward 0 by 0.9 per
				// 1/60 s so it centres on the slot.
				listPosition *= GetFrictionForDt( 0.9f );
			}
		}

		int listPositionDiff = Utils.RoundToInt(listPosition);
		// On the first frame the menu becomes visible, picks the starting offer. When
		// showFirstAffordable is set, it picks the carousel position of the fixed product id,
		// which is 0 if that product is absent. Otherwise it finds where overrideIndex landed
		// after sorting. A count of ±MaxShopPreviews rebuilds all three previews, and the flag
		// re-arms once the menu is fully hidden.
		if( selectIndexFromSlice && facadeT > 0 )
		{
			listPositionDiff = 0;
			if( showFirstAffordable )
			{
				currentSelectedShop = GetIapIndexForList("iap_gifts_newer");
				showFirstAffordable = false;
			}
			else
			{
				int idx = (overrideIndex>0)?overrideIndex:0;
				currentSelectedShop = System.Array.FindIndex( shopResortOrder, (int b) => b == idx );
			}
			overrideIndex = 0;
			AdjustPreviewObjects( currentSelectedShop == 0 ? -MaxShopPreviews : MaxShopPreviews );
			selectIndexFromSlice = false;
		}
		else
		{
			selectIndexFromSlice = facadeT <= 0;
		}

		// Steps the selection whenever listPosition rounds past ±0.5 and re-centres it. For
		// example, 0.6 at shop 2 becomes shop 3 with listPosition -0.4. At either end the clamp
		// leaves the step at 0, so listPosition is held to ±0.5 and the velocity is halved.
		if( listPositionDiff != 0 )
		{
			int prevSelectedShop = currentSelectedShop;
			currentSelectedShop = Mathf.Clamp( currentSelectedShop+listPositionDiff, 0, maxScrollIndex );
			listPositionDiff = currentSelectedShop - prevSelectedShop;

			listPosition -= listPositionDiff;
			listPositionWhenTouchingStarted -= listPositionDiff;
			listPosition = Mathf.Clamp( listPosition, -0.5f, 0.5f );
			if( listPositionDiff == 0 )
			{
				velocity *= 0.5f;
			}
			else
			{
				AdjustPreviewObjects( listPositionDiff );
				Utils.PlayUI( Game.Instance.characterTurnTable.tickSound, 0.75f );
			}
		}

		if( Utils.IsAbout( listPosition, 0, 0.001f ) && showShop )
		{
			flashShopTimer += Game.unscaledDeltaTime;
		}
		else
		{
			flashShopTimer = 0.9f;
		}

		if( Game.Instance.shopSelectMenuAmount > 0.0f )
		{
			// (Update) adjust the current visible shops to the correct position
			for( int i = 0; i < previewObjects.Count; i++ )
			{
				Yodo1ShopPreviewInfo info = previewObjects[i];
				if( info.shop == null )
					continue;

				BodySlice body = CharacterTurnTable.Instance.GetSelectedSlice(CharacterSlice.Type.Body) as BodySlice;
				if( body != null )
				{
					Transform badgeAnchor = body.FindBadge();
					if( badgeAnchor != null )
					{
						Vector3 pos = Vector3.zero;
						Quaternion rot = Quaternion.Euler(shopView.localEulerAngles.x, 0, shopView.localEulerAngles.z);
						Vector3 scale = Vector3.one;

						// Slots 0, 1 and 2 map to offsets -1, 0 and +1 from the centred shop.
						int slotOffset = i-1;
						Layers.Layer layer = Layers.Default;
						Vector3 scaledPosition = shopView.position+Vector3.right * (listPosition-slotOffset)*distanceBetweenShop;

						// A preview marked to scale in on the body sits on the body's badge anchor
						// on the Player layer, and it shrinks as the menu comes in.
						if( info.scaleInOnBody )
						{
							layer = Layers.Player;
							pos = badgeAnchor.position;
							rot = badgeAnchor.rotation;
							scale *= Game.GetDistanceForTimeHalfInverted( 1.0f-facadeT );
						}
						else if( slotOffset == 0 && !info.slideOffWithMenu )
						{
							// The centre preview flies from the badge anchor to its carousel spot
							// as reverseT rises, and it stays on the Player layer while almost
							// fully at the badge.
							pos = Vector3.Lerp( badgeAnchor.position, scaledPosition, reverseT );
							rot = Quaternion.Slerp( badgeAnchor.rotation, rot, reverseT );
							if( reverseT < 0.01f )
							{
								layer = Layers.Player;
							}
						}
						else
						{
							pos = scaledPosition;
							pos.y -= 3 * (1.0f - reverseT);
						}

						// The side slots are parked at fixed world x ±10, so only the centre
						// preview follows listPosition horizontally.
						if( i == 0 )
						{
							pos.x = 10f;
						}
						else if( i == 2 )
						{
							pos.x = -10f;
						}
						layer.ApplyToObject( info.shop, true );
						info.shop.transform.position = pos;
						info.shop.transform.rotation = rot;

						scale *= 0.6f;
						info.shop.transform.localScale = scale;
					}
				}
			}

			// (Update) display the cost and description
			bool showPriceStuff = facadeT > 0.0f;
			// Keeps the price and text visible while another selection menu is at least 0.75 in,
			// even after leaving this shop.
			if( !Game.Instance.IsInYodo1ShopSelect && Game.Instance.anySelectionMenuInAmount < 0.75f )
			{
				showPriceStuff = false;
			}
			if( showPriceStuff )
			{
				Yodo1ShopInfoBase info = GetYodo1ShopInfo( shopResortOrder[currentSelectedShop] );

				string priceDisplay = info.GetPriceDisplay();
				// An offer with no price text shows the shop icon on the accept button instead of
				// a price.
				if( Utils.IsNullOrEmpty( priceDisplay ) )
				{
					priceText.gameObject.SetActive( false );
					acceptButton.icon = GlobalReferences.Instance.UIButtonShopIcon;
				}
				else
				{
					acceptButton.icon = null;
					priceText.gameObject.SetActive( true );
					priceText.SetActualText( priceDisplay );
				}
				shopTitle.SetActualText( info.title );
				if ( Utils.IsNotNullOrEmpty( info.eventName ) ) 
				{
					event_name.transform.parent.gameObject.SetActive(true);
					event_name.SetActualText( info.eventName );
				} else {
					event_name.transform.parent.gameObject.SetActive(false);
				}

				shopDesc.gameObject.SetActive( true );
				shopDesc.SetActualText( info.description );
                if( info.HasBadge() )
                {
                    boardObj.SetActive( true );
                }
                else
                {
                    boardObj.SetActive( false );
                }

                // Only one extra line is shown, checked in order: the timed-gift limit while its
                // cooldown is running, the revive count for capsule products, then the remaining
                // revive time for potion products.
                if( Game.Instance.yodo1Control.isExclusionLimitCharacterName( info.productId ) 
					&& Game.Instance.yodo1Control.showNewYearCooldownTime.TotalMilliseconds > 0 )
                {
                    limitShopDesc.gameObject.SetActive(true);
					limitShopDesc.SetActualText(string.Format(Strings.Yodo1TextIapGiftLimitTime.Translation, FormattedTimeString(Game.Instance.yodo1Control.showNewYearCooldownTime)));
                }
                else if (info.productId.Contains("capsule") && Yodo1UIManager.Instance.Yodo1ReviveCount.Value > 0)
                {
                    limitShopDesc.gameObject.SetActive(true);
                    limitShopDesc.SetActualText(string.Format(Strings.Yodo1TextReviveCountContent.Translation, Yodo1UIManager.Instance.Yodo1ReviveCount.Value));
                }
                else if (info.productId.Contains("potion") && !Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed && Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenSet)
                {
                    limitShopDesc.gameObject.SetActive(true);
					limitShopDesc.SetActualText(string.Format(Strings.Yodo1TextReviveTime.Translation, FormattedTimeString(Yodo1UIManager.Instance.Yodo1ReviveTime.TimeUntil)));
                }
                else
                {
                    limitShopDesc.gameObject.SetActive(false);
                }

				// Only an offer that is neither locked nor purchased can be bought. Locked offers
				// show their locked text, and purchased ones replace the price with a fixed label.
				bool canPurchase = false;
				if( info.IsLocked() )
				{
                    shopDesc.gameObject.SetActive(true);
					shopDesc.SetActualText( info.locked );
					canPurchase = false;
					acceptButton.invertColours = false;
				}
				else if( info.IsPurchased() )
				{
					canPurchase = false;
					acceptButton.invertColours = false;
                    priceText.SetActualText("已购买");
                    limitShopDesc.gameObject.SetActive(false);
				}
				else
				{
					canPurchase = true;
					acceptButton.invertColours = shouldFlashShop;
				}
				acceptButton.interactable = canPurchase;

				// An arrow lights up while the pointer is held on its edge quarter without
				// dragging. Its sixth argument is true at its end of the list.
				leftSetArrowState.UpdateAndDrawArrow( leftArrowPos.position, inputIsOn && !inputTaken && mousePosition.x < 0.25f, true, true, CharacterTurnTable.Instance.setArrowScale, currentSelectedShop == 0, false );
				rightSetArrowState.UpdateAndDrawArrow( rightArrowPos.position, inputIsOn && !inputTaken && mousePosition.x > 0.75f, false, true, CharacterTurnTable.Instance.setArrowScale, currentSelectedShop == maxScrollIndex, false );
			}
		}
		else
		{
			// Once the menu amount reaches 0, destroys every preview so none are left in the
			// scene.
			while( previewObjects.Count > 0 )
			{
				previewObjects[0].Clear();
				previewObjects.RemoveAt(0);
			}
		}
		if( lastSelectedShop != currentSelectedShop )
		{
			lastSelectedShop = currentSelectedShop;
		}
	}

	/// <summary>
	/// The index the list will come to rest on if left coasting, found from the same stopping
	/// prediction and clamped to the valid range.
	/// </summary>
	public int willLandAtIndex { get { return Mathf.Clamp(currentSelectedShop + Mathf.RoundToInt( listPosition-velocity*(1.0f/frictionLog) ), 0, maxScrollIndex); } }

	public void RecordBackState( MenuState state )
	{
		backState = state;
	}

	public void BackPressed()
	{
		Game.Instance.SetIsInState( backState, true );
		Game.Instance.worldSelectMenu.refreshNoviceButton();
	}

	public void AcceptPressed()
	{
		// Maps the carousel position back to the offer index before purchasing.
		int idx = shopResortOrder[currentSelectedShop];
		Yodo1ShopInfoBase info = GetYodo1ShopInfo( idx );
		info.Purchase();
	}

	/// <summary>
	/// Scrolls by setting the velocity so coasting ends the required number of slots away. For
	/// example, with currentSelectedShop 1, selection 3 and listPosition 0, velocity is -2 ×
	/// frictionLog, which coasts +2. The selection step logic then moves through each slot.
	/// </summary>
	public void ScrollToSelectionIndex( int selection )
	{
		int potentialDifference = selection - currentSelectedShop;

		lastMoveWasFromDrag = false;
		// Releasing any claimed drag makes Update use the coasting branch on the next frame, so
		// the new velocity takes effect.
		inputTaken = false;
		velocity = (listPosition-potentialDifference) * frictionLog;
	}

	/// <summary>
	/// A positive change means the selection moved forward. It drops that many previews from the
	/// front and appends the missing right-hand slots for currentSelectedShop+i-1. A negative
	/// change drops from the back and inserts the missing slots at the front. For example, moving
	/// forward one to shop 5 turns [3,4,5] into [4,5] plus 6.
	/// </summary>
	void AdjustPreviewObjects( int change )
	{
		if( change > 0 )
		{
			for( ; change != 0 && previewObjects.Count > 0; change-- )
			{
				previewObjects[0].Clear();
				previewObjects.RemoveAt(0);
			}

			// put the option to the right
			for( int i = 0; i < MaxShopPreviews; i++ )
			{
				if( previewObjects.Count > i )
				{
					continue;
				}
				previewObjects.Add( CreateShopPreview( currentSelectedShop+(i-1) ) );
			}
		}
		else
		{
			for( ; change != 0 && previewObjects.Count > 0; change++ )
			{
				previewObjects[previewObjects.Count-1].Clear();
				previewObjects.RemoveAt(previewObjects.Count-1);
			}

			// put the option to the left
			for( int i = MaxShopPreviews - 1; i >= 0; i-- )
			{
				// Fills from the right-most missing slot leftward. With two previews left only i =
				// 0 passes, which inserts shop current-1; from empty it inserts current+1, then
				// current, then current-1.
				if( previewObjects.Count > MaxShopPreviews - 1 - i  )
				{
					continue;
				}
				previewObjects.Insert( 0, CreateShopPreview( currentSelectedShop+(i-1) ) );
			}
		}
	}

	Yodo1ShopPreviewInfo CreateShopPreview( int position )
	{
		// Out-of-range positions get an empty placeholder so that the slots stay aligned with
		// offsets -1, 0 and +1; Update skips them because their shop is null.
		if( position >= 0 && position <= maxScrollIndex )
		{
			return CreateShopPreview( GetYodo1ShopInfo( shopResortOrder[position] ) );
		}
		return new Yodo1ShopPreviewInfo
			{
				shop = null,
				trackers = new List<Yodo1ShopMaterialTracker>(),
			};
	}

	Yodo1ShopPreviewInfo CreateShopPreview( Yodo1ShopInfoBase info )
	{
		Yodo1ShopPreviewInfo shopPreview = new Yodo1ShopPreviewInfo
			{
				shop = null,
				trackers = new List<Yodo1ShopMaterialTracker>()
			};
		shopPreview.info = info;
		if( shopPreview.info.prefab != null )
		{
			shopPreview.shop = UnityEngine.Object.Instantiate( shopPreview.info.prefab, null ) as GameObject;
			// Removes the "(Clone)" suffix that Instantiate adds and appends the current tick
			// count, which gives each preview a distinct name.
			shopPreview.shop.name = shopPreview.shop.name.Substring(0, shopPreview.shop.name.Length - "(Clone)".Length) + DateTime.Now.Ticks;
			shopPreview.shop.transform.SetParent(Game.Instance.rootTransform);

            Yodo1ShopPrefabInfo prefabInfo = shopPreview.shop.GetComponent<Yodo1ShopPrefabInfo>();
			if( prefabInfo != null )
			{
				int giftCount = 0;
				int badgeCount = 0;
                string characterId = string.Empty;

				// Reward ids are split on '_' and their second part is used. Clothes rewards fill
				// character slots in order by gift type: one slot for single, left and right for
				// double, and left, right and front for triple. Medal rewards fill the front, left
				// and right badge spots in order, and any further rewards are ignored.
				foreach ( Yodo1ShopRewardInfo item in shopPreview.info.rewardInfos ) 
				{
					if ( item.rewardTypeStr.Equals("Clothes") )
					{
						characterId = item.rewardId.Split('_')[1];
						// The character lookup key is "c_" plus the reward's id part, in lower
						// case.
						string productId = "c_" + characterId;

                        // Every clothes reward in a single gift writes the same characterPos slot.
                        if( shopPreview.info.giftType == LiveOpsPackageData.GITFTYPE.T_single )
                        {
                            Yodo1ShopIAPItme single = shopPreview.shop.transform.Find("characterPos").GetComponent<Yodo1ShopIAPItme>();
                            single.characterToCreate = CharacterProperties.GetCharacterProperties(productId.ToLower());
                        }
                        else if (shopPreview.info.giftType == LiveOpsPackageData.GITFTYPE.T_double)
                        {
                            // left
                            if ( giftCount == 0 )
                            {
                                Yodo1ShopIAPItme left = shopPreview.shop.transform.Find("Left").GetComponent<Yodo1ShopIAPItme>();
                                left.characterToCreate = CharacterProperties.GetCharacterProperties(productId.ToLower());
                            }
                            // right
                            else if ( giftCount == 1 )
                            {
                                Yodo1ShopIAPItme right = shopPreview.shop.transform.Find("Right").GetComponent<Yodo1ShopIAPItme>();
                                right.characterToCreate = CharacterProperties.GetCharacterProperties(productId.ToLower());
                            }
                        }
                        else if (shopPreview.info.giftType == LiveOpsPackageData.GITFTYPE.T_triple)
                        {
                            // left
                            if ( giftCount == 0 )
                            {
                                Yodo1ShopIAPItme left = shopPreview.shop.transform.Find("Left").GetComponent<Yodo1ShopIAPItme>();
                                left.characterToCreate = CharacterProperties.GetCharacterProperties(productId.ToLower());
                            }
                            // right
                            else if ( giftCount == 1 )
                            {
                                Yodo1ShopIAPItme right = shopPreview.shop.transform.Find("Right").GetComponent<Yodo1ShopIAPItme>();
                                right.characterToCreate = CharacterProperties.GetCharacterProperties(productId.ToLower());
                            }
                            // infront
                            else if ( giftCount == 2 )
                            {
                                Yodo1ShopIAPItme infront = shopPreview.shop.transform.Find("InFront").GetComponent<Yodo1ShopIAPItme>();
                                infront.characterToCreate = CharacterProperties.GetCharacterProperties(productId.ToLower());
                            }
                        }
						giftCount ++;
					}
					else if ( item.rewardTypeStr.Equals("Medal") )
					{
						string badgeId = item.rewardId.Split('_')[1];

						if ( badgeCount == 0 )
						{
                            prefabInfo.badgeFront.SetActive( true );
							shopPreview.info.CreateBadge( badgeId, prefabInfo.badgeFront.transform );
						}
						//left
						else if ( badgeCount == 1 )
						{
                            prefabInfo.badgeLeft.SetActive( true );
							shopPreview.info.CreateBadge( badgeId, prefabInfo.badgeLeft.transform );
						}
						//right
						else if ( badgeCount == 2 )
						{
                            prefabInfo.badgeRight.SetActive( true );
							shopPreview.info.CreateBadge( badgeId, prefabInfo.badgeRight.transform );
						}

						badgeCount ++;
					}
				}

                if( prefabInfo.badgePos != null )
                {
                    prefabInfo.badgePos.SetActive( shopPreview.info.isShowBadge );
                }
				if( prefabInfo.item_revive != null )
				{
					prefabInfo.item_revive.SetActive( shopPreview.info.isShowDesk );
				}
				if( prefabInfo.chest != null )
				{
					prefabInfo.chest.SetActive( shopPreview.info.isShowChest );
				}
			}

			// Moves the preview onto the UI layer; Update later sets each preview's layer again
			// every frame while it is placed.
			Layers.UI.ApplyToObject( shopPreview.shop, true );

			MeshRenderer[] meshes = shopPreview.shop.GetComponentsInChildren<MeshRenderer>();
			foreach( MeshRenderer mesh in meshes )
			{
				// Stores each renderer's materials. Offers that are not purchased also get grey
				// versions in alternate; purchased offers leave alternate entries null.
				Yodo1ShopMaterialTracker tracker = new Yodo1ShopMaterialTracker
					{
						mesh = mesh,
						materials = mesh.materials,
						alternate = new Material[mesh.materials.Length],
					};
				if( !shopPreview.info.IsPurchased() )
				{
					for( int i = 0; i < tracker.materials.Length; i++ )
					{
						tracker.alternate[i] = CharacterSlice.GetGreyVersionOfMaterial(tracker.materials[i]);
					}
				}
				shopPreview.trackers.Add(tracker);
			}
		}
		return shopPreview;
	}

    Yodo1ShopInfoBase GetYodo1ShopInfo( int idx )
	{
		return Yodo1Singleton<Yodo1ShopPropertyLiveOPS>.Instance.GetIapInfos()[idx];
	}

    /// <summary>
    /// Returns the carousel position, not the offer index, of the first offer with this product id,
    /// or 0 when none matches.
    /// </summary>
    int GetIapIndexForList( string productId )
    {
        for(int i = 0; i < shopResortOrder.Length; i++)
        {
            Yodo1ShopInfoBase info = GetYodo1ShopInfo( shopResortOrder[i] );
            if( info != null )
            {
                if( info.productId.Equals( productId ) )
                {
                    return i;
                }
            }
        }

        return 0;
    }

	public void ShowShop()
	{
		Game.Instance.IsInYodo1ShopSelect = true;
		MainCamera.Instance.cullingMask = 0 << Layers.Player.Index;

		string analyticsKeys = Yodo1CurrentAnalytics.Yodo1Swrve_IAP;
		Dictionary<string, string> dic = new Dictionary<string, string>();
		// Records the menu state the shop was opened from as the event's entry value.
		dic.Add("Entry", Game.Instance.menuState.ToString());
		Yodo1CurrentAnalytics.customEvent(analyticsKeys, dic);
	}

    #region yodo1Codes
    //复活Button
    public void yodo1StartReviveButton()
    {
        // Uses a timed revive while its time has not passed. Otherwise it spends one counted
        // revive if any remain. Each path logs its own analytics, and the purchase flag is cleared
        // in every case.
        if (!Yodo1UIManager.Instance.Yodo1ReviveTime.HasBeenPassed)
        {
            BiPed.Instance.StartRevive();
            Yodo1UIManager.Instance.updateYodo1ReviveButton(false);

            if (Yodo1UIManager.Instance.isPurchaseing)
            {
                string analyticsKeys = Yodo1CurrentAnalytics.Yodo1Swrve_IAP;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("DeadBuy", "iap_revive_potion_1");
                Yodo1CurrentAnalytics.customEvent(analyticsKeys, dic);
            }

            string reviveKeys = Yodo1CurrentAnalytics.Yodo1Swrve_Revive;
            Dictionary<string, string> reviveDic = new Dictionary<string, string>();
            reviveDic.Add("UseReviveTime", "1");
            Yodo1CurrentAnalytics.customEvent(reviveKeys, reviveDic);
            
        }
        else if (Yodo1UIManager.Instance.Yodo1ReviveCount.Value > 0)
        {
            BiPed.Instance.StartRevive();
            Yodo1UIManager.Instance.Yodo1ReviveCount.Value--;

            if (Yodo1UIManager.Instance.isPurchaseing)
            {
                string analyticsKeys = Yodo1CurrentAnalytics.Yodo1Swrve_IAP;
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("DeadBuy", "iap_revive_capsule_10");
                Yodo1CurrentAnalytics.customEvent(analyticsKeys, dic);
            }

            string keys = Yodo1CurrentAnalytics.Yodo1Swrve_Revive;
            Dictionary<string, string> dicrevive = new Dictionary<string, string>();
            dicrevive.Add("UseReviveCount", "1");
            Yodo1CurrentAnalytics.customEvent(keys, dicrevive);
        }

        Yodo1UIManager.Instance.isPurchaseing = false;
    }
    
    // Yodo1星空商店按钮
    // 新手礼包
    public void ShowShopNoviceGift()
    {
        Game.Instance.IsInYodo1ShopSelect = true;
        MainCamera.Instance.cullingMask = 0 << Layers.Player.Index;

        // Makes Update focus the fixed gift product the next time the menu slides in.
        showFirstAffordable = true;
    }
    
    //跨年礼包
    public void ShowShopNewYearGift()
    {
        Game.Instance.IsInYodo1ShopSelect = true;
        MainCamera.Instance.cullingMask = 0 << Layers.Player.Index;
    }
    
    /// <summary>
    /// Spans of a day or more use the days format with the whole day count. Under a day, the text
    /// shows hours and minutes when TotalHours is at least 1, otherwise minutes and seconds. For
    /// example, 1 h 5 m 30 s gives hours 01 and minutes 05, and 0 h 5 m 30 s gives minutes 05 and
    /// seconds 30.
    /// </summary>
    public string FormattedTimeString(TimeSpan span)
    {
        string str;
        int days = (int)span.TotalDays;
        if (days > 0 )
            return string.Format(Strings.LeftDays.Translation, days);
        else
            str = span.Minutes.ToString("00") + "分";

        int hours = (int)span.TotalHours;
        if (hours > 0)
            str = hours.ToString("00") + "小时 " + str;
        else
            str = str + " " + span.Seconds.ToString("00") + "秒";

        return str;
    }
    
    #endregion
    
    public void CreateBadgePrefab(string _badgeName, Transform tf)
    {
        // Names are compared after removing every character outside 0-9, A-Z and a-z, so
        // separators and case-only differences in punctuation do not block a match.
        string badgeName =  Regex.Replace(_badgeName, "[^0-9A-Za-z]", string.Empty);
        foreach( CharacterBadgeProperty.BadgeInfo badgeInfo in CharacterBadgeProperty.Instance.badges )
		{
			string badge =  Regex.Replace(badgeInfo.name, "[^0-9A-Za-z]", string.Empty);
			if( badge.Equals(badgeName) )
			{
				// Instantiates only the first matching badge under tf, keeping the prefab's local
				// transform; if nothing matches, no badge is created.
				GameObject go = UnityEngine.Object.Instantiate( badgeInfo.prefab, tf, false );
				go.layer = (int)Layers.Default;
				break;
			}
		}
    }
}
