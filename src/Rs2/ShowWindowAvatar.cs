/*
 * Loads a player or NPC model under this object's transform and shows it in a UI window through a
 * dedicated camera. Each load first releases any previous entity through unLoad and moves the
 * parent to a spawn height. Unless justCalculation is set, it then assigns render layers, applies
 * a stand angle and scales the camera (at most once per component) and possibly the model by
 * offsetRatio. Rotation, look-at and pitch-zoom components are attached depending on the lobby
 * flag and the event type, and disabling the component unloads the entity.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

namespace Rs2
{
	public class ShowWindowAvatar : MonoBehaviour
	{
		[SerializeField]
		private UILabel entityName;
		[SerializeField]
		private UICamera entityCamera;
		[SerializeField] 
		private bool justCalculation;
		[SerializeField] 
		private GameObject[] bgObjects;
		
		public float offsetRatio;
		private Transform _transform;
		private BaseCharacter _loadedEntity;
		private UIViewport _uiViewport;
		private bool _isAdjustedCamera;

		public BaseCharacter loadedCharacter
		{
			get { return _loadedEntity; }
		}

		private void Awake()
		{
			_transform = transform;
			// The screen's height-to-width ratio is measured against 720/1280, so 1080x1920 gives
			// 1.0 and 1080x2400 gives 0.45 * 1.777, which is about 0.8.
			offsetRatio = (float)Screen.height / Screen.width * 1280F / 720F;
		}

		private void adjustResolution()
		{
			// _isAdjustedCamera is never reset, so repeated loads do not compound the scaling of
			// the camera transform.
			if (_isAdjustedCamera)
				return;

			if( null != entityCamera)
			{
				adjustCameraPositionWithResolution(entityCamera.transform);

				_isAdjustedCamera = true;
			}
		}

		private void adjustCameraPositionWithResolution(Transform camTransform)
		{
			camTransform.localPosition *= offsetRatio;
		}
		
		private void adjustResolutionFitUI()
		{
			if (_isAdjustedCamera)
				return;

			if( null != entityCamera)
			{
				adjustCameraPositionWithResolutionFitUI(entityCamera.transform);

				_isAdjustedCamera = true;
			}
		}

		/// <summary>
		/// Multiplies the camera z by offsetRatio squared, zeroes x and divides the pitch by
		/// offsetRatio. With a ratio of 0.8, z = -10 becomes -6.4, and a pitch of 350 degrees
		/// becomes -10 and then -12.5.
		/// </summary>
		private void adjustCameraPositionWithResolutionFitUI(Transform camTransform)
		{
			float rot = 0;
			
			Vector3 headPos = camTransform.localPosition;
			float z = headPos.z;
			z = z*offsetRatio*offsetRatio;
			
			Vector3 camLocPos = camTransform.localPosition;
			
			rot = camTransform.localEulerAngles.x;
			// Euler x is read back in the range 0 to 360, so values of 180 or more are shifted to
			// negative first; otherwise a slight upward tilt would be scaled as a large angle.
			if (rot >= 180)
				rot -= 360;
				
			rot /= offsetRatio;
			
			camTransform.localRotation = Quaternion.Euler(new Vector3(rot, camTransform.localEulerAngles.y, camTransform.localEulerAngles.z));
			camTransform.localPosition = new Vector3(0, camLocPos.y, z); 
		}

		private void OnDisable()
		{
			unLoad();
		}

		public void setName(string name)
		{
			if(entityName != null)
			{
				entityName.text = name;
				// The label is hidden when the name is null or empty.
				entityName.gameObject.SetActive(!string.IsNullOrEmpty(name));
			}		
		}

		public void unLoad()
		{
			if (_loadedEntity != null)
			{
				if (_loadedEntity.cachedCharacterFx != null)
					if (_loadedEntity.cachedCharacterFx.mecanimEffect != null)
						_loadedEntity.cachedCharacterFx.mecanimEffect.release();

				// The unload call is skipped when no ResourceManager instance exists, but the
				// reference is cleared either way.
				if (MonoSingleton<ResourceManager>.hasInstance())
					MonoSingleton<ResourceManager>.instance.unloadEntity(_loadedEntity, true);
				
				_loadedEntity = null;
			}
		}

		public void setUIViewportSourceCamera()
		{
			if (entityCamera.gameObject.GetComponent<UIViewport>() != null)
				_uiViewport = entityCamera.gameObject.GetComponent<UIViewport>();

			if (_uiViewport != null)
				if (null != EasyTouch.instance.nGUICameras[0])
					_uiViewport.sourceCamera = EasyTouch.instance.nGUICameras[0];
		}
		
		public void enableCamera(bool on)
		{
			entityCamera.gameObject.SetActive(on);
		}

		public void loadPlayer(Avatar avatar, bool inLobby = false, AllowEventType allowEventType = AllowEventType.JustVerticalRotation, bool fitUIHeight = false, float spawnPos = -1000f)
		{
		    // While the camera object is inactive, nothing happens and any current entity stays
		    // loaded.
		    if(!entityCamera.gameObject.activeInHierarchy)
				return;

			unLoad();

			_transform.parent.position = new Vector3(0, spawnPos, 0);
			_transform.parent.localScale = Vector.one3;
			Player player = MonoSingleton<ResourceManager>.instance.loadPlayer(avatar);
			player.initializeForGui(avatar, _transform, true);

			_loadedEntity = player;
			
			if(justCalculation)
				return;

			// Background objects always get layer 30, and the model gets 18 instead when the
			// GameManager forces a camera ratio.
			int layer = 30;

			if(bgObjects != null && bgObjects.Length > 0)
			{
				for(int i = 0, cnt = bgObjects.Length; i < cnt; i++)
					NGUITools.SetLayer(bgObjects[i], layer);
			}

			if(MonoSingleton<GameManager>.instance.needForceCameraRatio)
				layer = 18;

			NGUITools.SetLayer(player.gameObject, layer);

			if(inLobby)
			{
				player.cachedCharacterEquipment.syncEffectLayerCharacter();
				player.costumeController.syncEffectLayerCharacter();

				Quaternion rot = player.cachedTransform.localRotation;
				Vector3 bgRot = rot.eulerAngles;
				float rotY = bgRot.y;

				// Keeps only the current yaw plus the template's stand angle, and discards pitch
				// and roll.
				player.setLocalRotation(Quaternion.Euler(new Vector3(0, rotY + player.playerTemplate.inventoryStandAngle, 0)));
			}
			
			if(fitUIHeight)
			{
				adjustResolutionFitUI();
				// A ratio of 0.8 enlarges the model by 1.25, matching the camera being pulled
				// closer.
				player.transform.localScale /= offsetRatio;
			}
			else
			{
			    adjustResolution();
			}

			if(!inLobby)
				return;

			HomeRotate fitUI = player.gameObject.AddComponent<HomeRotate>();
			if (null != fitUI)
				fitUI.setEntityCamera(entityCamera);

			AvatarLookAt al = player.gameObject.AddComponent<AvatarLookAt>();
			al.lookAt(entityCamera.transform);

			// Depends on the enum order: only event types ordered after JustVerticalRotation hand
			// the model to CameraPitchZoom.
			if (allowEventType >  AllowEventType.JustVerticalRotation)
			{
				CameraPitchZoom per = entityCamera.gameObject.GetComponent<CameraPitchZoom>();
				if (null != per)
					per.setTarget(player.cachedTransform);
			}
		}

		public void loadNpc(DataCode.Value npcCode, bool inLobby = false, AllowEventType allowEventType = AllowEventType.JustVerticalRotation, bool fitUIHeight = false, float spawnPos = -1000f, int layer = 30, int level = 1)
		{
			if (!entityCamera.gameObject.activeInHierarchy)
				return;

			Npc loadedEntity = _loadedEntity as Npc;

			// If the same NPC code is already shown, the method returns early, except for pets,
			// which are reloaded every time.
			if (loadedEntity != null)
			{
				if (loadedEntity.npcTemplate.npcCode == npcCode && loadedEntity.npcTemplate.npcType != NpcType.Value.Pet)
					return;
			}

			unLoad();

			_transform.parent.position = new Vector3(0, spawnPos, 0);

			// A code that is neither an Npc nor a Pet type leaves the window empty, because unLoad
			// has already run.
			if (!DataCode.compareType(npcCode, CodeType.Value.Npc) && !DataCode.compareType(npcCode, CodeType.Value.Pet))
				return;

			GameObject pfb = MonoSingleton<ResourceManager>.instance.loadNpcPrefab(npcCode, false);
			if (pfb == null)
				return;

			GameObject cloneGo = Instantiate(pfb);
			Npc npc = cloneGo.GetComponent<Npc>();
			npc.initializeForGui(npcCode, _transform, level);

			if (inLobby && NpcCode.getNpcGrade(npcCode) == ItemGrade.Value.Mythic)
				npc.cachedCharacterFx.attachMythEffects("fx_character_mythic/5/1");

			bool isPet = npc.npcTemplate.npcType == NpcType.Value.Pet;
			PetTemplate petTemplate = PetTable.instance.getTemplateByNpcCode(npcCode);

			// A grade effect is attached only to pets in the lobby that have a non-empty effect
			// path.
			if (petTemplate != null && isPet && inLobby)
			{
				if (petTemplate.gradeEffect != string.Empty)
					npc.cachedCharacterFx.attachMythEffects(petTemplate.gradeEffect);
			}

			_loadedEntity = npc;
			
			if(justCalculation)
				return;

			if(bgObjects != null && bgObjects.Length > 0)
			{
				for (int i = 0; i < bgObjects.Length; i++)
				{
                    NGUITools.SetLayer(bgObjects[i], 30);
				}
			}

			// The layer argument is ignored when a camera ratio is forced.
			if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
				NGUITools.SetLayer(npc.gameObject, 18);
			else
				NGUITools.SetLayer(npc.gameObject, layer);

			if(inLobby)
			{
				npc.cachedCharacterEquipment.syncEffectLayerCharacter();

				Quaternion rot = npc.cachedTransform.localRotation;
				Vector3 bgRot = rot.eulerAngles;
				float rotY = bgRot.y;

				npc.setLocalRotation(Quaternion.Euler(new Vector3(0, rotY + npc.npcTemplate.inventoryStandAngle, 0)));
			}
			
			if(fitUIHeight)
			{
				adjustResolutionFitUI();
				npc.transform.localScale /= offsetRatio;
			}
			else
			{
			    adjustResolution();
			}

			// Unlike players, NPCs get rotation components based on allowEventType rather than
			// inLobby.
			if (allowEventType == AllowEventType.None)
				return;

			HomeRotate fitUI = npc.gameObject.AddComponent<HomeRotate>();
			if (null != fitUI)
				fitUI.setEntityCamera(entityCamera);

			if (allowEventType >  AllowEventType.JustVerticalRotation)
			{
				CameraPitchZoom per = entityCamera.gameObject.GetComponent<CameraPitchZoom>();
				if (null != per)
					per.setTarget(npc.transform);
			}
		}
	}
}
