/*
 * Builds and drives one physics piece of a character (legs, body or head). It loads a model prefab
 * and its named attachments asynchronously, then flattens the prefab into one rigidbody per
 * configured part and keeps those bodies tracking a desired base pose. AttemptCreation is polled
 * repeatedly: it starts the model load, waits on CheckModelAndAttachmentsAreLoaded, then runs
 * FlattenGameObjectHierarchy, wires extra joints, and sets collision ignores with sibling slices
 * found through GetMatchingSlice. After creation it eases bodies toward the target pose. Update
 * and UpdateBodyProperties reconnect the slice to the one below and choose kinematic state, while
 * UpdateMaterial swaps each renderer's materials for cached grey, flyback, fadeout or red
 * variants.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
public abstract class CharacterSlice
{
	/// <summary>
	/// Base pose that every body's initialPosition and initialRotation are treated as relative to.
	/// Rebase and Move change it, and every AttemptCreation call sets it.
	/// </summary>
	public Vector3 currentBasePosition
	{
		get;
		private set;
	}
	public Quaternion currentBaseRotation
	{
		get;
		private set;
	}
	public static bool IsTransformPartOfSlice(Transform transform, CharacterSlice slice)
	{
		// IsChildOf also returns true for the slice root itself, so the root counts as part of the
		// slice.
		return transform != null && slice != null && slice.gameObject != null && transform.IsChildOf(slice.gameObject.transform);
	}
	/// <summary>
	/// Must equal the number of Type values, because loops use 0..NumSliceTypes-1 as type indices.
	/// </summary>
	public const int NumSliceTypes = 3;
	/// <summary>
	/// The numeric order is the stacking order (Legs 0, Body 1, Head 2). Update looks at type-1 for
	/// the slice below, GetConnectionToOtherSlice joins only adjacent indices, and the purchase
	/// mask tests bit (1 &lt;&lt; type).
	/// </summary>
	public enum Type
	{
		Legs,
		Body,
		Head,
	}
	public Type type
	{
		get
		{
			// Needs properties to be set; CreateSlice assigns it right after the subclass is
			// constructed.
			return (Type)properties.TypeIndex;
		}
	}
	public static CharacterSlice CreateSlice(Type type, int characterIndex, bool female)
	{
		// Returns null when the character index has no properties.
		CharacterProperties properties = CharacterProperties.GetCharacterProperties(characterIndex);
		if (properties != null)
		{
			return CreateSlice(properties.GetPropertiesForSliceType(type), female);
		}
		return null;
	}
	public static CharacterSlice CreateSlice(CharacterSliceProperties properties, bool female)
	{
		if (properties != null)
		{
			// ConstructSlice supplies the concrete subclass, so properties and beFemale are still
			// unset while that subclass constructor runs.
			CharacterSlice slice = properties.ConstructSlice();
			slice.properties = properties;
			slice.beFemale = female;
			return slice;
		}
		return null;
	}
	public int characterIndex
	{
		get
		{
			if (properties != null)
			{
				return properties.characterProperties.characterIndex;
			}
			return -1;
		}
	}
	public bool isBystander
	{
		get
		{
			return characterType == CharacterType.Bystander;
		}
	}
	public bool isChaser
	{
		get
		{
			return characterType == CharacterType.Chaser;
		}
	}
	public bool isChallengeOpponent
	{
		get
		{
			return characterType == CharacterType.ChallengeOpponent;
		}
	}
	public BiPed biPed
	{
		get
		{
			// Lookup order: the forced link first, then this slice itself if it is the legs,
			// otherwise the turn table's legs slice for the same character. The result is null if
			// nothing matches or the match is not a BiPed.
			if (forcedBiPedConnection != null)
			{
				return forcedBiPedConnection;
			}
			if (type == Type.Legs)
			{
				return this as BiPed;
			}
			return CharacterTurnTable.Instance.GetMatchingSlice(this, (int)Type.Legs) as BiPed;
		}
	}
	public CharacterRigidbody baseBody
	{
		get
		{
			// The first body FlattenGameObjectHierarchy added: the first configured part met while
			// walking from the root, with children visited last to first.
			return bodies != null && bodies.Count > 0 ? bodies[0] : null;
		}
	}
	public List<CharacterRigidbody> bodies = new List<CharacterRigidbody>();
	public List<CharacterMeshRenderer> renderers = new List<CharacterMeshRenderer>();
	public List<FrameAnimatedMesh> frameAnimatedMeshes = new List<FrameAnimatedMesh>();
	public void Move(Vector3 offset)
	{
		// Offsets within 0.001 of zero are dropped entirely, for both the base position and the
		// bodies.
		if (!Utils.IsAbout(offset, Vector3.zero, 0.001f))
		{
			currentBasePosition += offset;
			for (int i = 0; i < bodies.Count; i++)
			{
				bodies[i].Move(offset);
			}
		}
	}
	/// <summary>
	/// Teleports every body to basePos + baseRot * initialPosition and clears velocities so no
	/// momentum carries over. Example: base (10,0,0) with identity rotation and initialPosition
	/// (0,1,0) gives (10,1,0).
	/// </summary>
	public void Rebase(Vector3 basePos, Quaternion baseRot)
	{
		currentBaseRotation = baseRot;
		currentBasePosition = basePos;
		for (int i = 0; i < bodies.Count; ++i)
		{
			CharacterRigidbody body = bodies[i];
			Quaternion initialBodyRot = baseRot * body.initialRotation;
			Vector3 initialBodyPos = baseRot * body.initialPosition + basePos;
			body.transform.rotation = initialBodyRot;
			body.transform.position = initialBodyPos;
			body.body.MoveRotation(initialBodyRot);
			body.body.MovePosition(initialBodyPos);
			body.body.velocity = Vector3.zero;
			body.body.angularVelocity = Vector3.zero;
		}
	}
	public bool AttemptCreation(Vector3 desiredPosition, Quaternion desiredRotation)
	{
		return AttemptCreation(desiredPosition, desiredRotation, Vector3.one);
	}
	/// <summary>
	/// Tracks the async load of one attachment prefab, trying the character's own folder before the
	/// shared one.
	/// </summary>
	public class AttatchementToLoad
	{
		public string name;
		public bool hasCheckedSharedFolder;
		public ResourceRequest resourceRequest;
		/// <summary>
		/// Polled each frame. The first call starts a load under the character's folder; if that
		/// finishes without a GameObject, one retry goes to the shared folder. Returns true once
		/// the current request is done even when its asset is null, so users must still check the
		/// asset.
		/// </summary>
		public bool CheckIsLoaded(string characterName)
		{
			if (resourceRequest == null)
			{
				resourceRequest = Resources.LoadAsync("Characters/" + characterName + "/" + name);
			}
			if (resourceRequest != null && resourceRequest.isDone && resourceRequest.asset as GameObject == null && !hasCheckedSharedFolder)
			{
				hasCheckedSharedFolder = true;
				resourceRequest = Resources.LoadAsync("SharedCharacterAttachments/" + name);
			}
			return resourceRequest != null && resourceRequest.isDone;
		}
	}
	/// <summary>
	/// Pairs a MeshRenderer with its original materials and a reusable array of per-frame
	/// replacements filled by UpdateMaterial.
	/// </summary>
	public class CharacterMeshRenderer
	{
		public MeshRenderer renderer;
		public Material[] defaultMaterials;
		public Material[] activeMaterials;
		public CharacterMeshRenderer(MeshRenderer meshRenderer)
		{
			renderer = meshRenderer;
			defaultMaterials = new Material[meshRenderer.sharedMaterials.Length];
			activeMaterials = new Material[meshRenderer.sharedMaterials.Length];
			for (int i = 0; i < meshRenderer.sharedMaterials.Length; i++)
			{
				Material material = meshRenderer.sharedMaterials[i];
				// Materials named "No Name" are replaced by the global character material, so
				// every later variant derives from that material.
				if (material.name == "No Name")
				{
					material = GlobalReferences.Instance.characterMaterial;
				}
				defaultMaterials[i] = activeMaterials[i] = material;
			}
		}
	}
	/// <summary>
	/// Async load of the model prefab, started at most once by AttemptCreation.
	/// </summary>
	ResourceRequest objectLoadOp;
	public float zoomedInAmount;
	/// <summary>
	/// While Game.unscaledTime is below this value, CheckModelAndAttachmentsAreLoaded reports not
	/// loaded.
	/// </summary>
	float simulateLoadTime;	
	/// <summary>
	/// Works in two stages. Once the model prefab is done, its whole hierarchy is scanned once for
	/// "Attachment_" nodes to build a deduplicated list; then each entry is polled. It stays false
	/// until that list exists, so a model load that yields no GameObject never reports loaded.
	/// </summary>
	public bool CheckModelAndAttachmentsAreLoaded()
	{
		if (Game.unscaledTime < simulateLoadTime)
		{
			return false;
		}
		if (attachmentsToLoad == null && objectLoadOp != null && objectLoadOp.isDone)
		{
			GameObject bigLoadedPrefab = objectLoadOp.asset as GameObject;
			if (bigLoadedPrefab != null)
			{
				attachmentsToLoad = new List<AttatchementToLoad>();
				// Duplicates collapse by name: two nodes "Attachment_Hat" give one entry "Hat",
				// loaded once and later instantiated at both nodes.
				foreach (Transform child in bigLoadedPrefab.transform.AllChildrenTransformsRecursive())
				{
					if (child.name.StartsWith("Attachment_"))
					{
						string attachmentName = child.name.Substring("Attachment_".Length);
						bool foundAttachment = false;
						for (int i = 0; i < attachmentsToLoad.Count; i++)
						{
							if (attachmentsToLoad[i].name == attachmentName)
							{
								foundAttachment = true;
								break;
							}
						}
						if (!foundAttachment)
						{
							attachmentsToLoad.Add(new AttatchementToLoad()
							{
								name = attachmentName,
							});
						}
					}
				}
			}
		}

		bool finishedLoadingAllAttachments = true;
		if (attachmentsToLoad != null)
		{
			// There is no early exit, so every attachment is polled on each call and all loads and
			// shared-folder retries progress together.
			for (int i = 0; i < attachmentsToLoad.Count; i++)
			{
				if (!attachmentsToLoad[i].CheckIsLoaded(properties.characterProperties.name))
				{
					finishedLoadingAllAttachments = false;
				}
			}
		}
		else
		{
			finishedLoadingAllAttachments = false;
		}
		return finishedLoadingAllAttachments;
	}
	/// <summary>
	/// Meant to be called repeatedly. It returns true only on the call that actually builds the
	/// GameObject, and false on every call before and after it.
	/// </summary>
	public bool AttemptCreation(Vector3 desiredPosition, Quaternion desiredRotation, Vector3 scale)
	{
		bool alreadyCreated = true;
		// rotationOffset is applied on every call, so the stored base rotation always includes it
		// and later deltas compare like with like.
		desiredRotation = rotationOffset * desiredRotation;
		if (gameObject == null)
		{
			alreadyCreated = false;
			if (objectLoadOp == null)
			{
				string pathToModelFile = properties.GetPathToModelFile(beFemale);
				// With an empty path no load starts, the loaded check never passes, and the slice
				// is never built.
				if (!string.IsNullOrEmpty(pathToModelFile))
				{
					objectLoadOp = Resources.LoadAsync(pathToModelFile);
				}
			}
			if (CheckModelAndAttachmentsAreLoaded())
			{
				// The asset is non-null here, because the attachment list is only built from a
				// non-null prefab.
				GameObject bigLoadedPrefab = objectLoadOp.asset as GameObject;
				gameObject = new GameObject(properties.characterProperties.name + "_" + properties.TypeName);
				gameObject.transform.SetParent(Game.Instance.rootTransform);
				// Dump a copy of the fully-loaded character into it
				GameObject charModel = (GameObject)MonoBehaviour.Instantiate(bigLoadedPrefab);
				charModel.name = properties.BaseBodyName;
				// Local X is zeroed, then scale is applied to the local position. localScale takes
				// scale with y and z swapped, so (1,2,3) gives (1,3,2).
				Utils.SetLocalXPosition(charModel.transform, 0);
				charModel.transform.localPosition = Vector3.Scale(charModel.transform.localPosition, scale);
				charModel.transform.localScale = new Vector3(scale.x, scale.z, scale.y);
				// flatten the hierarchy
				int layer = Layers.Player.Index;
				if (isBystander)
				{
					layer = Layers.PlayerBystander.Index;
				}
				else if (isChallengeOpponent)
				{
					layer = Layers.PlayerOpponent.Index;
				}
				else if (isChaser)
				{
					layer = Layers.PlayerChaser.Index;
				}
				if (overrideLayer >= 0)
				{
					layer = overrideLayer;
				}
				gameObject.layer = layer;
				FlattenGameObjectHierarchy(charModel.transform, null, layer);
				// Add any extra joints to the bodies now they are all created
				for (int i = 0; i < bodies.Count; i++)
				{
					CharacterRigidbody body = bodies[i];
					for (int a = 0; a < body.extraJoints.Count; a++)
					{
						CharacterRigidbody.ExtraJoint joint = body.extraJoints[a];
						CharacterRigidbody conectedBody = FindBody(joint.properties.name);
						if (conectedBody != null)
						{
							var cj = body.transform.gameObject.AddComponent<ConfigurableJoint>();
							joint.joint = cj;
							// Both anchors come from the Joint_ marker's world position, each
							// expressed in its own body's local space, so the two ends meet at the
							// marker. The axes come from the marker's right and up directions.
							cj.anchor = body.transform.InverseTransformPoint(joint.jointTransform.position);
							cj.connectedAnchor = conectedBody.transform.InverseTransformPoint(joint.jointTransform.position);
							cj.connectedBody = conectedBody.body;
							cj.autoConfigureConnectedAnchor = false;
							cj.configuredInWorldSpace = false;
							cj.axis = body.transform.InverseTransformDirection(joint.jointTransform.TransformDirection(Vector3.right));
							cj.secondaryAxis = body.transform.InverseTransformDirection(joint.jointTransform.TransformDirection(Vector3.up));

							// All linear motion is locked, so the joint only rotates within limits
							// set by ApplyJointProperties.
							cj.xMotion = ConfigurableJointMotion.Locked;
							cj.yMotion = ConfigurableJointMotion.Locked;
							cj.zMotion = ConfigurableJointMotion.Locked;
							CharacterRigidbody.ApplyJointProperties(cj, joint.properties.jointProps);
						}
					}
				}
				for (int i = 0; i < bodies.Count; i++)
				{
					CharacterRigidbody body = bodies[i];
					// initialPosition and initialRotation were captured during flattening, so each
					// body lands at its model-relative place around the desired pose.
					body.transform.position = desiredPosition + desiredRotation * body.initialPosition;
					body.transform.rotation = desiredRotation * body.initialRotation;
				}
				currentBasePosition = desiredPosition;
				currentBaseRotation = desiredRotation;
				UpdateMaterial();
				// The loop includes this slice's own type, where GetMatchingSlice returns this.
				// That way its own bodies are also checked against each other by
				// ShouldIgnoreCollision.
				for (int i = 0; i < NumSliceTypes; i++)
				{
					CharacterSlice matchingSlice = GetMatchingSlice(i);
					if (matchingSlice != null)
					{
						CharacterRigidbody.ConnectionPair connectionPair = GetConnectionToOtherSlice(matchingSlice);
						if (connectionPair.isValid)
						{
							CharacterRigidbody.IgnoreCollision(connectionPair.bodyToAddJointTo, connectionPair.parentToConnectTo);
						}
						for (int a = 0; a < matchingSlice.bodies.Count; a++)
						{
							for (int b = 0; b < bodies.Count; b++)
							{
								var bodyA = bodies[b];
								var bodyB = matchingSlice.bodies[a];
								if (CharacterRigidbody.ShouldIgnoreCollision(bodyA, bodyB))
								{
									CharacterRigidbody.IgnoreCollision(bodyA, bodyB);
								}
							}
						}
					}
				}
				// Subclass hook that runs after bodies, joints, materials and collision ignores
				// are all set up.
				SliceCreated();
			}
		}
		// Measured against the previous call's base pose. On the creation call this is zero,
		// because the base pose was just set to the target.
		Vector3 deltaPos = desiredPosition - currentBasePosition;
		Quaternion deltaRotation = Utils.RotationBetween(currentBaseRotation, desiredRotation);
		float deltaPosMag = deltaPos.magnitude;
		if (gameObject != null)
		{
			// Easing only happens before the legs begin stepping, or when there is no BiPed.
			if (biPed == null || !biPed.HasStartedStepping)
			{
				// Decay is frame-rate independent: 0.8 per sixtieth of a second. At 30 fps
				// (deltaTime 0.0333) the factor is 0.8^2 = 0.64, so 64% of the offset remains.
				float factor = Mathf.Pow(0.8f, Time.deltaTime * 60f);
				for (int i = 0; i < bodies.Count; ++i)
				{
					CharacterRigidbody body = bodies[i];
					// Kinematic bodies are not eased while the sticker editor is fully open.
					// Otherwise they are re-placed at the desired pose plus the decayed part of
					// their current offset from the old pose, and their rotation offset shrinks by
					// the same factor, so they ease in instead of snapping.
					if (body.isKinematic && Game.Instance.stickerEditorMenuAmount < 1)
					{
						Vector3 distFromDesired = body.body.position - (currentBasePosition + currentBaseRotation * body.initialPosition);
						Vector3 initialBodyPos = desiredPosition + desiredRotation * body.initialPosition + distFromDesired * factor;
						Quaternion rotationFromDesired = Utils.RotationBetween(currentBaseRotation * body.initialRotation, body.body.rotation);
						Quaternion initialBodyRot = desiredRotation * body.initialRotation * Quaternion.Slerp(Quaternion.identity, rotationFromDesired, factor);
						body.transform.position = initialBodyPos;
						body.transform.rotation = initialBodyRot;
						body.body.MovePosition(initialBodyPos);
						body.body.MoveRotation(initialBodyRot);
						if (body.IsFoot)
						{
							// Feet also carry their own base pose, which must follow the body.
							body.foot.__currentBasePosition = initialBodyPos;
							body.foot.__currentRotation = initialBodyRot;
						}
					}
					else if (deltaPosMag > 0)
					{
						// Simulated bodies are pushed by part of the base delta, with multi =
						// 0.5^InverseLerp(0.5, 0, d). At d >= 0.5 multi is 1 (full delta), at d =
						// 0.25 it is about 0.71, and as d nears 0 it nears 0.5.
						float multi = Mathf.Pow(0.5f, Mathf.InverseLerp(0.5f, 0.0f, deltaPosMag));
						body.body.MovePosition(body.body.position + deltaPos * multi);
					}
				}
			}
		}
		currentBasePosition = desiredPosition;
		currentBaseRotation = desiredRotation;
		return gameObject != null && !alreadyCreated;
	}

	protected virtual void SliceCreated() { }
	public abstract void NewBodyAdded(CharacterRigidbody body);
	/// <summary>
	/// Linear search by name that returns the first match, or null.
	/// </summary>
	public CharacterRigidbody FindBody(string name)
	{
		for (int i = 0; i < bodies.Count; i++)
		{
			if (bodies[i].name == name)
			{
				return bodies[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Recursive walk that sets the layer on every node and collects renderers and frame
	/// animations. Nodes with body properties become rigidbodies reparented directly under the
	/// slice root, keeping their world pose and jointed to the nearest ancestor body. Joint_ nodes
	/// record extra joints, and Attachment_ nodes receive their loaded prefab.
	/// </summary>
	public void FlattenGameObjectHierarchy(Transform currentTransform, CharacterRigidbody parentBody, int layer)
	{
		currentTransform.gameObject.layer = layer;
		Character.BodyProperties props = properties.GetPropertiesForBody(currentTransform.name, beFemale);
		MeshRenderer meshRenderer = currentTransform.GetComponent<MeshRenderer>();
		FrameAnimatedMesh anim = currentTransform.GetComponent<FrameAnimatedMesh>();
		if (meshRenderer)
		{
			renderers.Add(new CharacterMeshRenderer(meshRenderer));
			if (meshRenderer.sharedMaterials.Length > 1)
			{
				Debug.Log(properties.characterProperties.name + "." + Utils.GetPath(currentTransform) + " is mesh with multiple materials");
			}
		}
		if (anim)
		{
			frameAnimatedMeshes.Add(anim);
		}
		if (props != null)
		{
			string name = currentTransform.name;
			CharacterRigidbody body = Utils.GetOrCreateComponent<CharacterRigidbody>(currentTransform);
			body.properties = props;
			body.sharedMesh = Utils.GetMesh(currentTransform);
			body.IsPelvis = name == "Pelvis";
			body.IsFoot = name.StartsWith("Foot");
			body.IsHead = name.StartsWith("Head");
			body.IsBelly = name.StartsWith("Belly");
			body.localJointTransform = currentTransform;
			// add some default rotation to arms so they're less likely to punch themselves.
			if (name.StartsWith("Arm") && Quaternion.Angle(Quaternion.identity, body.transform.localRotation) < 1)
			{
				float armRotation = 0;
				if (name == "ArmL")
				{
					armRotation = -1;
				}
				else if (name == "ArmR")
				{
					armRotation = 1;
				}
				if (beFemale)
				{
					armRotation *= 7f;
				}
				else
				{
					armRotation *= 5f;
				}
				body.transform.rotation = Quaternion.Euler(0, 0, armRotation) * body.transform.rotation;
			}
			if (parentBody != null)
			{
				body.parentConnection = parentBody;
				// The anchor is taken before reparenting, in the parent body's local space.
				body.parentAnchorLocalPosition = parentBody.transform.InverseTransformPoint(currentTransform.position);
			}
			currentTransform.SetParent(gameObject.transform, true);
			// Captured after the arm tweak and reparenting, in world space. Later code treats it
			// as the offset from the base pose.
			body.initialPosition = currentTransform.position;
			body.initialRotation = currentTransform.rotation;
			// Order matters: collision first, then the Rigidbody, then parentSlice, and only then
			// CreateJoint and ApplyBodyProperties.
			body.CreateCollision();
			body.body = currentTransform.gameObject.AddComponent<Rigidbody>();
			body.body.interpolation = RigidbodyInterpolation.Interpolate;
			body.body.maxDepenetrationVelocity = 1.0f;
			body.parentSlice = this;
			body.CreateJoint();
			body.ApplyBodyProperties();
			body.jointSocketTransform = currentTransform.FindDirectChildWithNameStartingWith("JointSocket");
			bodies.Add(body);
			// Descendants of this node now connect to this body instead of the outer ancestor.
			parentBody = body;
			NewBodyAdded(body);
		}
		else if (currentTransform.name.StartsWith("Joint_"))
		{
			// Joint_ markers are ignored when there is no ancestor body or the ancestor has no
			// matching extra joint properties.
			if (parentBody != null)
			{
				string jointName = currentTransform.name.Substring("Joint_".Length);
				Character.BodyProperties.ExtraJointProperties jointProperties = parentBody.properties.GetExtraJointProperties(jointName);
				if (jointProperties != null)
				{
					CharacterRigidbody.ExtraJoint joint = new CharacterRigidbody.ExtraJoint();
					joint.properties = jointProperties;
					joint.jointTransform = currentTransform;
					parentBody.extraJoints.Add(joint);
				}
			}
		}
		else if (currentTransform.name.StartsWith("Attachment_"))
		{
			string attachmentName = currentTransform.name.Substring("Attachment_".Length);
			if (parentBody != null)
			{
				// Every entry with this name is considered, and entries whose load gave no
				// GameObject are skipped.
				for (int i = 0; i < attachmentsToLoad.Count; i++)
				{
					var attachment = attachmentsToLoad[i];
					if (attachment.name == attachmentName)
					{
						GameObject attachmentPrefab = attachment.resourceRequest.asset as GameObject;
						if (attachmentPrefab != null)
						{
							// put the attachment in the hiearchy
							GameObject theAttachment = (GameObject)MonoBehaviour.Instantiate(attachmentPrefab);
							theAttachment.name = attachmentPrefab.name;
							theAttachment.transform.SetParent(currentTransform, false);
							theAttachment.SetActive(true);
							// set the slice on the thing
							CharacterAttachement characterAttachement = theAttachment.GetComponent<CharacterAttachement>();
							characterAttachement.SetParentSlice(this);
						}
					}
				}
			}
		}
		for (int i = currentTransform.childCount - 1; i >= 0; i--)
		{
			FlattenGameObjectHierarchy(currentTransform.GetChild(i), parentBody, layer);
		}
	}
	/// <summary>
	/// Stays null until the model prefab has loaded, then is built once.
	/// </summary>
	List<AttatchementToLoad> attachmentsToLoad;
	public int expectedToBeAliveOnFrame;
	public Vector3 uiSelectionOffset;
	/// <summary>
	/// Pre-multiplied onto every desired rotation passed to AttemptCreation.
	/// </summary>
	public Quaternion rotationOffset = Quaternion.identity;
	public bool beFemale;
	public CharacterSliceProperties properties;
	public GameObject gameObject;
	/// <summary>
	/// Body in this slice that joins to the slice below, as used by Update and
	/// GetConnectionToOtherSlice.
	/// </summary>
	public CharacterRigidbody connectFromBody;
	/// <summary>
	/// Body in this slice that the slice above joins to.
	/// </summary>
	public CharacterRigidbody connectChildrenWithBody;
	/// <summary>
	/// A negative value means the layer comes from characterType.
	/// </summary>
	public int overrideLayer = -1;
	public MaterialPropertyBlock backingBarColorBlock;
	public Color currentBackingBarColor;
	public CharacterType characterType;
	public BiPed forcedBiPedConnection;
	public float t;
	/// <summary>
	/// Destroying the root also removes the bodies, renderers and attachments parented under it.
	/// </summary>
	public virtual void Destroy()
	{
		if (gameObject != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			gameObject = null;
		}
		gameObject = null;
		forcedBiPedConnection = null;
	}
	public virtual void Update()
	{
		// Keeps connectFromBody joined to the slice directly below (type-1). For legs that index
		// is -1, so there is no slice below.
		if (connectFromBody != null)
		{
			// Restore joints to connect if there is another slice below us.
			// Lose joints if not
			CharacterSlice matchingSlice = GetMatchingSlice((int)type - 1);
			if (connectFromBody.parentConnection != null)
			{
				// When the slice below is gone or changed, the joint is cut and the old parent
				// body is made kinematic.
				if (matchingSlice == null || connectFromBody.parentConnection != matchingSlice.connectChildrenWithBody)
				{
					connectFromBody.jointIsConnected = false;
					connectFromBody.parentConnection.isKinematic = true;
					connectFromBody.parentConnection = null;
				}
			}
			if (matchingSlice != null)
			{
				// Adopts the lower slice's connecting body, anchored at its JointSocket's local
				// position when it has one.
				connectFromBody.parentConnection = matchingSlice.connectChildrenWithBody;
				if (connectFromBody.parentConnection != null)
				{
					Transform socket = connectFromBody.parentConnection.jointSocketTransform;
					if (socket != null)
					{
						connectFromBody.parentAnchorLocalPosition = socket.localPosition;
					}
				}
			}
			if (connectFromBody != null)
			{
				// The joint is only enabled when both this slice and the slice below have
				// zoomedInAmount exactly 1.
				connectFromBody.jointIsConnected = zoomedInAmount == 1 && matchingSlice != null && matchingSlice.zoomedInAmount == 1;
			}
		}
	}
	/// <summary>
	/// Static caches keyed by source material and shared by every slice, so each variant material
	/// is built once per source.
	/// </summary>
	static Dictionary<Material, Material> greyMaterials = new Dictionary<Material, Material>();
	static Dictionary<Material, Material> flybackMaterials = new Dictionary<Material, Material>();
	static Dictionary<Material, Material> fadeoutMaterials = new Dictionary<Material, Material>();
	static Dictionary<Material, Material> redMaterials = new Dictionary<Material, Material>();
	/// <summary>
	/// Multiplies the source _Color RGB by about 0.36 and keeps alpha, so white becomes (0.36,
	/// 0.36, 0.36, 1).
	/// </summary>
	public static Material GetGreyVersionOfMaterial(Material sourceMaterial)
	{
		Material greyMaterial = null;
		if (!greyMaterials.TryGetValue(sourceMaterial, out greyMaterial))
		{
			greyMaterial = new Material(sourceMaterial.shader);
			greyMaterial.CopyPropertiesFromMaterial(sourceMaterial);
			Color faded = new Color(0.360784322f, 0.360784322f, 0.360784322f, 1);
			greyMaterial.SetColor("_Color", greyMaterial.GetColor("_Color") * faded);
			greyMaterials[sourceMaterial] = greyMaterial;
		}
		return greyMaterial;
	}
	public static Material GetFlybackVersionOfMaterial(Material sourceMaterial)
	{
		Material backMaterial = null;
		if (!flybackMaterials.TryGetValue(sourceMaterial, out backMaterial))
		{
			backMaterial = new Material(sourceMaterial.shader);
			backMaterial.CopyPropertiesFromMaterial(sourceMaterial);
			backMaterial.DisableKeyword("_CAN_FLYBACK_OFF");
			backMaterial.EnableKeyword("_CAN_FLYBACK_ON");
			backMaterial.SetFloat("_CAN_FLYBACK", 1.0f);
			flybackMaterials[sourceMaterial] = backMaterial;
		}
		return backMaterial;
	}
	/// <summary>
	/// Because this cached material is shared, the _CuttoutMaskScalar a caller sets on it applies
	/// to every renderer using the same source.
	/// </summary>
	public static Material GetFadeoutVersionOfMaterial(Material sourceMaterial)
	{
		Material fadeoutMaterial = null;
		if (!fadeoutMaterials.TryGetValue(sourceMaterial, out fadeoutMaterial))
		{
			GlobalReferences gr = GlobalReferences.Instance;
			fadeoutMaterial = new Material(gr.centerCutoutShader);
			fadeoutMaterial.CopyPropertiesFromMaterial(sourceMaterial);
			fadeoutMaterial.SetTexture("_DitherTex", gr.ditherTexture);
			fadeoutMaterial.SetTexture("_CuttoutMask", gr.blankTexture);
			fadeoutMaterials[sourceMaterial] = fadeoutMaterial;
		}
		return fadeoutMaterial;
	}
	/// <summary>
	/// Callers overwrite _Color on this shared material every update, so the red set here is only
	/// an initial value.
	/// </summary>
	public static Material GetRedVersionOfMaterial(Material sourceMaterial)
	{
		Material redMaterial = null;
		if (!redMaterials.TryGetValue(sourceMaterial, out redMaterial))
		{
			redMaterial = new Material(sourceMaterial.shader);
			redMaterial.CopyPropertiesFromMaterial(sourceMaterial);
			redMaterial.SetColor("_Color", Color.red);
			redMaterials[sourceMaterial] = redMaterial;
		}
		return redMaterial;
	}
	/// <summary>
	/// Variants chain: each step takes the previous result as its source, so the caches also hold
	/// entries keyed by already-derived materials. The order is grey, then flyback, fadeout and
	/// red.
	/// </summary>
	public Material GetAlternateMaterialToUse(Renderer renderer, Material defaultMaterial)
	{
		Material materialToUse = defaultMaterial;
		if (!properties.isUnlocked && characterType == CharacterType.Bystander)
		{
			// see if we're the one on the purchasable menu
			CharacterTurnTable tt = CharacterTurnTable.Instance;
			// The purchase mask holds one bit per type. Example: mask 0b101 includes Legs and Head
			// but not Body.
			bool isSuggestedSlice = tt.GetSelectedSlice(type) == this && tt.GetSliceBySelectedIndex((int)type, tt.suggestedPurchasableSelectionIndex, beFemale, false) == this;
			bool isPartOfSuggestedCombination = (tt.lockedCombinationIndexOfSuggestedPurchase & (1 << (int)type)) != 0;
			// The suggested slice only greys while the purchase flashes; every other locked
			// bystander slice is always grey.
			if (isSuggestedSlice && isPartOfSuggestedCombination)
			{
				if (tt.isFlashingPurchase)
				{
					materialToUse = GetGreyVersionOfMaterial(materialToUse);
				}
			}
			else
			{
				materialToUse = GetGreyVersionOfMaterial(materialToUse);
			}
		}
		if (gameObject != null && characterType != CharacterType.Bystander && (Game.Instance.levelBackAmount > 0 && gameObject.layer != Layers.Default.Index) || (gameObject.layer == Layers.PlayerCorpse.Index) && (Game.Instance.anySelectionMenuInAmount > 0))
		{
			materialToUse = GetFlybackVersionOfMaterial(materialToUse);
		}
		if (biPed != null)
		{
			// Challenge opponents always get the fadeout material, even when the fade amount is 0.
			if (((biPed == BiPed.Instance || biPed.isChaser) && Game.Instance.playerFadeAmount > 0) || biPed.isChallengeOpponent)
			{
				float fade = Game.Instance.playerFadeAmount;
				materialToUse = GetFadeoutVersionOfMaterial(materialToUse);
				materialToUse.SetFloat("_CuttoutMaskScalar", fade);
			}

			if (biPed.hasFallenOver && biPed.timeSinceBurned < 1.5f)
			{
				materialToUse = GetRedVersionOfMaterial(materialToUse);
				// Colour runs from red to white over InverseLerp(-0.25, 1.5, t). At t = 0 the
				// value is about 0.14, so the body shows mostly red and reaches white at 1.5 s.
				materialToUse.SetColor("_Color", Color.Lerp(Color.red, Color.white, Mathf.InverseLerp(-0.25f, 1.5f, biPed.timeSinceBurned)));
			}
			if (biPed.hasFallenOver && biPed.TimeSinceMonsterCollision < 0.5f)
			{
				materialToUse = GetRedVersionOfMaterial(materialToUse);
				// Same red-to-white flash, but shorter: at t = 0 the value is about 0.14, reaching
				// white at 0.5 s.
				materialToUse.SetColor("_Color", Color.Lerp(Color.red, Color.white, Mathf.InverseLerp(-0.08f, 0.50f, biPed.TimeSinceMonsterCollision)));
			}
		}
		return materialToUse;
	}
	public void UpdateMaterial()
	{
		GlobalReferences gr = GlobalReferences.Instance;
		Material playerMaterial = gr.characterMaterial;
		for (int i = 0; i < renderers.Count; i++)
		{
			CharacterMeshRenderer charRend = renderers[i];

			for (int j = 0; j < charRend.defaultMaterials.Length; j++)
			{
				charRend.activeMaterials[j] = GetAlternateMaterialToUse(charRend.renderer, charRend.defaultMaterials[j]);
			}
			charRend.renderer.sharedMaterials = charRend.activeMaterials;
		}
	}
	public CharacterSlice GetMatchingSlice(int matchingType)
	{
		// The own-type check comes before the range check, so a slice always finds itself.
		if ((int)type == matchingType)
		{
			return this;
		}
		if (matchingType < 0 || matchingType >= NumSliceTypes)
		{
			return null;
		}
		// When a BiPed exists, its desired body and head slices are used instead of the turn
		// table.
		BiPed bp = biPed;
		if (bp != null)
		{
			if (matchingType == (int)Type.Legs)
			{
				return bp;
			}
			if (matchingType == (int)Type.Body)
			{
				return bp.desiredBodySlice;
			}
			return bp.desiredHeadSlice;
		}
		return CharacterTurnTable.Instance.GetMatchingSlice(this, matchingType);
	}

	/// <summary>
	/// Skipped when fallen over, force-linked, or not yet created. Bodies become non-kinematic only
	/// when every adjacent pair (0,1) and (1,2) exists with the upper joint connected,
	/// zoomedInAmount is 1, the sticker menu does not force kinematic, and the body is not a foot.
	/// </summary>
	public void UpdateBodyProperties()
	{
		UpdateMaterial();
		bool hasFallenOver = biPed != null ? biPed.hasFallenOver : false;
		if (!hasFallenOver && forcedBiPedConnection == null && gameObject != null)
		{
			bool shouldBeKinematic = true;
			for (int i = 0; i < NumSliceTypes - 1; i++)
			{
				CharacterSlice a = GetMatchingSlice(i);
				CharacterSlice b = GetMatchingSlice(i + 1);
				if (a == null || b == null || b.connectFromBody == null || !b.connectFromBody.jointIsConnected )
				{
					shouldBeKinematic = false;
				}
			}
			bool stickerMenuForceKinematic = Game.Instance.stickerEditorMenu.makeBodiesKinematic;
			for (int i = 0; i < bodies.Count; i++)
			{
				CharacterRigidbody body = bodies[i];
				body.isKinematic = stickerMenuForceKinematic || zoomedInAmount < 1 || !shouldBeKinematic || body.IsFoot;
			}
		}
		// When fallen over, and always in the editor, body properties are re-applied. The first
		// flag turns true once 0.125 s has passed since death.
		if (hasFallenOver || Application.isEditor)
		{
			for (int i = 0; i < bodies.Count; i++)
			{
				CharacterRigidbody body = bodies[i];
				body.ApplyBodyProperties(hasFallenOver && (biPed.unscaledTimeSinceDeath > 0.125f), hasFallenOver);
			}
		}
	}

	public virtual void FixedUpdate()
	{
	}

	/// <summary>
	/// Only adjacent types produce a pair: the upper slice's connectFromBody joins the lower
	/// slice's connectChildrenWithBody, oriented by which side this slice is on. Other pairs keep
	/// default fields.
	/// </summary>
	public CharacterRigidbody.ConnectionPair GetConnectionToOtherSlice(CharacterSlice otherSlice)
	{
		var conn = new CharacterRigidbody.ConnectionPair();
		int ourTypeIndex = (int)type;
		int otherTypeIndex = (int)otherSlice.type;
		if (Mathf.Abs(otherTypeIndex - ourTypeIndex) == 1)
		{
			if (ourTypeIndex > otherTypeIndex)
			{
				conn.bodyToAddJointTo = connectFromBody;
				conn.parentToConnectTo = otherSlice.connectChildrenWithBody;
			}
			else
			{
				conn.bodyToAddJointTo = connectChildrenWithBody;
				conn.parentToConnectTo = otherSlice.connectFromBody;
			}
		}
		return conn;
	}
}
