/*
 * Builds one level chunk step by step from a prefab hierarchy and spreads the work across frames.
 * It walks the hierarchy depth first with a fixed 128-entry explicit stack, and each
 * CreateNextItem call handles one node. A node that has only a mesh and a renderer is sorted into
 * a baked-mesh bucket by grid cell, material and shadow flags. Box colliders are registered with
 * BoxManager, pavement placers generate cracks, and any other component makes the node get
 * instantiated whole. Once the walk ends, later calls combine one bucket per call and then run the
 * checkpoint pass once. Init must run before CreateNextItem, and Destroy releases everything the
 * chunk made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class PersistentLevelChunk
{
	/// <summary>
	/// A bucket of mesh pieces that share a grid cell, a material and shadow flags. The filter,
	/// renderer and transform are set only when CreateNextItem combines a non-empty bucket.
	/// </summary>
	public class BakedMesh
	{
		public int xPos;

		public int yPos;

		public Material material;

		public MeshFilter filter;

		public MeshRenderer renderer;

		public Transform transform;

		public bool noShadowsCast;

		public bool noShadowsRecieved;

		public List<CombineInstance> meshes = new List<CombineInstance>();
	}

	/// <summary>
	/// One frame of the depth-first walk. It holds either a prefab node in asset or a TaggedAsset
	/// in assetToLoad, which is resolved when the frame is first visited. childrenMade counts the
	/// children tried so far. forceLoadOnChild is the child index that spawns whatever the random
	/// roll says, or -1 for none.
	/// </summary>
	public struct CreationStack
	{
		public Matrix4x4 transform;

		public Transform asset;

		public TaggedAsset assetToLoad;

		public int childrenMade;

		public int restrictedTagsCount;

		public int forceLoadOnChild;

		public TaggedAssetLoader assetLoader;

		/// <summary>
		/// A loader node always gets at least one attempt, even with no children, in which case the
		/// child transform is null.
		/// </summary>
		public int numChildrenToMake
		{
			get
			{
				int count = (asset != null) ? asset.childCount : 0;
				if (assetLoader != null)
				{
					count = Mathf.Max(count, 1);
				}
				return count;
			}
		}
	}

	/// <summary>
	/// Keeps the lowest and highest crackIndex seen for one ground in this chunk; the range in
	/// between is walked through nextCrack.
	/// </summary>
	public class CrackList
	{
		public Ground ground;

		public Crack firstCrack;

		public Crack lastCrack;
	}

	public WorldType madeForWorldType;

	public Transform baseTransform;

	public Transform dynamicObjects;

	public Transform boxes;

	public List<BakedMesh> bakedMeshes;

	public RestrictedTagIdentifiers restrictedTags = new RestrictedTagIdentifiers();

	public Random rand;

	/// <summary>
	/// Bounds the walk depth, because the pop loop retires frames once the depth nears this length.
	/// </summary>
	public CreationStack[] creationStack = new CreationStack[128];

	/// <summary>
	/// Rows along z and columns across x, matching the clamps in GetBakedMeshForPos.
	/// </summary>
	public const int MeshesLong = 5;

	public const int MeshesWide = 3;

	public List<CrackList> crackLists = new List<CrackList>();

	public int chunkIndex;

	public bool isFullyCreated;

	/// <summary>
	/// Index of the frame being processed; it drops below zero when the root is popped.
	/// </summary>
	public int currentStackDepth;

	public PersistentLevelChunkPlacer.EnvironmentType startEnviron;

	public PersistentLevelChunkPlacer.EnvironmentType endEnviron;

	public bool isFullyCreatedWithMeshes => isFullyCreated && bakedMeshesCreated >= bakedMeshes.Count;

	/// <summary>
	/// Sets up the containers and the root frame. When loadThingsInstantly is set, it drains
	/// CreateNextItem until it returns false, so the walk, the baking and the checkpoint pass all
	/// finish inside this call regardless of the stop flag.
	/// </summary>
	public void Init(Transform _baseTransform, Transform baseAsset, Random _rand)
	{
		rand = _rand;
		baseTransform = _baseTransform;
		// The seed depends on chunkIndex, so chunkIndex must be set before Init.
		Utils.GetOrCreateComponent<RandomisedLevelComponent>(_baseTransform).RecalcSeedForIndex(chunkIndex);
		boxes = new GameObject("Boxes").transform;
		dynamicObjects = new GameObject("DynamicObjects").transform;
		boxes.SetParent(baseTransform, worldPositionStays: false);
		dynamicObjects.SetParent(baseTransform, worldPositionStays: false);
		bakedMeshes = new List<BakedMesh>();
		currentStackDepth = 0;
		creationStack[0].transform = Matrix4x4.identity;
		creationStack[0].asset = baseAsset;
		creationStack[0].childrenMade = 0;
		// Popping the root restores the restriction count to this value.
		creationStack[0].restrictedTagsCount = restrictedTags.count;
		creationStack[0].forceLoadOnChild = -1;
		if (Game.loadThingsInstantly)
		{
			bool definatelyStopProcessingForThisFrame = false;
			while (CreateNextItem(out definatelyStopProcessingForThisFrame))
			{
			}
		}
	}

	/// <summary>
	/// Index of the next bucket to combine.
	/// </summary>
	private int bakedMeshesCreated;

	/// <summary>
	/// A null mesh is ignored. A null material or the character material becomes the level
	/// material. The bucket is chosen from the mesh bounds center transformed into chunk space by
	/// mtx.
	/// </summary>
	private void AddMesh(Mesh mesh, Matrix4x4 mtx, int subMeshIndex, Material material, bool noShadowsCast, bool noShadowsRecieved)
	{
		if (mesh != null)
		{
			if (material == null || material == GlobalReferences.Instance.characterMaterial)
			{
				material = GlobalReferences.Instance.levelMaterial;
			}
			BakedMesh bakedMeshForPos = GetBakedMeshForPos(mtx.MultiplyPoint(mesh.bounds.center), material, noShadowsCast, noShadowsRecieved);
			bakedMeshForPos.meshes.Add(new CombineInstance
			{
				transform = mtx,
				mesh = mesh,
				subMeshIndex = subMeshIndex
			});
		}
	}

	/// <summary>
	/// Linear search that creates and stores a list on a miss, so it never returns null.
	/// </summary>
	public CrackList GetCrackListForGround(Ground ground)
	{
		CrackList crackList = null;
		for (int i = 0; i < crackLists.Count; i++)
		{
			CrackList candidate = Utils.GetElementOrDefault(crackLists, i);
			if (candidate.ground == ground)
			{
				crackList = candidate;
				break;
			}
		}
		if (crackList == null)
		{
			crackList = new CrackList
			{
				ground = ground
			};
			crackLists.Add(crackList);
		}
		return crackList;
	}

	/// <summary>
	/// Has the placer build a linked run of cracks for one ground, at the frame's z and the given
	/// lateral offset, then widens that ground's list range. Each crack gets its baked mesh,
	/// collision boxes, sound and obstacle visuals.
	/// </summary>
	private void PlacePavers(Random randForPavers, PavementPlacer pavementPlacer, float xOffset, Ground ground, ref CreationStack stack, ref bool definatelyStopProcessingForThisFrame)
	{
		Crack firstCrack = null;
		Crack lastCrack = null;
		Vector3 translation = Utils.GetTranslation(stack.transform);
		CrackList crackListForGround = GetCrackListForGround(ground);
		pavementPlacer.CreateCracks(randForPavers, ground, baseTransform, translation.z, xOffset, out firstCrack, out lastCrack);
		for (Crack crack = firstCrack; crack != null; crack = crack.nextCrack)
		{
			// The min and max tracking lets several calls for the same ground in one chunk add to
			// a single range.
			if (crackListForGround.firstCrack == null || crack.crackIndex < crackListForGround.firstCrack.crackIndex)
			{
				crackListForGround.firstCrack = crack;
			}
			if (crackListForGround.lastCrack == null || crack.crackIndex > crackListForGround.lastCrack.crackIndex)
			{
				crackListForGround.lastCrack = crack;
			}
			if (!ground.allowCoins)
			{
				crack.hasCoin = false;
				crack.isCoinBag = false;
			}
			if (crack.customObject != null)
			{
				// The custom object's mesh is baked with the crack's matrix, and its root
				// BoxCollider becomes the ground path box.
				AddMesh(crack.customObject.GetComponent<MeshFilter>().sharedMesh, crack.localChunkTransformMatrix, 0, crack.customObject.GetComponent<MeshRenderer>().sharedMaterial, noShadowsCast: false, noShadowsRecieved: false);
				BoxCollider rootBox = crack.customObject.GetComponent<BoxCollider>();
				crack.collision = BoxManager.Instance.AddBox(boxes, Layers.Ground.Index, "PathCollision", crack.localChunkTransformMatrix, rootBox.center, rootBox.size, 0f);
				crack.customObject.GetComponentsInChildren(boxCollidersArray);
				for (int i = 0; i < boxCollidersArray.Count; i++)
				{
					BoxCollider boxCollider = boxCollidersArray[i];
					// Each collider's matrix is its transform relative to the custom object's
					// root, placed by the crack's matrix.
					BoxManager.Instance.AddBox(boxes, boxCollider.gameObject.layer, "PathCollision", crack.localChunkTransformMatrix * (Matrix4x4.Inverse(crack.customObject.transform.localToWorldMatrix) * boxCollider.transform.localToWorldMatrix), boxCollider.center, boxCollider.size, 0f);
				}
			}
			else if (!World.Instance.noPaverDrawing)
			{
				// The box is centered on the crack's middle with its top at y 0.0625. For example,
				// scale.y 0.25 gives a center of -0.0625 and a top of 0.0625.
				Vector3 position = new Vector3(0f, 0.0625f - crack.scale.y * 0.5f, crack.localStartPoint + crack.length * 0.5f);
				Vector3 scale = new Vector3(crack.width, crack.scale.y, crack.length);
				crack.collision = BoxManager.Instance.AddBox(boxes, Layers.Ground.Index, "PathCollision", Matrix4x4.identity, position, scale, 0f);
				// Self-drawn cracks get collision but no baked paver mesh.
				if (!crack.isSelfDrawn)
				{
					crack.customPaverColorIndex = pavementPlacer.pavementMeshIndex;
					AddMesh(GlobalReferences.Instance.PavementMesh[pavementPlacer.pavementMeshIndex], crack.localChunkTransformMatrix, 0, null, noShadowsCast: false, noShadowsRecieved: false);
				}
			}
			if (crack.customSound != null)
			{
				crack.customSound.transform.SetParent(dynamicObjects, worldPositionStays: true);
				// Reparenting is counted as costly, so the caller may end the frame here.
				definatelyStopProcessingForThisFrame = true;
			}
			if (crack.crackType == Crack.CrackType.EXPLOSIVE)
			{
				// Explosive cracks get an extra box spanning minPos to maxPos.
				Vector3 explosivePosition = new Vector3(0f, 0.0625f - crack.scale.y * 0.5f, (crack.minPos + crack.maxPos) * 0.5f);
				Vector3 explosiveScale = new Vector3(crack.width, crack.scale.y, crack.maxPos - crack.minPos);
				BoxManager.Instance.AddBox(boxes, Layers.Ground.Index, "PathCollision", Matrix4x4.identity, explosivePosition, explosiveScale, 0f);
			}
			if (crack.obstacle != null)
			{
				GameObject visual = crack.obstacle.info.visual;
				if (visual != null)
				{
					// The visual sits at localStartPoint, moved back by half of the minPos to
					// maxPos span.
					Vector3 visualPosition = new Vector3(0f, 0.0625f, crack.localStartPoint - (crack.maxPos - crack.minPos) * 0.5f);
					GameObject gameObject = UnityEngine.Object.Instantiate(visual);
					Utils.SetLocalTransformMatrix(gameObject.transform, Matrix4x4.TRS(visualPosition, Quaternion.identity, Vector3.one));
					gameObject.transform.SetParent(dynamicObjects, worldPositionStays: false);
					gameObject.SetActive(value: true);
					crack.obstacle.visual = gameObject;
					definatelyStopProcessingForThisFrame = true;
				}
			}
			// Stops at the placer's last crack, since nextCrack may continue beyond this batch.
			if (crack == lastCrack)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Makes the checkpoint pass run at most once.
	/// </summary>
	private bool checkUnlocks = true;

	/// <summary>
	/// Reused buffers, so component queries do not allocate new lists.
	/// </summary>
	private List<Component> componentsArray = new List<Component>();

	private List<BoxCollider> boxCollidersArray = new List<BoxCollider>();

	/// <summary>
	/// Returns true while work remains and false once the walk, every bucket and the checkpoint
	/// pass are done. The out flag reports costly work such as instantiation or mesh combining.
	/// While walking, a call processes the current frame's node, then pops finished frames or
	/// pushes the next child.
	/// </summary>
	public bool CreateNextItem(out bool definatelyStopProcessingForThisFrame)
	{
		World world = World.Instance;
		definatelyStopProcessingForThisFrame = false;
		if (isFullyCreated)
		{
			// Handles one bucket per call. Empty buckets are counted but produce no object.
			if (bakedMeshesCreated < bakedMeshes.Count)
			{
				BakedMesh bakedMesh = bakedMeshes[bakedMeshesCreated];
				bakedMeshesCreated++;
				if (bakedMesh.meshes.Count > 0)
				{
					GameObject gameObject = new GameObject("BakedMesh");
					gameObject.layer = (int)Layers.World;
					bakedMesh.filter = gameObject.AddComponent<MeshFilter>();
					bakedMesh.renderer = gameObject.AddComponent<MeshRenderer>();
					bakedMesh.renderer.sharedMaterial = bakedMesh.material;
					bakedMesh.renderer.shadowCastingMode = ((!bakedMesh.noShadowsCast) ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
					bakedMesh.renderer.receiveShadows = !bakedMesh.noShadowsRecieved;
					bakedMesh.transform = gameObject.transform;
					bakedMesh.transform.SetParent(baseTransform, worldPositionStays: false);
					Mesh mesh = new Mesh();
					mesh.CombineMeshes(bakedMesh.meshes.ToArray(), mergeSubMeshes: true, useMatrices: true);
					// Frees the CPU-side copy, so the mesh data can no longer be read from script.
					mesh.UploadMeshData(markNoLongerReadable: true);
					definatelyStopProcessingForThisFrame = true;
					bakedMesh.filter.sharedMesh = mesh;
				}
				return true;
			}
			// Spawns a checkpoint at each crack of the main ground marked as the first of a
			// checkpoint, but only past the configured distance.
			if (checkUnlocks)
			{
				checkUnlocks = false;
				CrackList crackListForGround = GetCrackListForGround(Ground.MainPlayerInstance);
				if (crackListForGround != null)
				{
					Crack lastCrack = crackListForGround.lastCrack;
					for (Crack crack = crackListForGround.firstCrack; crack != null; crack = crack.nextCrack)
					{
						if (crack.isFirstCrackOfCheckpoint && Game.Instance.GetDistanceForWorldPosition(crack.maxPos + 0.01f) >= world.disableCheckpointSpawnsBeforeDistance)
						{
							TaggedAsset taggedAsset = TaggedAssets.Instance.FindAssetMatchingTag(0f, world.checkpointAsset, null);
							GameObject checkpoint = taggedAsset.InstantiateAsset() as GameObject;
							if (checkpoint != null)
							{
								// Placed along z at the crack start plus checkpointOffset, in the
								// local space of dynamicObjects.
								checkpoint.transform.localPosition = Vector3.forward * crack.localStartPoint + world.checkpointOffset;
								checkpoint.transform.localRotation = Quaternion.identity;
								checkpoint.transform.localScale = Vector3.one;
								checkpoint.transform.SetParent(dynamicObjects, worldPositionStays: false);
								checkpoint.SetActive(value: true);
								definatelyStopProcessingForThisFrame = true;
							}
						}
						if (crack == lastCrack)
						{
							break;
						}
					}
				}
			}
			return false;
		}
		bool mustInstantiate = false;
		// A struct copy. Changes persist only when written back at the push; a popped frame's
		// changes are dropped.
		CreationStack frame = creationStack[currentStackDepth];
		if (frame.assetToLoad != null && frame.asset == null)
		{
			if (!frame.assetToLoad.canInstantiate)
			{
				// The asset is not ready yet, so nothing advances and the same frame is retried on
				// the next call.
				return true;
			}
			if (frame.assetToLoad.isDynamic)
			{
				// Dynamic assets are spawned instead of walked; mustInstantiate makes the pop loop
				// retire this frame without visiting children.
				mustInstantiate = true;
				if (frame.assetToLoad.InstantiateAsset() is GameObject dynamicInstance)
				{
					dynamicInstance.transform.localPosition = Utils.GetTranslation(frame.transform);
					dynamicInstance.transform.localRotation = Utils.GetRotation(frame.transform);
					dynamicInstance.transform.localScale = Utils.GetScale(frame.transform);
					dynamicInstance.transform.SetParent(dynamicObjects, worldPositionStays: false);
					dynamicInstance.SetActive(value: true);
					definatelyStopProcessingForThisFrame = true;
				}
			}
			else
			{
				// Non-dynamic assets are walked through the loaded prefab's transform like an
				// ordinary node.
				frame.asset = (frame.assetToLoad.loadedAsset as GameObject).transform;
			}
		}
		MeshRenderer meshRenderer = null;
		Mesh nodeMesh = null;
		TaggedAssetIdentifierRestrictions taggedAssetIdentifierRestrictions = null;
		StaticLOD staticLOD = null;
		// Snapshot so restrictions added by this node and its subtree are dropped when it is
		// popped.
		frame.restrictedTagsCount = restrictedTags.count;
		if (!mustInstantiate)
		{
			componentsArray.Clear();
			frame.asset.GetComponents(typeof(Component), componentsArray);
			for (int i = 0; i < componentsArray.Count; i++)
			{
				Component component = componentsArray[i];
				if (component is TaggedAssetLoader)
				{
					TaggedAssetLoader taggedAssetLoader = (TaggedAssetLoader)component;
					// A loader applies only above its maxTransformDepth, and a value of 0 or less
					// means no limit. For example, with maxTransformDepth 3 at depth 3 the loader
					// is ignored and the children are walked plainly.
					if (taggedAssetLoader.maxTransformDepth <= 0 || currentStackDepth < taggedAssetLoader.maxTransformDepth)
					{
						frame.assetLoader = taggedAssetLoader;
					}
					continue;
				}
				if (component is MeshFilter)
				{
					MeshFilter meshFilter = (MeshFilter)component;
					nodeMesh = meshFilter.sharedMesh;
					continue;
				}
				if (component is MeshRenderer)
				{
					meshRenderer = (MeshRenderer)component;
					continue;
				}
				if (component is TaggedAssetIdentifierRestrictions)
				{
					taggedAssetIdentifierRestrictions = (TaggedAssetIdentifierRestrictions)component;
					foreach (TaggedAssetIdentifierRestrictions.TagRestriction tagRestriction in taggedAssetIdentifierRestrictions.ensureIdentifiersAreSameForTags)
					{
						restrictedTags.AddPair(new RestrictedTagIdentifiers.Pair
						{
							tag = tagRestriction.tag,
							identifier = tagRestriction.forceAlwaysToBeThisIdentifier,
							hasBeenForced = (tagRestriction.forceAlwaysToBeThisIdentifier > 0)
						});
					}
					continue;
				}
				if (component is StaticLOD)
				{
					staticLOD = (StaticLOD)component;
					continue;
				}
				if (component is BoxCollider)
				{
					BoxCollider boxCollider = (BoxCollider)component;
					// Boxes tagged PathCollision are skipped; the rest use the node's layer, tag
					// and chunk-space transform.
					if (!boxCollider.gameObject.tag.Equals("PathCollision"))
					{
						BoxManager.Instance.AddBox(boxes, frame.asset.gameObject.layer, frame.asset.gameObject.tag, frame.transform, boxCollider.center, boxCollider.size, 8f);
					}
					else
					{
						Debug.Log("Removing collision");
					}
					continue;
				}
				if (component is PavementPlacer)
				{
					PavementPlacer pavementPlacer = (PavementPlacer)component;
					// On race tracks the main path draws one seed from rand and uses its own
					// generator.
					Random mainPathRand = rand;
					if (World.Instance.worldType == WorldType.RaceTrack)
					{
						int seed = rand.Next();
						mainPathRand = new Random(seed);
						int desiredOpponentCount = SteppyChallenges.DesiredOpponentCount;
						if (desiredOpponentCount > 0)
						{
							SteppyChallenges.ChallengeInfo.Opponent[] opponents = SteppyChallenges.currentChallengeInfo.opponents;
							for (int j = 0; j < desiredOpponentCount; j++)
							{
								SteppyChallenges.ChallengeInfo.Opponent opponent = Utils.GetElementOrDefault(opponents, j);
								// Integer division: a startingDistance of 250 with a
								// LengthPerChunk of 100 gives chunk 2. A null opponents array
								// falls back to this chunk's index.
								int opponentChunkIndex = opponent.startingDistance / Game.LengthPerChunk;
								if (opponents == null)
								{
									opponentChunkIndex = chunkIndex;
								}
								if (opponentChunkIndex > 0)
								{
									// An opponent's cracks depend only on opponentChunkIndex,
									// through a fresh generator with one draw discarded. Opponent
									// j is offset by -(j+1) times opponentPlayerOffset.
									Random freshRandForChunkIndex = PersistentLevelChunkPlacer.GetFreshRandForChunkIndex(opponentChunkIndex);
									Utils.NextUnilateral(freshRandForChunkIndex);
									Random randForPavers = new Random(freshRandForChunkIndex.Next());
									PlacePavers(randForPavers, pavementPlacer, (0f - World.Instance.opponentPlayerOffset) * (j + 1), Game.Instance.opponentPlayerGrounds[j], ref frame, ref definatelyStopProcessingForThisFrame);
								}
							}
						}
					}
					PlacePavers(mainPathRand, pavementPlacer, 0f, Ground.MainPlayerInstance, ref frame, ref definatelyStopProcessingForThisFrame);
					continue;
				}
				if (component is MissionLandmark)
				{
					MissionLandmark missionLandmark = (MissionLandmark)component;
					GameObject landmark = new GameObject("Landmark", typeof(MissionLandmark));
					Utils.SetLocalTransformMatrix(landmark.transform, frame.transform);
					landmark.transform.SetParent(dynamicObjects, worldPositionStays: false);
					landmark.SetActive(value: true);
					landmark.GetComponent<MissionLandmark>().Setup(missionLandmark.missionTag);
					definatelyStopProcessingForThisFrame = true;
					continue;
				}
				// Any other component forces the whole node to be instantiated instead of baked.
				if (!(component is Transform) && !(component is PoolableAsset) && !(component is RandomisedLevelComponent))
				{
					mustInstantiate = true;
				}
			}
		}
		if (staticLOD != null && nodeMesh != null)
		{
			Vector3 meshCenter = Vector3.zero;
			if (nodeMesh != null)
			{
				meshCenter = nodeMesh.bounds.center;
			}
			// The LOD index is the chunk-space x of the mesh center divided by -20. For example, x
			// -40 gives 2, which selects lods[2] after rounding and clamping. A null entry keeps
			// the original mesh.
			float lodIndex = frame.transform.MultiplyPoint(meshCenter).x / -20f;
			Mesh lodMesh = Utils.GetClampedElementOrDefault(staticLOD.lods, Utils.RoundToInt(lodIndex));
			if (lodMesh != null)
			{
				nodeMesh = lodMesh;
			}
		}
		if (!mustInstantiate)
		{
			if (nodeMesh != null && meshRenderer != null)
			{
				// Each submesh is added on its own with its clamped material and the renderer's
				// shadow settings.
				for (int k = 0; k < nodeMesh.subMeshCount; k++)
				{
					AddMesh(nodeMesh, frame.transform, k, Utils.GetClampedElementOrDefault(meshRenderer.sharedMaterials, k), meshRenderer.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.Off, !meshRenderer.receiveShadows);
				}
			}
		}
		else if (frame.asset != null)
		{
			// The whole object is copied, so the pop loop skips walking its children.
			GameObject copy = UnityEngine.Object.Instantiate(frame.asset.gameObject);
			Utils.SetLocalTransformMatrix(copy.transform, frame.transform);
			copy.transform.SetParent(dynamicObjects, worldPositionStays: false);
			copy.SetActive(value: true);
			definatelyStopProcessingForThisFrame = true;
		}
		while (true)
		{
			// Pop finished frames. A frame is done when all its children are tried, when mustInstantiate says
			// the object was copied whole so its children are not walked, or when the stack is
			// near its 128-entry limit so the push below stays in bounds. Restoring
			// restrictedTags.count drops any tag restrictions added inside the subtree.
			while (frame.childrenMade >= frame.numChildrenToMake || mustInstantiate || currentStackDepth > creationStack.Length - 2)
			{
				mustInstantiate = false;
				restrictedTags.count = frame.restrictedTagsCount;
				creationStack[currentStackDepth] = default(CreationStack);
				currentStackDepth--;
				// Popping the root ends the walk; the call returns true so baking starts on the
				// next call.
				if (currentStackDepth < 0)
				{
					isFullyCreated = true;
					return true;
				}
				frame = creationStack[currentStackDepth];
			}
			CreationStack childFrame = default(CreationStack);
			// The index of the child being tried in this pass.
			int childrenMade = frame.childrenMade;
			frame.childrenMade++;
			if (frame.assetLoader != null)
			{
				if (childrenMade == 0)
				{
					// With forceAtLeastOne set, one random child index is chosen to spawn
					// regardless of its roll.
					frame.forceLoadOnChild = ((!frame.assetLoader.forceAtLeastOne) ? (-1) : rand.Next(0, frame.numChildrenToMake));
				}
				Transform asset = frame.asset;
				TaggedAssetLoader assetLoader = frame.assetLoader;
				// Null when the index is past childCount, as with a childless loader.
				Transform child = ((childrenMade >= asset.childCount) ? null : asset.GetChild(childrenMade));
				Matrix4x4 localTransformMatrix = Utils.GetLocalTransformMatrix(child);
				TaggedAssetLoader.SpawnState spawnState = assetLoader.GetSpawnState(rand);
				// The spawn offset and scale apply in child space before the parent transform.
				localTransformMatrix *= Matrix4x4.TRS(spawnState.offset, Quaternion.identity, spawnState.scale);
				localTransformMatrix = frame.transform * localTransformMatrix;
				// A scale below the threshold suppresses the spawn, even for the forced child.
				if (frame.assetLoader.minScaleThreshold > 0f && Utils.MinAbsElement(Utils.GetScale(localTransformMatrix)) < frame.assetLoader.minScaleThreshold)
				{
					spawnState.spawn = false;
					if (frame.forceLoadOnChild == childrenMade)
					{
						frame.forceLoadOnChild = -1;
					}
				}
				if (spawnState.spawn || frame.forceLoadOnChild == childrenMade)
				{
					// Children with chunk z beyond 7.5 take the end environment's tag
					// restrictions, and the rest take the start environment's.
					PersistentLevelChunkPlacer.EnvironmentType environmentType = ((Utils.GetTranslation(localTransformMatrix).z > 7.5f) ? endEnviron : startEnviron);
					if (environmentType != null && environmentType.restrictTags != null)
					{
						foreach (TagWithIdentifier restrictTag in environmentType.restrictTags)
						{
							restrictedTags.AddTagIdentifier(restrictTag.tag, restrictTag.identifier, false);
						}
					}
					TaggedAssets.PotentialTagMatches match = null;
					TaggedAssets.Instance.GeneratePotentialMatches(assetLoader.tags, ref match, restrictedTags);
					TaggedAsset taggedAsset = match.PickRandom(spawnState.assetRandomness);
					if (taggedAsset != null)
					{
						// Any restriction whose identifier is still 0 adopts the chosen asset's
						// positive identifier for that tag, so later picks stay consistent until
						// the pop restores the count.
						for (int l = 0; l < restrictedTags.count; l++)
						{
							int m = 0;
							while (m < taggedAsset.tags.Count)
							{
								RestrictedTagIdentifiers.Pair pair = restrictedTags.pairs[l];
								TaggedAsset.Tag tag = taggedAsset.tags[m];
								if (tag.tag != pair.tag || tag.identifier <= 0 || pair.identifier != 0)
								{
									m++;
									continue;
								}
								pair.identifier = tag.identifier;
								restrictedTags.pairs[l] = pair;
								break;
							}
						}
						childFrame.transform = localTransformMatrix;
						childFrame.assetToLoad = taggedAsset;
					}
				}
				// Nothing to spawn, so the loop tries the next child within this same call.
				if (childFrame.assetToLoad == null)
				{
					continue;
				}
			}
			else
			{
				childFrame.asset = frame.asset.GetChild(childrenMade);
				if (childFrame.asset != null && !childFrame.asset.gameObject.activeSelf)
				{
					continue;
				}
				childFrame.transform = frame.transform * Utils.GetLocalTransformMatrix(childFrame.asset);
			}
			// Saves the parent's progress, then pushes the child, which is processed on the next
			// call.
			creationStack[currentStackDepth] = frame;
			currentStackDepth++;
			creationStack[currentStackDepth] = childFrame;
			return true;
		}
	}

	/// <summary>
	/// The column comes from -x/12 and the row from z over a fifth of the chunk length. For
	/// example, with LengthPerChunk 100, x -15 and z 45 give column 1 and row 2. A bucket is reused
	/// only when all five keys match; otherwise a new one is added.
	/// </summary>
	public BakedMesh GetBakedMeshForPos(Vector3 pos, Material mat, bool noShadowsCast, bool noShadowsRecieved)
	{
		int column = Mathf.Clamp(Mathf.FloorToInt((0f - pos.x) / 12f), 0, 2);
		int row = Mathf.Clamp(Mathf.FloorToInt(pos.z / (Game.LengthPerChunk / 5f)), 0, 4);
		// Columns past the first never cast or receive shadows.
		if (column > 0)
		{
			noShadowsCast = true;
			noShadowsRecieved = true;
		}
		// With useLessShadows, anything left of x -0.1 stops casting shadows.
		if (pos.x < -0.1f && Game.Instance.useLessShadows)
		{
			noShadowsCast = true;
		}
		for (int i = 0; i < bakedMeshes.Count; i++)
		{
			BakedMesh bakedMesh = bakedMeshes[i];
			if (bakedMesh.xPos == column && bakedMesh.yPos == row && bakedMesh.material == mat && bakedMesh.noShadowsCast == noShadowsCast && bakedMesh.noShadowsRecieved == noShadowsRecieved)
			{
				return bakedMesh;
			}
		}
		BakedMesh newBakedMesh = new BakedMesh
		{
			xPos = column,
			yPos = row,
			material = mat,
			noShadowsCast = noShadowsCast,
			noShadowsRecieved = noShadowsRecieved
		};
		bakedMeshes.Add(newBakedMesh);
		return newBakedMesh;
	}

	/// <summary>
	/// Frees the combined meshes, returns the boxes to BoxManager, destroys the dynamic objects and
	/// each list's cracks, then destroys the base object.
	/// </summary>
	public void Destroy()
	{
		for (int i = 0; i < bakedMeshes.Count; i++)
		{
			BakedMesh bakedMesh = bakedMeshes[i];
			if (bakedMesh.filter != null)
			{
				Mesh sharedMesh = bakedMesh.filter.sharedMesh;
				bakedMesh.filter.sharedMesh = null;
				UnityEngine.Object.Destroy(sharedMesh);
			}
		}
		bakedMeshes.Clear();
		// Iterating from the end keeps the remaining indices valid if releasing detaches the
		// child.
		for (int i = boxes.transform.childCount - 1; i >= 0; i--)
		{
			BoxManager.Instance.ReleaseBox(boxes.transform.GetChild(i));
		}
		for (int i = dynamicObjects.transform.childCount - 1; i >= 0; i--)
		{
			Utils.DestroyObject(dynamicObjects.GetChild(i), true);
		}
		for (int j = 0; j < crackLists.Count; j++)
		{
			CrackList crackList = Utils.GetElementOrDefault(crackLists, j);
			// Lists without both ends set are skipped.
			if (crackList.firstCrack == null || crackList.lastCrack == null)
			{
				continue;
			}
			Crack crack = crackList.firstCrack;
			while (crack != null)
			{
				// Read before Crack.Destroy, so the walk can continue past the destroyed crack.
				Crack nextCrack = crack.nextCrack;
				Crack.Destroy(crack);
				if (crack == crackList.lastCrack)
				{
					break;
				}
				crack = nextCrack;
			}
			crackList.firstCrack = null;
			crackList.lastCrack = null;
		}
		crackLists.Clear();
		Utils.DestroyObject(baseTransform.gameObject, true);
		baseTransform = null;
	}
}
