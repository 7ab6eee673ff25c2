/*
 * Loads Unity assets such as prefabs, textures, atlases, animator controllers, sound objects and
 * text tables, and caches many of them. Assets come from asset bundles when AssetUpdater allows
 * it, and otherwise from Resources. Each loader builds a folder, an asset name and usually a
 * bundle name, then calls the static loadAsset. After each successful bundle load, loadAsset
 * increments one of two per-bundle counters through the singleton instance. Most loaders keep
 * results in per-kind dictionaries so later calls skip the load. collectCaches empties those
 * dictionaries, and unloadAssetBundles or unloadAssetBundlesWhenAfterPlay release each bundle as
 * many times as it was counted.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Lanroto;
using UE = UnityEngine;

namespace Rs2 {
	/// <summary>
	/// Singleton component that owns every cache dictionary and bundle counter below; Init keeps it
	/// alive across scene changes.
	/// </summary>
	public class ResourceManager : MonoSingleton<ResourceManager> {
		/// <summary>
		/// Folder constants end in '/' because they are prefixed directly to asset names to form
		/// Resources paths and bundle names; the three bundle-name constants have no trailing slash
		/// and each names one shared bundle.
		/// </summary>
		public const string breakableBundleName = "breakables/common";
		public const string particleFxBundleName = "particles/fx";
		public const string projectileBundleName = "projectiles/common";
		public const string playerFolder = "players/";
		public const string npcFolder = "npcs/";
		public const string bossNpcFolder = "npcs_boss/";
		public const string petFolder = "pets/";
		public const string breakableFolder = "breakables/";
		public const string equipFolder = "equips/";
		public const string particleFolder = "particles/";
		public const string particleCharFolder = "particles_char/";
		public const string sfxPlayersFolder = "sfx_players/";

		/// <summary>
		/// Prefab caches keyed either by asset name or by a data code; several of them store the
		/// load result even when it is null, so a missing asset is not looked up again until
		/// collectCaches clears the cache.
		/// </summary>
		Dictionary<string, GameObject> _transformationPrefabs = new Dictionary<string, GameObject>();
		/// <summary>
		/// Filled only by loadPlayerPrefab and only with non-null prefabs; hasPrefab also reads it
		/// to decide how unloadEntity treats a player.
		/// </summary>
		Dictionary<DataCode.Value, GameObject> _playerPrefabs = new Dictionary<DataCode.Value, GameObject>();
		Dictionary<DataCode.Value, GameObject> _npcPrefabs = new Dictionary<DataCode.Value, GameObject>();
		/// <summary>
		/// Filled by preloadAnimatorController; loadAnimatorController reads it but never adds to
		/// it.
		/// </summary>
		Dictionary<string, RuntimeAnimatorController> _animatorControllers = new Dictionary<string, RuntimeAnimatorController>();
		Dictionary<string, GameObject> _squareNpcPrefabs = new Dictionary<string, GameObject>();
		Dictionary<string, GameObject> _critterPrefabs = new Dictionary<string, GameObject>();
		Dictionary<DataCode.Value, GameObject> _equipPrefabs = new Dictionary<DataCode.Value, GameObject>();
		Dictionary<string, GameObject> _fishingPrefabs = new Dictionary<string, GameObject>();
		Dictionary<DataCode.Value, GameObject> _breakableEntityPrefabs = new Dictionary<DataCode.Value, GameObject>();
		Dictionary<string, GameObject> _guiPrefabs = new Dictionary<string, GameObject>();
		/// <summary>
		/// Textures keyed by the equip or NPC data code they belong to, filled by loadTexture and
		/// read back through getTexture.
		/// </summary>
		Dictionary<DataCode.Value, Texture> _textures = new Dictionary<DataCode.Value, Texture>();
		Dictionary<string, Texture> _loadingTipTextures = new Dictionary<string, Texture>();
		Dictionary<string, Texture> _worldmapBgTextures = new Dictionary<string, Texture>();
		/// <summary>
		/// Shared by the expedition, raid, tower, tutorial and shop loaders and keyed by asset name
		/// alone, so a name already cached from one subfolder is returned to the others as well.
		/// </summary>
		Dictionary<string, Texture> _subFolderTextures = new Dictionary<string, Texture>();
		Dictionary<string, Texture> _talkTextures = new Dictionary<string, Texture>();
		Dictionary<string, Texture> _dialogBgTextures = new Dictionary<string, Texture>();
		Dictionary<string, Texture> _salesPopupBgTextures = new Dictionary<string, Texture>();
		/// <summary>
		/// Filled by loadSprite with sprites built from textures; only non-null sprites are stored.
		/// </summary>
		Dictionary<string, Sprite> _dialogSprites = new Dictionary<string, Sprite>();
		Dictionary<string, UIAtlas> _atlases = new Dictionary<string, UIAtlas>();
		/// <summary>
		/// Holds instantiated sound objects rather than prefabs, keyed by asset name, so loadSfx
		/// hands out one shared instance per sound asset while it lives.
		/// </summary>
		Dictionary<string, GameObject> _sfxs = new Dictionary<string, GameObject>();
		Dictionary<string, Texture> _cardIconTextures = new Dictionary<string, Texture>();
		/// <summary>
		/// Non-null while doUnloadUnusedAssets runs; lets unloadUnusedAssets keep a single unload
		/// pass going at a time.
		/// </summary>
		Coroutine _unloadCoroutine;
		/// <summary>
		/// Number of successful bundle loads per lowercased bundle name, for loads not flagged
		/// unloadAfterPlay; unloadAssetBundles unloads each bundle this many times.
		/// </summary>
		Dictionary<string, int> _loadedAssetBundles = new Dictionary<string, int>();
		/// <summary>
		/// Counts loads flagged unloadAfterPlay in the same way, for
		/// unloadAssetBundlesWhenAfterPlay to consume.
		/// </summary>
		Dictionary<string, int> _sfxUnloadAfterPlay = new Dictionary<string, int>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void unloadNguiAtlases() {
			HashSet<Material> materials = getNguiAtlasMaterials();
			unloadNguiAtlasMaterials(materials);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static HashSet<Material> getNguiAtlasMaterials() {
			// FindObjectsOfType returns only active objects, so sprites on inactive objects add no
			// materials.
			UISprite[] uiSprites = UE.Object.FindObjectsOfType<UISprite>();
			if (uiSprites.Length <= 0) {
				return null;
			}

			// The set keeps an atlas material shared by many sprites from being visited more than
			// once.
			HashSet<Material> materials = new HashSet<Material>();
			for (int i = 0, cnt = uiSprites.Length; i < cnt; ++i) {
				UISprite uiSprite = uiSprites[i];
				if (uiSprite.atlas == null)
					continue;

				Material mat = uiSprite.atlas.spriteMaterial;
				if (mat != null) {
					materials.Add(mat);
				}
			}

			return materials;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static HashSet<Font> getTruetypeFonts() {
			// Searches below the UIRoot that FindObjectOfType returns, including inactive labels
			// because of the true argument; returns null when there are no labels.
			UIRoot uiRoot = UE.Object.FindObjectOfType<UIRoot>();
			UILabel[] labels = uiRoot.GetComponentsInChildren<UILabel>(true);
			if (labels.Length <= 0) {
				return null;
			}

			HashSet<Font> fonts = new HashSet<Font>();
			for (int i = 0, cnt = labels.Length; i < cnt; ++i) {
				// Labels that share a font add it once, because the set ignores duplicates.
				fonts.Add(labels[i].trueTypeFont);
			}

			return fonts;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void unloadNguiAtlasMaterials(HashSet<Material> materials) {
			if (materials == null)
				return;

			// Unloads each material's main texture rather than the material itself, then empties
			// the set so it keeps no references to unloaded assets.
			HashSet<Material>.Enumerator it = materials.GetEnumerator();
			while (it.MoveNext()) {
				Material mat = it.Current;
				Resources.UnloadAsset(mat.mainTexture);
			}
			materials.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void unloadTruetypeFonts(HashSet<Font> fonts) {
			if (fonts == null)
				return;

			// Each font asset itself is passed to Resources.UnloadAsset, then the set is emptied.
			HashSet<Font>.Enumerator it = fonts.GetEnumerator();
			while (it.MoveNext()) {
				Font font = it.Current;
				Resources.UnloadAsset(font);
			}
			fonts.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Init() {
			// Keeps this component, and with it every cache and bundle counter, alive when a new
			// scene loads.
			DontDestroyOnLoad(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void collectCaches() {
			_transformationPrefabs.Clear();
			_playerPrefabs.Clear();
			_npcPrefabs.Clear();
			_squareNpcPrefabs.Clear();
			_critterPrefabs.Clear();
			_equipPrefabs.Clear();
			_fishingPrefabs.Clear();
			_breakableEntityPrefabs.Clear();
			_guiPrefabs.Clear();
			_textures.Clear();
			_atlases.Clear();
			_worldmapBgTextures.Clear();
			_dialogSprites.Clear();
			_dialogBgTextures.Clear();
			_talkTextures.Clear();
			_loadingTipTextures.Clear();
			_sfxs.Clear();
			_salesPopupBgTextures.Clear();
			_cardIconTextures.Clear();
			_subFolderTextures.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unloadEntity(BaseEntity entity, bool shouldUnloadUnusedAssets = true) {
			// Material instances are destroyed only when the entity's prefab is not in a cache;
			// with a cached prefab the materials are left as they are and only the game object is
			// destroyed.
			if (!this.hasPrefab(entity)) {
				Renderer[] renderers = entity.GetComponentsInChildren<Renderer>();
				for (int i = 0, cnt = renderers.Length; i < cnt; ++i) {
					Renderer renderer = renderers[i];
					// Reading Renderer.materials returns per-renderer material instances, and
					// these are the objects destroyed below; the true argument lets
					// DestroyImmediate remove them even if they count as assets.
					Material[] materials = renderer.materials;
					for (int j = 0, matSize = materials.Length; j < matSize; ++j) {
						Material mat = materials[j];
						if (mat == null)
							continue;

						//--- unload material instance
						UnityEngine.Object.DestroyImmediate(mat, true);
					}
				}
			}

			// Destroy takes effect at the end of the frame; doUnloadUnusedAssets waits one frame
			// before unloading, so this object is gone by then.
			UnityEngine.Object.Destroy(entity.gameObject);

			// Callers destroying several entities can pass false and start a single unload pass at
			// the end.
			if (shouldUnloadUnusedAssets) {
				this.unloadUnusedAssets();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unloadUnusedAssets(Action callback = null) {
			// A call made while a pass is running does not queue another pass: its callback runs
			// at once, before the running pass finishes.
			if (_unloadCoroutine == null) {
				_unloadCoroutine = StartCoroutine(this.doUnloadUnusedAssets(callback));
			} else if (callback != null) {
				callback.Invoke();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unloadAssetBundles() {
			// Without an AssetUpdater nothing is unloaded and the counters are kept.
			if (AssetUpdater.hasInstance()) {
				AssetUpdater assetUpdater = AssetUpdater.instance;
				foreach (KeyValuePair<string, int> kv in _loadedAssetBundles) {
					string bundleName = kv.Key;
					int count = kv.Value;
					// Each counted load is matched by at most one unload call, and hasAssetBundle
					// is checked before every call; for example, a count of 3 gives up to three
					// unloadAssetBundle calls.
					for (int i = 0; i < count; ++i) {
						if (assetUpdater.hasAssetBundle(bundleName)) {
							assetUpdater.unloadAssetBundle(bundleName, false);
						}
					}
				}
				// Counters are reset only here, after all bundles have been processed, and only
				// when an AssetUpdater exists.
				_loadedAssetBundles.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unloadAssetBundlesWhenAfterPlay(string assetName, string folderName) {
			// Rebuilds the bundle name the way loadAsset does when no bundle name is given: folder
			// plus asset name, lowercased; for example, "sfx_players/" and "Win_01" give
			// "sfx_players/win_01".
			string bundleName = (folderName + assetName).ToLower();
			this.unloadAssetBundlesWhenAfterPlay(bundleName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unloadAssetBundlesWhenAfterPlay(string bundleName) {
			int count;
			// Names that were never loaded with unloadAfterPlay have no entry and are ignored.
			if (!_sfxUnloadAfterPlay.TryGetValue(bundleName, out count))
				return;

			if (!AssetUpdater.hasInstance())
				return;

			AssetUpdater assetUpdater = AssetUpdater.instance;
			// Unloads once per counted load, checking on each pass that AssetUpdater still holds
			// the bundle.
			for (int i = 0; i < count; ++i) {
				if (assetUpdater.hasAssetBundle(bundleName)) {
					assetUpdater.unloadAssetBundle(bundleName, false);
				}
			}
		}

		/// <summary>
		/// Called by loadAsset after every successful bundle load; the flag chooses which counter
		/// is incremented, and a new name starts at 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void assetBundleLoaded(string name, bool unloadAfterPlay) {
			if (unloadAfterPlay) {
				int count;
				if ( _sfxUnloadAfterPlay.TryGetValue(name, out count)) {	_sfxUnloadAfterPlay[name] = count + 1
;}
				else { _sfxUnloadAfterPlay.Add(name, 1)
;}
			} else {
				int count;
				if (_loadedAssetBundles.TryGetValue(name, out count)) { _loadedAssetBundles[name] = count + 1
;}
				else { _loadedAssetBundles.Add(name, 1)
;}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Player loadPlayer(Avatar avatar) {
			GameObject player = null;

			// A whole-body costume replaces the player prefab unless the avatar hides costumes or
			// has none equipped.
			if (!avatar.isCostumeHide && avatar.currentCostumeItem != null) {
				CostumeTemplate costumeTemplate = avatar.currentCostumeItem.costumeTemplate;
				if (costumeTemplate.wearType == CostumeWearType.Value.Whole) {
					string costumeName = costumeTemplate.assetName;
					// A separated costume stores two asset names as "first/second"; the second is
					// used when JobStepType.isB is true for the avatar's job step, otherwise the
					// first.
					if (costumeTemplate.isCostumeSeperated) {
						string[] splittedName = costumeName.Split('/');
						if (JobStepType.isB(avatar.jobStep)) {
							costumeName = splittedName[1];
						} else {
							costumeName = splittedName[0];
						}
					}
					player = this.loadCostume(costumeName);
				}
			}

			// Falls back to the plain player prefab when no costume applied or the costume failed
			// to load; returns null only if that prefab is missing too.
			if (player == null) {
				GameObject prefab = this.loadPlayerPrefab(avatar.dataCode);
				if (prefab == null)
					return null;

				player = this.instantiate(prefab);
			}

			// GetComponent gives null if the instantiated object has no Player component.
			return player.GetComponent<Player>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BreakableEntity loadBreakableEntity(DataCode.Value breakableEntityCode, bool shouldConnectPrefab = false) {
			// Unknown codes return null before the cache is touched.
			BreakableEntityTemplate template = BreakableEntityTable.instance.getTemplate(breakableEntityCode);
			if (template == null)
				return null;

			string assetName = template.entry.asset_name;

			GameObject breakable;
			// The load result is cached even when null, so a missing asset is not looked up again
			// until collectCaches runs.
			if (_breakableEntityPrefabs.TryGetValue(breakableEntityCode, out breakable)) {
				//--- do nothing
			} else {
				breakable = loadAsset<GameObject>(ResourceManager.breakableFolder, assetName, breakableBundleName);
				_breakableEntityPrefabs.Add(breakableEntityCode, breakable);
			}

			if (breakable == null)
				return null;

			GameObject breakableObject = instantiate(breakable, shouldConnectPrefab);
			BreakableEntity breakableEntity = breakableObject.GetComponent<BreakableEntity>();
			// The code comes from the template, and hasPrefab later reads it back to find this
			// cache entry.
			breakableEntity.setBreakableEntityCode(template.breakableEntityCode);

			return breakableEntity;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EquipItem loadEquipItem(EquipTemplate equipTemplate, IHitDetectable hitDetector) {
			string assetName = equipTemplate.entry.asset_name;

			GameObject prefab;
			if (_equipPrefabs.TryGetValue(equipTemplate.equipCode, out prefab)) {
				//--- do nothing
			} else {
				// Equip bundles are named after the asset minus its last '_' part; for example,
				// "sword_red_01" loads from bundle "equips/sword_red".
				string bundleName = equipFolder + removeNameSuffix(assetName);
				prefab = loadAsset<GameObject>(ResourceManager.equipFolder, assetName, bundleName);
				_equipPrefabs.Add(equipTemplate.equipCode, prefab);
			}

			if (prefab == null)
				return null;

			// The equip's texture is loaded into _textures under its equip code before the item is
			// built, so getTexture can find it.
			if (equipTemplate.hasTexture()) {
				this.loadTexture(equipTemplate.entry.texture_name, equipTemplate.equipCode);
			}
			GameObject equipObject = instantiate(prefab);
			EquipItem equipItem = equipObject.GetComponent<EquipItem>();
			equipItem.initialize(equipTemplate, hitDetector, true);

			return equipItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadFishing(string assetName) {
			GameObject prefab;
			// loadFishing and loadFishingRod share _fishingPrefabs keyed by asset name, so a name
			// first loaded from one bundle is served from the cache to the other method.
			if (!_fishingPrefabs.TryGetValue(assetName, out prefab)) {
				prefab = loadAsset<GameObject>("fishing/", assetName, "fishing/fishes");
				_fishingPrefabs.Add(assetName, prefab);
			}

			if (prefab == null)
				return null;

			// Unlike loadFishingRod, this returns the prefab itself, not an instance.
			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadFishingRod(string assetName) {
			GameObject prefab;
			if (!_fishingPrefabs.TryGetValue(assetName, out prefab)) {
				prefab = loadAsset<GameObject>("fishing/", assetName, "fishing/rods");
				_fishingPrefabs.Add(assetName, prefab);
			}

			if (prefab == null)
				return null;

			return instantiate(prefab);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadCostume(string assetName) {
			// Costumes are not cached, so each call loads and instantiates again; the bundle is
			// "costumes/" plus the name without its last '_' part.
			string bundleName = "costumes/" + removeNameSuffix(assetName);
			GameObject prefab = loadAsset<GameObject>("costumes/", assetName, bundleName);
			if (prefab == null)
				return null;

			return instantiate(prefab);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void preloadAnimatorController(string assetName) {
			RuntimeAnimatorController animatorController;
			// Fills the cache read by loadAnimatorController; null results are cached as well.
			if (!_animatorControllers.TryGetValue(assetName, out animatorController)) {
				animatorController = loadAsset<RuntimeAnimatorController>("animators/", assetName, "players/animator");
				_animatorControllers.Add(assetName, animatorController);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RuntimeAnimatorController loadAnimatorController(string assetName) {
			RuntimeAnimatorController animatorController;
			// On a cache miss the controller is loaded without being stored.
			if (!_animatorControllers.TryGetValue(assetName, out animatorController)) {
				animatorController = loadAsset<RuntimeAnimatorController>("animators/", assetName, "players/animator");
			}

			if (animatorController == null)
				return null;

			// Each call returns a newly instantiated copy, so the cached controller itself is
			// never handed out.
			animatorController = UE.Object.Instantiate(animatorController) as RuntimeAnimatorController;

			return animatorController;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void loadLevelConfig(string levelConfigPrefabName) {
			if (string.IsNullOrEmpty(levelConfigPrefabName))
				return;

			StringBuilder pathBuilder = new StringBuilder(100);
			pathBuilder.Append("level_configs/");

			string prefabName = levelConfigPrefabName;
			// A name with slashes is split into subfolders and a final prefab name; for example,
			// "town/day/config" gives folder "level_configs/town/day/" and prefab "config", and
			// with no bundle name the bundle becomes "level_configs/town/day/config".
			string[] names = levelConfigPrefabName.Split('/');
			if (names.Length > 1) {
				prefabName = names[names.Length - 1];
				for (int i = 0, len = names.Length - 1; i < len; ++i) {
					pathBuilder.Append(names[i]);
					pathBuilder.Append("/");
				}
			}

			GameObject prefab = loadAsset<GameObject>(pathBuilder.ToString(), prefabName);
			// The instance is not returned, and instantiate returns null without error when the
			// prefab is missing.
			this.instantiate(prefab);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UIAtlas loadAtlas(string assetName) {
			if (string.IsNullOrEmpty(assetName))
				return null;

			UIAtlas atlas = null;
			// Cached atlases are returned at once; only objects carrying a UIAtlas component are
			// cached, so failed loads are tried again on the next call.
			if (_atlases.TryGetValue(assetName, out atlas))
				return atlas;

			// An empty bundle name makes loadAsset use the path, so the bundle is "atlases/" plus
			// the name.
			GameObject atlasObject = loadAsset<GameObject>("atlases/", assetName, string.Empty);
			if (atlasObject == null)
				return null;

			atlas = atlasObject.GetComponent<UIAtlas>();
			if (atlas != null) {
				_atlases.Add(assetName, atlas);
			}

			return atlas;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadGui(string assetName) {
			GameObject prefab = loadGuiPrefab(assetName);
			// A missing prefab yields null because instantiate checks for null.
			return instantiate(prefab);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadGui(string assetName, Transform parent) {
			GameObject prefab = loadGuiPrefab(assetName);
			// Instantiates under parent through Unity.instantiate instead of at the origin.
			return instantiate(prefab, parent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadExpeditionTexture(string assetName) {
			// Resource path "textures/expedition/" plus the name, bundle "textures/expedition";
			// the result is cached in the shared _subFolderTextures.
			return loadSubFolderTexture(assetName, "expedition/", "textures/expedition");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadRaidTexture(string assetName) {
			return loadSubFolderTexture(assetName, "Raid_BG/", "textures/raid");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadTowerTexture(string assetName) {
			return loadSubFolderTexture(assetName, "five_towers/", "textures/five_towers");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadTalkTexture(string assetName) {
			Texture texture;
			// Only non-null textures are cached here, so a missing texture is looked up again on
			// every call.
			if (!_talkTextures.TryGetValue(assetName, out texture)) {
				texture = loadAsset<Texture>("textures_talk/", assetName, "textures_talk/common");
				if (texture != null)
					_talkTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadDialogBgTexture(string assetName) {
			Texture texture;
			if (!_dialogBgTextures.TryGetValue(assetName, out texture)) {
				texture = loadAsset<Texture>("textures_dialog_bg/", assetName, "textures_dialog_bg/common");
				if (texture != null)
					_dialogBgTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadSalesPopupBgTexture(string assetName) {
			Texture texture;
			if (!_salesPopupBgTextures.TryGetValue(assetName, out texture)) {
				texture = loadAsset<Texture>("textures_salespopup_bg/", assetName, "textures_salespopup_bg/common");
				if (texture != null)
					_salesPopupBgTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadTutorialTexture(string assetName) {
			return loadSubFolderTexture(assetName, "tutorial/", "textures/tutorial");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadLoadingTipTexture(string assetName) {
			Texture texture;
			if (!_loadingTipTextures.TryGetValue(assetName, out texture)) {
				texture = loadAsset<Texture>("textures_tip/", assetName, "textures_tip/common");
				if (texture != null)
					_loadingTipTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadWorldMapBG(string assetName) {

			Texture texture;
			if (!_worldmapBgTextures.TryGetValue(assetName, out texture)) {
				texture = loadAsset<Texture>("textures_worldmap_bg/", assetName, "textures_worldmap_bg/common");
				if (texture != null)
					_worldmapBgTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture getTexture(DataCode.Value dataCode) {
			Texture texture = null;
			if (_textures.TryGetValue(dataCode, out texture) == false) {
				return null;
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadGuildFlagTexture(string textureName) {
			// Not cached, so each call goes through loadAsset and counts another load of
			// "textures/common".
			return loadAsset<Texture>("textures/", textureName, "textures/common");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadCardIconTexture(string assetName) {
			Texture texture;
			if (!_cardIconTextures.TryGetValue(assetName, out texture)) {
				texture = loadAsset<Texture>("cards/", assetName, "cards/common");
				if (texture != null)
					_cardIconTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Texture loadShopTexture(string assetName) {
			return loadSubFolderTexture(assetName, "shop/", "textures/shop");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadPlayerPrefab(DataCode.Value playerCode) {
			// Resolves the code to a template, returning null if the code is unknown, then uses
			// the template overload.
			PlayerTemplate template = PlayerTable.instance.getTemplate(playerCode);
			if (template == null)
				return null;

			return loadPlayerPrefab(template);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadPlayerPrefab(PlayerTemplate playerTemplate) {
			string assetName = playerTemplate.entry.avatar_asset_name;

			GameObject prefab;
			// Cached by player code, and only when the load succeeded.
			if (!_playerPrefabs.TryGetValue(playerTemplate.playerCode, out prefab)) {
				string bundleName = playerFolder + removeNameSuffix(assetName);
				prefab = loadAsset<GameObject>(playerFolder, assetName, bundleName);

				if (prefab != null)
					_playerPrefabs.Add(playerTemplate.playerCode, prefab);
			}

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadTransformationPrefab(PlayerTemplate playerTemplate) {
			string assetName = playerTemplate.entry.transform_asset_name;
			GameObject prefab;
			// Keyed by transform asset name, so players sharing one transformation share the
			// cached prefab.
			if (!_transformationPrefabs.TryGetValue(assetName, out prefab)) {
				prefab = loadAsset<GameObject>("transformations/", assetName, "transformations/common");
				_transformationPrefabs.Add(assetName, prefab);
			}

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadNpcPrefab(DataCode.Value npcCode, bool shouldCache = true) {
			NpcTemplate template = NpcTable.instance.getTemplate(npcCode);
			if (template == null)
				return null;

			GameObject prefab;
			// With shouldCache false the prefab is loaded but not stored, and hasPrefab then
			// reports the NPC as uncached.
			if (!_npcPrefabs.TryGetValue(npcCode, out prefab)) {
				string assetName = template.entry.asset_name;
				// The folder comes from the name prefix and also begins the bundle name; for
				// example, "b_dragon_01" gives folder "npcs_boss/" and bundle
				// "npcs_boss/b_dragon".
				string folderName = getNpcAssetFolder(assetName);
				string bundleName = folderName + removeNameSuffix(assetName);
				prefab = loadAsset<GameObject>(folderName, assetName, bundleName);

				if (shouldCache) {
					_npcPrefabs.Add(npcCode, prefab);
				}
			}

			// Runs on cache hits too; loadTexture returns early when the code already has a
			// texture.
			if (template.hasTexture()) {
				loadTexture(template.entry.texture_name, template.npcCode);
			}

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadDummyNpcPrefab() {
			string assetName = "n_dummy";
			string bundleName = npcFolder;
			// Here bundleName holds the folder, so the bundle becomes "npcs/n_dummy".
			GameObject prefab = loadAsset<GameObject>(bundleName, assetName, bundleName + assetName);

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadDummyPlayerPrefab() {
			string assetName = "p_dummy";
			string bundleName = playerFolder;
			GameObject prefab = loadAsset<GameObject>(bundleName, assetName, bundleName + assetName);

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadSquareNpcsController(string assetName) {
			// Not cached, unlike loadSquareNpcPrefab, though both read the same bundle.
			GameObject prefab = loadAsset<GameObject>("npcs_square/", assetName, "npcs_square/common");

			if (prefab == null)
				return null;

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadSquareNpcPrefab(string assetName) {
			GameObject prefab;
			if (!_squareNpcPrefabs.TryGetValue(assetName, out prefab)) {
				prefab = loadAsset<GameObject>("npcs_square/", assetName, "npcs_square/common");
				_squareNpcPrefabs.Add(assetName, prefab);
			}

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadDropItemPrefab(DataCode.Value dropItemCode) {
			DropItemTemplate dropItem = DropItemTable.instance.getTemplate(dropItemCode);
			if (dropItem == null)
				return null;

			string assetName = dropItem.entry.asset_name;

			GameObject prefab = loadAsset<GameObject>("droppables/", assetName, "droppables/common");

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadCritterPrefab(string assetName) {
			GameObject prefab;
			if (!_critterPrefabs.TryGetValue(assetName, out prefab)) {
				prefab = loadAsset<GameObject>("critters/", assetName, "critters/common");
				_critterPrefabs.Add(assetName, prefab);
			}

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadProjectilePrefab(string assetName) {
			GameObject prefab = loadAsset<GameObject>("projectiles/", assetName, projectileBundleName);
			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadParticlePrefab(string assetName) {
			string folderName = particleFolder;
			string bundleName = particleFxBundleName;
			// A name containing '@' after its first character is loaded from particles_char/, and
			// the part before '@' loses its last '_' part only if that '_' sits past index 4; for
			// example, "c_warrior_01@slash" gives bundle "particles_char/c_warrior".
			int index = assetName.IndexOf('@');
			if (index > 0) {
				folderName = particleCharFolder;
				bundleName = particleCharFolder + removeNameSuffix(assetName.Substring(0, index), 4);
			}
			GameObject prefab = loadAsset<GameObject>(folderName, assetName, bundleName);
			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadEquipParticlePrefab(string assetName) {
			GameObject prefab = loadAsset<GameObject>("particles/equip/", assetName, "particles/equip");
			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadCinemaParticlePrefab(string assetName) {
			GameObject prefab = loadAsset<GameObject>("particles/cinema/", assetName, "particles/cinema");
			return prefab;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadDailyDungeonParticlePrefab(string assetName) {
			GameObject prefab = loadAsset<GameObject>("particles/dailydungeon/", assetName, "particles/dailydungeon");
			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void loadSfx(DataCode.Value entityCode) {
			string assetName = null;
			string folderName = null;
			string bundleName = null;
			// Player sounds use the default bundle, folder plus asset name; NPC sounds use a
			// bundle named after the asset minus its last '_' part when that '_' lies past index
			// 3; any other code type loads nothing.
			if (DataCode.getCodeType(entityCode) == CodeType.Value.Player) {
				PlayerTemplate playerTemplate = PlayerTable.instance.getTemplate(entityCode);
				assetName = playerTemplate.entry.sfx_asset_name;
				folderName = sfxPlayersFolder;
			} else if (DataCode.getCodeType(entityCode) == CodeType.Value.Npc) {
				NpcTemplate npcTemplate = NpcTable.instance.getTemplate(entityCode);
				assetName = npcTemplate.entry.sfx_asset_name;
				folderName = "sfx_npcs/";
				if (!string.IsNullOrEmpty(assetName))
					bundleName = folderName + removeNameSuffix(assetName, 3);
			} else {
				return;
			}

			if (string.IsNullOrEmpty(assetName))
				return;

			// Loaded with unloadAfterPlay false, so the bundle is counted in _loadedAssetBundles.
			this.loadSfx(assetName, folderName, bundleName, false /*unloadAfterPlay*/);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void loadSfxForEmotion(PlayerTemplate playerTemplate) {
			string assetName = playerTemplate.entry.sfx_emotion_asset_name;
			this.loadSfx(assetName, sfxPlayersFolder, null /*bundleName*/, false /*unloadAfterPlay*/);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void loadSfxForVictory(PlayerTemplate playerTemplate) {
			string assetName = playerTemplate.entry.sfx_victory_asset_name;
			this.loadSfx(assetName, sfxPlayersFolder, null /*bundleName*/, false /*unloadAfterPlay*/);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void loadSfxForUI(PlayerTemplate playerTemplate) {
			string assetName = playerTemplate.entry.sfx_ui_asset_name;
			this.loadSfx(assetName, sfxPlayersFolder, null /*bundleName*/, false /*unloadAfterPlay*/);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void loadSfxForJob(PlayerTemplate playerTemplate) {
			string assetName = playerTemplate.entry.sfx_job_asset_name;
			this.loadSfx(assetName, sfxPlayersFolder, null /*bundleName*/, false /*unloadAfterPlay*/);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadPlayersSfxByName(string assetName, bool unloadAfterPlay = false) {
			// With unloadAfterPlay true the bundle is counted in _sfxUnloadAfterPlay and can be
			// released by unloadAssetBundlesWhenAfterPlay(assetName, sfxPlayersFolder).
			return this.loadSfx(assetName, sfxPlayersFolder, null /*bundleName*/, unloadAfterPlay);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadDialogVoice(int groupId) {
			string assetFolderPath = string.Empty;
			string assetName = null;
			string bundleName = null;
			// Ranges are checked in order. The tutorial folder receives 7000–7999.
			if (groupId >= 100 && groupId < 600) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_dameld/";
			} else if (groupId >= 600 && groupId < 1100) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_godome/";
			} else if (groupId >= 1100 && groupId < 1600) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_rerinope/";
			} else if (groupId >= 1600 && groupId < 2100) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_eventstage01/";
			} else if (groupId >= 2100 && groupId < 2600) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_nacriema/";
			} else if (groupId >= 2600 && groupId < 3100) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_Eript/";
			} else if (groupId >= 3100 && groupId < 3600) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_Augusta/";
			} else if (groupId >= 3600 && groupId < 7000) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_sorund_a/";
			} else if (groupId >= 7000 && groupId < 8000) {
				assetFolderPath = assetFolderPath + "sfx_dialogs_tutorial/";
			} else if (groupId >= 8000 && groupId < 9000) {
				// The 8000–8999 range takes its folder from AppSettings instead of a fixed name;
				// ids below 100 or from 9000 up fall through to the final branch.
				assetFolderPath = AppSettings.instance.extraBundleNamePrefix;
			} else {
				assetFolderPath = assetFolderPath + "sfx_dialogs_sorund_b/";
			}
			// Integer division puts ten ids in each asset; for example, groupId 1234 selects
			// "sfx_dialogs_rerinope/" and "dialogGroup_123".
			assetName = "dialogGroup_" + (groupId / 10).ToString();
			bundleName = assetFolderPath + assetName;

			// Checks the bundle first, so a missing voice returns null rather than falling back to
			// Resources; loadSfx then rebuilds the same bundle name from folder plus asset name.
			if (hasAssetBundle(bundleName) == false)
				return null;

			return this.loadSfx(assetName, assetFolderPath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadGuiPrefab(string assetName) {
			GameObject prefab;
			// Null results are cached too.
			if (!_guiPrefabs.TryGetValue(assetName, out prefab)) {
				prefab = loadAsset<GameObject>("guis/", assetName, "guis/common");
				_guiPrefabs.Add(assetName, prefab);
			}

			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool canLoadGuiPrefab() {
			// True only when bundles are usable and AssetUpdater holds "guis/common".
			return hasAssetBundle("guis/common");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GameObject loadTutorialPrefab(string assetName) {
			GameObject prefab = loadAsset<GameObject>("tutorial/", assetName, "tutorial/common");
			return prefab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextAsset getTableAsset(string filename) {
			return ResourceManager.loadAsset<TextAsset>("tables/", filename, "tables/datatable");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextAsset getL10nTableAsset(string filename) {
			// Language-specific tables; with language "en" the folder is "tables/l10n/en/" and the
			// bundle is "tables/l10n/en".
			string language = getLanguage();
			string folderName = string.Format("{0}{1}{2}/", "tables/", "l10n/", language);
			string bundleName = "tables/l10n/" + language;
			return loadAsset<TextAsset>(folderName, filename, bundleName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextAsset getProhibitedTableAsset(string filename) {
			string language = getLanguage();
			string folderName = string.Format("{0}{1}{2}/", "tables/", "prohibited/", language);
			string bundleName = "tables/prohibited/" + language;
			return loadAsset<TextAsset>(folderName, filename, bundleName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static TextAsset loadLanguageFile(string filename) {
			// Without bundles the file loads straight from Resources by its bare name, skipping
			// the suffix lookup in loadAsset.
			if (AssetUpdater.canUseAssetBundle) {
				string bundleName = "tables/" + filename;
				return loadAsset<TextAsset>(string.Empty, filename, bundleName);
			} else {
				return Resources.Load<TextAsset>(filename);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool hasAssetBundle(string bundleName) {
			// Lowercases the name to match how loadAsset names bundles; returns false whenever
			// bundles cannot be used, without touching AssetUpdater.instance.
			return AssetUpdater.canUseAssetBundle && AssetUpdater.instance.hasAssetBundle(bundleName.ToLower());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void loadTexture(string textureName, DataCode.Value dataCode) {
			// Stores one texture per data code; a null result is stored too, so getTexture then
			// returns null without reloading.
			if (_textures.ContainsKey(dataCode))
				return;

			Texture texture = loadAsset<Texture>("textures/", textureName, "textures/common");
			_textures.Add(dataCode, texture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Texture loadSubFolderTexture(string assetName, string subFolder, string bundleName) {
			Texture texture;
			if (!_subFolderTextures.TryGetValue(assetName, out texture)) {
				// The resource path is "textures/" plus the subfolder plus the name; the caller
				// supplies the bundle.
				texture = loadAsset<Texture>(("textures/" + subFolder), assetName, bundleName);
				if (texture != null)
					_subFolderTextures.Add(assetName, texture);
			}

			return texture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Sprite loadSprite(string assetName, string subFolder, string bundleName) {
			Sprite sprite;
			// Builds sprites from Texture2D assets under "textures/" and caches them only when
			// creation succeeded.
			if (!_dialogSprites.TryGetValue(assetName, out sprite)) {
				sprite = loadAssetAsSprite(("textures/" + subFolder), assetName, bundleName);
				if (sprite != null)
					_dialogSprites.Add(assetName, sprite);
			}

			return sprite;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		GameObject loadSfx(string assetName, string soundFolder, string bundleName = null, bool unloadAfterPlay = false) {
			if (string.IsNullOrEmpty(assetName))
				return null;

			GameObject sfxInstance;
			// A cached instance that Unity has destroyed compares equal to null; its entry is
			// removed and the sound is loaded and instantiated again.
			if (_sfxs.TryGetValue(assetName, out sfxInstance)) {
				if (sfxInstance != null)
					return sfxInstance;

				_sfxs.Remove(assetName);
			}

			GameObject prefab = loadAsset<GameObject>(soundFolder, assetName, bundleName, unloadAfterPlay);
			if (prefab == null)
				return null;

			sfxInstance = instantiate(prefab);
			// The new instance, not the prefab, is cached and returned to every later caller.
			_sfxs.Add(assetName, sfxInstance);
			return sfxInstance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static T loadAsset<T>(object folderName, object assetName, string bundleName = null, bool unloadAfterPlay = false)
				where T : UE.Object {
			// The resource path is folder plus name, and it also becomes the bundle name when none
			// is given.
			string assetPath = folderName + (string)assetName;
			UE.Object asset = null;
			Type type = typeof(T);
			if (string.IsNullOrEmpty(bundleName)) {
				bundleName = assetPath;
			}

			// Bundle and asset names are lowercased before the lookup; only a successful bundle
			// load is counted, through the singleton instance.
			if (AssetUpdater.canUseAssetBundle) {
				bundleName = bundleName.ToLower();
				asset = AssetUpdater.instance.loadAsset(bundleName, (assetName as string).ToLower(), type);
				if (asset != null) {
					ResourceManager.instance.assetBundleLoaded(bundleName, unloadAfterPlay);
					return asset as T;
				}
			}

			// The Resources fallback first tries the path with AppSettings' assetNameSuffix
			// appended, then the plain path.
			string assetNameSuffix = AppSettings.instance.assetNameSuffix;
			if (!string.IsNullOrEmpty(assetNameSuffix)) {
				asset = Resources.Load(assetPath + assetNameSuffix, type);
			}

			if (asset == null) {
				asset = Resources.Load(assetPath, type);
			}

			if (asset == null) {
				return null;
			}

			return asset as T;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Sprite loadAssetAsSprite(string folderName, string assetName, string bundleName) {
			Texture2D texture = loadAsset<Texture2D>(folderName, assetName, bundleName);
			if (texture == null)
				return null;

			// The sprite covers the whole texture, with its pivot at the centre.
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

			return sprite;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		GameObject instantiate(GameObject prefab, bool shouldConnectPrefab = false) {
			if (prefab == null)
				return null;

			// Returns null for a null prefab, so callers can pass a failed load straight through.
			return UE.Object.Instantiate(prefab, Vector.zero3, Rotation.identity) as GameObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		GameObject instantiate(GameObject prefab, Transform parent) {
			if (prefab == null)
				return null;

			return Unity.instantiate(prefab, parent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator doUnloadUnusedAssets(Action callback) {
			// Waiting one frame lets pending Destroy calls finish before unused assets are
			// collected.
			yield return null;
			// Waits for Unity's asynchronous unload, then one more frame before a full garbage
			// collection.
			yield return Resources.UnloadUnusedAssets();
			yield return null;
			GC.Collect();
			// The handle is cleared before the callback, so the callback may start a new pass.
			_unloadCoroutine = null;
			if (callback != null)
				callback.Invoke();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string removeNameSuffix(string name, int minIndex = 1) {
			// Cuts the name at its last '_' only if that '_' lies past minIndex; with the default
			// of 1, "p_knight_01" gives "p_knight", while "p_knight" (last '_' at 1) comes back
			// unchanged.
			int index = name.LastIndexOf('_');
			if (index <= minIndex)
				return name;

			return name.Substring(0, index);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getNpcAssetFolder(string name) {
			// Only names with '_' at index 1 get a folder: prefix "b" or "B" maps to npcs_boss/,
			// "t" or "T" to pets/, and any other single character to npcs/; "goblin" and "ab_x"
			// return an empty string.
			int index = name.IndexOf('_');
			if (index != 1)
				return string.Empty;

			string namePrefix = name.Substring(0, index).ToLower();

			if (namePrefix == "b") {
				return bossNpcFolder;
			} else if (namePrefix == "t") {
				return petFolder;
			}

			return npcFolder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool hasPrefab(BaseEntity entity) {
			// Looks up the entity's code in the matching prefab cache; other entity kinds count as
			// having no cached prefab.
			if (entity.isNpc) {
				Npc npc = entity as Npc;
				return _npcPrefabs.ContainsKey(npc.npcTemplate.npcCode);
			} else if (entity.isPlayer) {
				Player player = entity as Player;
				return _playerPrefabs.ContainsKey(player.playerTemplate.playerCode);
			} else if (entity.isBreakable) {
				BreakableEntity breakable = entity as BreakableEntity;
				return _breakableEntityPrefabs.ContainsKey((DataCode.Value)breakable.breakableEntityCode);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static string getLanguage() {
			// Uses the default language when no Settings instance exists.
			if (!Settings.hasInstance())
				return Settings.getDefaultLanguage();
			return Settings.currentLanguage;
		}
	}
}
