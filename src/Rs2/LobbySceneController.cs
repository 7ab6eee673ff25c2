/*
 * Shows and hides a close-up copy of the player in the lobby or guild hall, and moves the close-up
 * camera between a costume view and a player view. Awake loads the guild hall lobby dialog and
 * scales the costume camera position to the screen. showCloseupPlayer builds the copy from an
 * avatar and sets up the player camera point, layers and body colliders, and hideCloseupPlayer
 * tears this down again. cameraMove sets the camera target and starts a coroutine that blends the
 * camera position, rotation and vanishing point offset. The coroutine fields and _cameraType are
 * shared between cameraMove and that coroutine.
 */
using UnityEngine;
using System.Collections;


namespace Rs2
{
	public class LobbySceneController : MonoBehaviour
	{
		/// <summary>
		/// 길드홀에서 사용될때는 true 로 설정되어 있음..
		///  [LiveCycle]
		/// </summary>
		[SerializeField]
		bool isGuildHall = false;
		/// <summary>
		///  GUi 리소스 파일 이름
		/// [LiveCycle]
		/// </summary>
		[SerializeField]
		string lobbyGUIName;
		/// <summary>
		///  GUI 가 어디에 위치할 것인가..
		/// </summary>
		[SerializeField]
		UIRoot uiRoot;
		/// <summary>
		///  GUI Dialog 에서 사용될 PlayerCamera
		/// </summary>
		[SerializeField]
		MainPlayCamera lobbyCamera;
		/// <summary>
		///  GUI 단계에서 주인공을 표현할 영역( GUI 레이어의 게임 오브젝트)
		/// </summary>
		[SerializeField]
		GameObject addRootCloseUp;
		/// <summary>
		/// EntityCamera
		/// </summary>
		[SerializeField]
		UICamera entityCamera;

        [SerializeField]
        Transform invitationParent;

        [SerializeField]
        public Camera closeupCamera;

        [SerializeField]
        Transform costumeCameraRoot;
        [SerializeField]
        Transform playerCameraRoot;

		[SerializeField]
		GameObject playerDetailView;

		public Player closeupPlayer { get; private set; }
		DialogLobby dialogLobby;
		public float closeupCameraSpeed;

		/// <summary>
		/// Running camera move, if any; cameraMove stops it before starting another, and the
		/// coroutine clears it when it ends.
		/// </summary>
		Coroutine _cameraMoveCoroutine;
		/// <summary>
		/// Target transform and vanishing point offset for the current move, set by cameraMove
		/// before the coroutine reads them.
		/// </summary>
		Transform _cameraMoveTargetPos;
		SetVanishPoint _camVanishPoint;
		float _camTargetVanishPointOffset;

		[SerializeField]
		float playerDetailViewPosY;

		void Awake()
		{
			loadDialogLobbyUIForGhildHall();

            Singleton<DataTableLoader>.instance.loadAll();

			// At a 1280x720 landscape screen this gives 720/1280*1280/720 = 1; on a wider
			// 2560x1080 screen it gives 0.421875*1.778 = 0.75, which pulls the costume camera
			// point toward its parent.
			float ratio = (float)Screen.height / (float)Screen.width * 1280f / 720f;

			Vector3 localPos = costumeCameraRoot.localPosition;
			costumeCameraRoot.localPosition = localPos * ratio;

			// Cached here because the camera move coroutine reads and changes its offsetX on every
			// frame.
			_camVanishPoint = closeupCamera.gameObject.GetComponent<SetVanishPoint>();
		}

		void loadDialogLobbyUIForGhildHall()
		{
			// The dialog is only loaded in the guild hall, and only once: a second call returns
			// while dialogLobby is already set.
			if (false == isGuildHall)
			{
				return;
			}

			if (null != dialogLobby)
			{
				return;
			}

			GameObject dialogLobbyObject = MonoSingleton<ResourceManager>.instance.loadGui(lobbyGUIName);
			UICamera uiCamera = uiRoot.GetComponentInChildren<UICamera>();
			if (null != uiCamera)
			{
				// Without a UICamera under uiRoot the loaded dialog keeps its own parent.
				dialogLobbyObject.transform.parent = uiCamera.gameObject.transform;
			}			
			dialogLobby = dialogLobbyObject.GetComponentInChildren<DialogLobby>();
			if( null != dialogLobby)
			{
				dialogLobby.ex_uiRoot = uiRoot;
				dialogLobby.ex_lobbyCamera = lobbyCamera;
				dialogLobby.ex_addRootCloseUp = addRootCloseUp;
				dialogLobby.ex_lobbySceneController = this;
                dialogLobby.ex_invitationParent = invitationParent;

                // Hands the dialog's game info UI to the menu manager so it can be reached from
                // there.
                MonoSingleton<DialogMenuManager>.instance.gameInfoUI = dialogLobby.ex_dialogGameInfoUI;
			}

			// guild scene에 넘어온 이후 x버튼 크기가 커지는 문제 개선을 위해(1.25배 -> 1배)
			dialogLobbyObject.transform.localScale = Vector.one3;
			// Resetting the local transform places the dialog at its new parent's origin.
			dialogLobbyObject.transform.localPosition = Vector.zero3;
			dialogLobbyObject.transform.localRotation = Rotation.identity;

			//UI층에 보여지는 캐릭터 바라보기
			dialogLobby.ex_entityCamera = entityCamera;
		}

		void OnEnable()
		{
			if (false == MonoSingleton<GameManager>.instance.isOnline)
			{
				return;
			}

			Avatar activeAvatar = Singleton<Account>.instance.activeAvatar;

			GameManager gameManageInstance = MonoSingleton<GameManager>.instance;

			// Fatigue is only requested when it is below the limit and no refresh time is known
			// yet, meaning fatigueRefreshRemainTime is still DateTime.MinValue.
			if((activeAvatar.fatigue < activeAvatar.getMaxFatigueLimit()) && (System.DateTime.MinValue == gameManageInstance.fatigueRefreshRemainTime) )
			{
				gameManageInstance.reqUpdateFatigue();
			}
		}

		void setVisibleHudTexts(bool turnOn)
		{
			// Returns without touching SquareManager when no instance exists.
			if(false == MonoSingleton<SquareManager>.hasInstance() )
			{
				return;
			}

			if(null == MonoSingleton<SquareManager>.instance.hudRoot)
			{
				return;
			}

			MonoSingleton<SquareManager>.instance.hudRoot.SetActive(turnOn);
		}

		void setCloseupPlayerDirection(Transform targetTS)
		{
			Transform playerTS = closeupPlayer.transform;

			// The y part is dropped so the player only turns around the vertical axis and does not
			// tilt toward a camera above or below it.
			Vector3 targetDistance = targetTS.position - playerTS.position;
			targetDistance.y = 0f;
			targetDistance.Normalize();
			var axis = Vector.up3;
			var angle = Vector.getSignedAngle(playerTS.forward, targetDistance, axis);

			if (0f != angle)
			{
				// Rotating around the player's own position turns it in place to face the target.
				playerTS.RotateAround(playerTS.position, Vector.up3, angle);
			}
		}

		void limitPlayerInput(bool bLimit)
		{
			if(false == MonoSingleton<InputManager>.hasInstance())
			{
				return;
			}

			// While limited, the first argument is false.
			MonoSingleton<InputManager>.instance.setEventHandlers(!bLimit, true);
		}

		void addUpperAndLowerBodyCollider()
		{
			// The lower box takes two thirds of the controller height and the upper box sits on
			// top of it with the last third; for a height of 1.8 the lower is 1.2 tall centred at
			// 0.6, the upper 0.6 tall centred at 1.5.
			var lo = addBodyCollider(CameraPitchZoom.LowerBodyName, 0.6666667f, 0.1f, 0f);
			var up = addBodyCollider(CameraPitchZoom.UpperBodyName, 0.33333334f, 0.1f, lo.size.y);
		}

		BoxCollider addBodyCollider(string name, float heightRate, float thick, float heightOffset)
		{
			GameObject go = new GameObject(name);
			Transform ts = go.transform;
			ts.parent = closeupPlayer.transform;
			ts.localScale = Vector.one3;
			
			var cc = closeupPlayer.GetComponent<CharacterController>();
			var height = cc.height * heightRate;

			var position = Vector.zero3;
			// Raising by half the box height puts the box bottom at heightOffset rather than its
			// centre.
			position.y += heightOffset + height * 0.5f;
			ts.localPosition = position;

			var bc = go.AddComponent<BoxCollider>();
			// The box is 0.1 thin along local x, and as deep along z as the controller is wide.
			bc.size = new Vector3(thick, height, cc.radius * 2.0f);
			return bc;
		}

		IEnumerator cameraMoveCoroutine(bool force, System.Action callback)
		{
			// CameraPitchZoom is turned off during the move and only turned back on when the move
			// ends with the Player view.
			var flashEffect = closeupCamera.GetComponent<CameraPitchZoom>();
			if (null != flashEffect)
			{
				flashEffect.enabled = false;
			}

			Vector3 beginPos = closeupCamera.transform.position;
			Quaternion beginRot = closeupCamera.transform.rotation;
			float beginVanishPoint = _camVanishPoint.offsetX;

			// With force, percent starts at 1 so the first pass reaches the target and the loop
			// ends in one frame without a yield.
			float percent = force ? 1.0f : 0.0f;

			while(true)
			{
				// The Lerp calls clamp percent to 1; with closeupCameraSpeed 2 the move takes
				// about half a second.
				percent += Time.deltaTime * closeupCameraSpeed;

				_camVanishPoint.offsetX = Mathf.Lerp( beginVanishPoint, _camTargetVanishPointOffset, percent );
				_camVanishPoint.adjustCamera();

				closeupCamera.transform.position = Vector3.Lerp(beginPos, _cameraMoveTargetPos.position, percent);
				closeupCamera.transform.rotation = Quaternion.Lerp(beginRot, _cameraMoveTargetPos.rotation, percent);

				if (percent >= 1.0f)
				{
					break;
				}

				yield return null;
			}

			_cameraMoveCoroutine = null;

			if (null != callback)
			{
				callback();
			}

			// Read after the move, so it reflects the view that was requested.
			if (_cameraType == CloseupCameraType.Player)
			{
				if (null != flashEffect)
				{
					flashEffect.enabled = true;
				}
			}
		}

		Transform getBoneTransform(Transform target, string bipName)
		{
			Transform boneTs = null;

			// First searches every child transform for an exact name match.
			Transform[] allTs = target.GetComponentsInChildren<Transform>();
			for(int i = 0; i < allTs.Length; ++i)
			{
				if(allTs[i].name.CompareTo(bipName) == 0)
				{
					boneTs = allTs[i];
					break;
				}
			}

			// If no child matches, falls back to the DynamicBoneCollider objects under a
			// DynamicBone on the target; without a DynamicBone the result is null.
			if(null == boneTs)
			{
				DynamicBone dynamicBone = target.GetComponent<DynamicBone>();
				if(null != dynamicBone)
				{
					DynamicBoneCollider[] allDynamicBoneCollider = dynamicBone.GetComponentsInChildren<DynamicBoneCollider>();
					if(null != allDynamicBoneCollider)
					{
						for(int i = 0; i < allDynamicBoneCollider.Length; ++i)
						{
							if(allDynamicBoneCollider[i].name.CompareTo(bipName) == 0)
							{
								boneTs = allDynamicBoneCollider[i].transform;
								break;
							}
						}
					}
				}
				else
				{
					return null;
				}
			}

			return boneTs;
		}

		void setTargetPosPlayerChest(Transform target, ref Vector3 targetPos)
		{
			Transform neckTS = getBoneTransform(target, "Bip001 Neck");
			Transform spineTS = getBoneTransform(target, "Bip001 Spine1");

			if(null != neckTS)
			{
				if (null != spineTS)
				{
					// Midpoint between neck and upper spine bones; if either bone is missing
					// targetPos keeps the value passed in.
					targetPos = neckTS.position - ((neckTS.position - spineTS.position) * 0.5f);
				}
			}			
		}

		public Player showCloseupPlayer(Player basePlayer, Transform addRootTS, UICamera entityCamera)
		{
			// Any earlier copy is destroyed first, so a call with a missing argument returns null.
			if (null != closeupPlayer)
			{
				Object.Destroy(closeupPlayer.gameObject);
				closeupPlayer = null;
			}

			if (null == basePlayer)
			{
				return closeupPlayer;
			}

			if (null == addRootTS)
			{
				return closeupPlayer;
			}

			if (null == entityCamera)
			{
				return closeupPlayer;
			}

			Avatar avatar = basePlayer.avatar;

			if (null == avatar)
			{
				return closeupPlayer;
			}

			// Input is limited before loading. If loading fails it is released again here, since
			// hideCloseupPlayer returns early without undoing it while closeupPlayer is null.
			limitPlayerInput(true);

			closeupPlayer = MonoSingleton<ResourceManager>.instance.loadPlayer(avatar);
			if (null == closeupPlayer)
			{
				limitPlayerInput(false);
				return closeupPlayer;
			}

            // Builds the copy under addRootTS.
            closeupPlayer.initializeForGui(avatar, addRootTS, false);

            setCloseupPlayerDirection(entityCamera.transform);

			HomeRotate homeRotate = closeupPlayer.gameObject.AddComponent<HomeRotate>();
			if (null != homeRotate)
			{
				homeRotate.setEntityCamera(entityCamera);
			}

			AvatarLookAt avatarLookAt = closeupPlayer.gameObject.AddComponent<AvatarLookAt>();
			avatarLookAt.lookAt(entityCamera.transform);

            if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
            {
                float rw = Screen.width;
                float rh = Screen.height;

                // 아이폰 X
                if (rw / rh >= 2.165f)
                {
                    closeupPlayer.transform.localScale = closeUpPlayerRatioIPhoneX;
                }
                // 갤럭시 8
                else
                {
                    closeupPlayer.transform.localScale = closeUpPlayerRatioGalaxy8;
                }
            }

			Transform playerTS = closeupPlayer.gameObject.transform;

            CharacterController cc = closeupPlayer.gameObject.GetComponent<CharacterController>();
            Vector3 center = cc.center;
            // Halfway between the controller centre and its top; for height 2 and centre y 1 this
            // is 1.5.
            float characterRefHeight = center.y + ((cc.height - center.y) * 0.5f);
            
            // The player camera point goes one character height in front of the player at that
            // reference height, then looks at the chest or, without chest bones, the reference
            // point.
            playerCameraRoot.position = playerTS.position + playerTS.forward * cc.height + playerTS.up * characterRefHeight;
			// 플레이어의 중앙을 찾을 수 있어야 한다.
			Vector3 targetPos = playerTS.position;
			targetPos.y = characterRefHeight;

			setTargetPosPlayerChest(closeupPlayer.transform, ref targetPos);

            playerCameraRoot.LookAt(targetPos);

            CameraPitchZoom cameraPitchZoom = entityCamera.gameObject.GetComponent<CameraPitchZoom>();
			if(null != cameraPitchZoom)
			{
				cameraPitchZoom.setTarget(closeupPlayer.transform);
				// Kept disabled here; the camera move coroutine enables it when it finishes on the
				// Player view.
				cameraPitchZoom.enabled = false;

				MecanimEventCallback mecanimEventCallback = closeupPlayer.GetComponent<MecanimEventCallback>();
				if(null != mecanimEventCallback)
				{
					mecanimEventCallback.eventAnimationCostumeShopAttackEnd += cameraPitchZoom.attackEndCallback;
				}
			}

            // 팝업들은 UICamera로 보이고, Player는 FrontUI(11)에 보이도록 한다.
            if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
            {
                // On the forced-ratio path layer 18 is used instead of FrontUI.
                NGUITools.SetLayer(closeupPlayer.gameObject, 18);
            }
            else
            {
                NGUITools.SetLayer(closeupPlayer.gameObject, 11);
            }

            // Effects on equipment and costume are brought onto the player's new layer.
            closeupPlayer.cachedCharacterEquipment.syncEffectLayerCharacter();
            closeupPlayer.costumeController.syncEffectLayerCharacter();
			closeupPlayer.changeWeaponPositionForEmotion();

			MonoSingleton<ResourceManager>.instance.loadSfxForEmotion(closeupPlayer.playerTemplate);

			// Overhead HUD texts are hidden while the close-up is shown and restored by
			// hideCloseupPlayer.
			setVisibleHudTexts(false);

			addUpperAndLowerBodyCollider();

			return closeupPlayer;
		}

		public void hideCloseupPlayer()
		{
			if (null == closeupPlayer)
			{
				return;
			}
			
			// Undoes the input limit and releases the mecanim effect before the object holding it
			// is destroyed.
			limitPlayerInput(false);

			if (null != closeupPlayer.cachedCharacterFx.mecanimEffect)
			{
				closeupPlayer.cachedCharacterFx.mecanimEffect.release();
			}

			Object.Destroy(closeupPlayer.gameObject);

			closeupPlayer = null;

			setVisibleHudTexts(true);
		}

		/// <summary>
		/// The view the camera was last asked to move to; cameraMove ignores a request for the view
		/// already set.
		/// </summary>
		CloseupCameraType _cameraType = CloseupCameraType.none;

		public void cameraMove(CloseupCameraType type, System.Action callback, bool force)
		{
			// A repeated request returns here without running its callback.
			if (_cameraType == type)
			{
				return;
			}

			_cameraType = type;

			if (CloseupCameraType.Costume == type)
			{
				_cameraMoveTargetPos = costumeCameraRoot;
				_camTargetVanishPointOffset = SetVanishPoint.leftAlignOffset;
			} 
			else if (CloseupCameraType.Player == type)
			{
				_cameraMoveTargetPos = playerCameraRoot;
				_camTargetVanishPointOffset = 0f;
			}

			// Stopping a running move skips the end of its coroutine, so that move's callback does
			// not run and CameraPitchZoom stays as it was left.
			if (_cameraMoveCoroutine != null)
			{
				base.StopCoroutine (_cameraMoveCoroutine);
				_cameraMoveCoroutine = null;
			}

			// Asking for none only stops the current move and leaves the camera where it is.
			if (CloseupCameraType.none == _cameraType)
			{
				return;
			}

			_cameraMoveCoroutine = StartCoroutine(cameraMoveCoroutine(force, callback));
		}

		public void updateDatailViewPosition()
		{
			// Only in forced camera ratio mode, the detail view gets the serialized y while
			// keeping its x and z.
			if (false == MonoSingleton<GameManager>.instance.needForceCameraRatio)
			{
				return;
			}

			if (null == playerDetailView)
			{
				return;
			}

			Vector3 pos = playerDetailView.transform.localPosition;
            pos.y = playerDetailViewPosY;

			playerDetailView.transform.localPosition = pos;
		}

		public void gevAddRondomPlayer()
		{
		}

		[SerializeField]
		Vector3 closeUpPlayerRatioIPhoneX;
		[SerializeField]
		Vector3 closeUpPlayerRatioGalaxy8;
	}
}
