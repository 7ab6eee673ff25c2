/*
 * Runs the character-creation screen. Picking a job loads a preview model, fills the summary panel
 * and may play an intro voice. After that, a nickname is sent to the session server, or, in the
 * beforePerchaseSlot state, a slot is bought first and the nickname popup follows. setObjects must
 * run before any job is picked, because loading the model and the handlers use the camera, info
 * dialog and display anchor it stores. The fields _selectedJobType, _tabType and _selectedPlayer
 * are shared by job selection, normal/transformed switching, the summary text and the voice
 * cooldown.
 */
namespace Rs2 {
	using Rs2.Protocol;

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	using UnityEngine;

	/// <summary>
	/// 캐릭터 생성
	/// </summary>
	public class UICharacterCreate : MonoBehaviour {

		/// <summary>
		/// Job name label and job icon, both rewritten by applySummery on every job or form change.
		/// </summary>
		[SerializeField]
		private Emblem _emblem;

		/// <summary>
		/// Summary widgets filled by applySummery, which always hides starsRoot and always shows
		/// transRoleDescRoot.
		/// </summary>
		[Serializable]
		private struct JobSummery {
			public UISprite roleSprite;
			public UILabel roleLabel;
			public UILabel description;

			// star 3개
			public GameObject starsRoot;
			public GameObject attackRoot;
			public GameObject defenceRoot;
			public GameObject complexityRoot;

			// 직군 요약
			public GameObject transRoleDescRoot;
			/// <summary>
			/// Holds the role description in both tabs: the base role in Normal, the transformed
			/// role in Trans.
			/// </summary>
			public UILabel transRoleDesc;

			// 직업 요약
			public UILabel transSubRoleDesc;
		}

		[SerializeField]
		private JobSummery _summery;

		/// <summary>
		/// Indexed by (int)job - 1 in setSelectCharacter, so the array order must follow the
		/// JobType values starting at 1; a job value of 0 or past the array length would throw.
		/// </summary>
		[SerializeField]
		private UIToggle[] jobButton;

		/// <summary>
		/// Set by setObjects and given to HomeRotate and AvatarLookAt on every loaded model.
		/// </summary>
		private UICamera entityCamera;

		[SerializeField]
		private GameObject nickNamePopup;

		[SerializeField]
		private UIInput inputName;

		private DialogGameInfoUI gameInfoUI;

		/// <summary>
		/// Parent transform of the preview model; hidden while the nickname or purchase flow runs
		/// and shown again on cancel or a dismissed purchase.
		/// </summary>
		private GameObject showWindowPosition;

		/// <summary>
		/// Chooses whether the summary text and the intro voice describe the base form or the
		/// transformed form.
		/// </summary>
		private enum TabType {
			Normal,
			Trans
		}
		[SerializeField]
		private UIToggle normalLookButton;

		[Serializable]
		private struct AvatarCost {
			public GameObject costObject;

			public UISprite goldIcon;

			public UISprite cashIcon;

			public UISprite subcashIcon;

			public UILabel goldCost;

			public UILabel cashCost;

			public UILabel subcashCost;
		}

		[SerializeField]
		private AvatarCost avatarCost;

		/// <summary>
		/// Current preview model; destroyed and replaced only when a different job is picked.
		/// </summary>
		private Player _selectedPlayer;

		/// <summary>
		/// Initial job passed to setSelectCharacter by setObjects; gevPreview writes the current
		/// job back into it.
		/// </summary>
		[SerializeField]
		private JobType.Value selectedJobForCharacterCreate;

		/// <summary>
		/// Starts at the enum default, so the first setSelectCharacter call with a real job always
		/// loads a model.
		/// </summary>
		private JobType.Value _selectedJobType;

		/// <summary>
		/// 비용
		/// </summary>
		private uint _payment1Cost;
		/// <summary>
		/// _payment1Cost (SubCash) and _payment2Cost (Cash) are set by checkOwnAvatars only for
		/// slot counts 2 to 7, and reqSlotPerchase charges them after the server confirms.
		/// </summary>
		private uint _payment2Cost;

		private TabType _tabType;

		[SerializeField]
		private UIScrollView scrollView;

		/// <summary>
		/// Clears the name field, sets its localized placeholder, hooks the nickname validator into
		/// onValidate, and starts on the Normal tab.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake() {
			{
				inputName.value = string.Empty;
				inputName.defaultText = L10n.getText("txt_msg_name_input_normal");

				inputName.onValidate += StringValidator.nicknameValidate;
			}

			_tabType = TabType.Normal;
		}

		/// <summary>
		/// Stores the references first, because checkOwnAvatars and setSelectCharacter (through
		/// loadModel) rely on them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setObjects(UICamera camera, DialogGameInfoUI gameInfo, GameObject showWindowPos) {

			entityCamera		= camera;
			gameInfoUI			= gameInfo;

			this.showWindowPosition	= showWindowPos;

			// backToCharacterSelect removes itself from doExit when it runs.
			gameInfoUI.doExit += backToCharacterSelect;
			gameInfoUI.setTitle(L10n.getText("txt_ui_create_avatar"));
			// With no avatars there is no character list to go back to, and gevBack would ask to
			// quit instead.
			gameInfoUI.hideBackButton(Account.instance.avatars.Count == 0);
			gameInfoUI.showButtons(false);

			AvatarJob.preSet();

			nickNamePopup.SetActive(false);

			gameInfoUI.updateContent();

			checkOwnAvatars();

			// ux 요청 사항으로 인트로 음성
			MonoSingleton<ResourceManager>.instance.loadPlayersSfxByName("sfx_introduce", false);

			// 최초케릭 생성시 선택
			setSelectCharacter(selectedJobForCharacterCreate);
		}

		/// <summary>
		/// Routes a back press: an open nickname popup is closed first; otherwise the screen is
		/// left.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Back() {
			if(nickNamePopup.activeInHierarchy)
				gevCancel();
			else
				gevBack();
		}

		/// <summary>
		/// 소유 케릭
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void checkOwnAvatars() {
			// Number of slots already owned; it picks the price of the next slot. Example: 1 gives
			// the avatarCreate1Gold gold price, and 3 gives the avatarCreate3 SubCash/Cash pair.
			uint index = Account.instance._slotCount;

			if(Account.instance.avatars.Count > 0) {
				// The cost panel appears only when avatars exist and the state is
				// beforePerchaseSlot; all three icons are turned off here and some are turned back
				// on below.
				avatarCost.costObject.SetActive(Account.instance.curCharSelectState == charSelectState.beforePerchaseSlot);

				//잠금 해제 아이콘 삭제
				avatarCost.goldIcon.gameObject.SetActive(false);
				avatarCost.cashIcon.gameObject.SetActive(false);
				avatarCost.subcashIcon.gameObject.SetActive(false);
			}
			else {
				avatarCost.costObject.SetActive(false);
			}

			//비용 아이콘
			if(index == 1) {
				avatarCost.goldIcon.gameObject.SetActive(true);
				avatarCost.goldIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcItem");
				avatarCost.goldIcon.spriteName = "Gold";
			}
			else if(index > 1) {
				avatarCost.cashIcon.gameObject.SetActive(true);
				avatarCost.subcashIcon.gameObject.SetActive(true);
				avatarCost.cashIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcItem");
				avatarCost.cashIcon.spriteName = "Cash";
				avatarCost.subcashIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcItem");
				avatarCost.subcashIcon.spriteName = "SubCash";
			}

			// The gold case sets no _payment field because reqSlotPerchase charges
			// avatarCreate1Gold directly; counts above 7 leave the labels and cached prices
			// unchanged.
			if(index == 1) {
				avatarCost.goldCost.text = PropertyTable.avatarCreate1Gold.ToString();
			}
			else if(index == 2) {
				_payment1Cost = PropertyTable.avatarCreate2SubCash;
				_payment2Cost = PropertyTable.avatarCreate2Cash;
				avatarCost.subcashCost.text = _payment1Cost.ToString();
				avatarCost.cashCost.text = _payment2Cost.ToString();
			}
			else if(index == 3) {
				_payment1Cost = PropertyTable.avatarCreate3SubCash;
				_payment2Cost = PropertyTable.avatarCreate3Cash;
				avatarCost.subcashCost.text = _payment1Cost.ToString();
				avatarCost.cashCost.text = _payment2Cost.ToString();
			}
			else if(index == 4) {
				_payment1Cost = PropertyTable.avatarCreate4SubCash;
				_payment2Cost = PropertyTable.avatarCreate4Cash;
				avatarCost.subcashCost.text = _payment1Cost.ToString();
				avatarCost.cashCost.text = _payment2Cost.ToString();
			}
			else if(index == 5) {
				_payment1Cost = PropertyTable.avatarCreate5SubCash;
				_payment2Cost = PropertyTable.avatarCreate5Cash;
				avatarCost.subcashCost.text = _payment1Cost.ToString();
				avatarCost.cashCost.text = _payment2Cost.ToString();
			}
			else if(index == 6) {
				_payment1Cost = PropertyTable.avatarCreate6SubCash;
				_payment2Cost = PropertyTable.avatarCreate6Cash;
				avatarCost.subcashCost.text = _payment1Cost.ToString();
				avatarCost.cashCost.text = _payment2Cost.ToString();
			}
			else if(index == 7) {
				_payment1Cost = PropertyTable.avatarCreate7SubCash;
				_payment2Cost = PropertyTable.avatarCreate7Cash;
				avatarCost.subcashCost.text = _payment1Cost.ToString();
				avatarCost.cashCost.text = _payment2Cost.ToString();
			}
		}

		/// <summary>
		/// 직업 정보
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setSelectCharacter(JobType.Value job) {
			// The voice is played before _tabType and _selectedJobType are updated, because
			// canPlayVoice compares against the old values. Re-tapping the current job still
			// reaches the voice check before the early return.
			TabType tabType = TabType.Normal;

			playIntroduceVoice(job, tabType);

			_tabType = tabType;

			if(_selectedJobType == job)
				return;

			if(_selectedPlayer != null) {
				Destroy(_selectedPlayer.gameObject);
				_selectedPlayer = null;
			}

			// Turns on the toggle matching the job, using the same (int)job - 1 mapping as the
			// array.
			jobButton[(int)(job) - 1].Set(true, true);
			_selectedJobType = job;

			// The old model was destroyed above, so after this line _selectedPlayer always belongs
			// to the new job.
			Player load = _selectedPlayer = loadModel(_selectedJobType);
			if(load == null)
				return;

			setCharacterPoseAndScale();

			applySummery(_selectedJobType);

			// Resets the look toggle to the base form, matching the Normal tab chosen above.
			normalLookButton.value = true;
		}

		/// <summary>
		/// 게임모델 로드
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Player loadModel(JobType.Value job) {

			//데이터 코드 변경
			DataCode.Value playerCode = AvatarJob.getPlayerDataCodeByJob(job);

			// Builds a placeholder avatar for the job's data code, loads its Player under the
			// display anchor, and attaches rotation and look-at behaviour tied to the entity
			// camera.
			Avatar avatar							= createDummyAvatar(playerCode);
			Player model							= MonoSingleton<ResourceManager>.instance.loadPlayer(avatar);

			model.initializeForGui(avatar, showWindowPosition.transform, true);

			HomeRotate homeRotate		= model.gameObject.AddComponent<HomeRotate>();
			if(homeRotate != null)
				homeRotate.setEntityCamera(entityCamera);

			AvatarLookAt lookAt			= model.gameObject.AddComponent<AvatarLookAt>();
			lookAt.lookAt(entityCamera.transform);

			return model;
		}

		/// <summary>
		/// 케릭터 생성을 위한 아바타 정보 조성
		/// </summary>
		/// <param name="playerCode"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Avatar createDummyAvatar(DataCode.Value playerCode) {
			// Names the avatar from the numeric code; for example, a code whose int value is 101
			// gives "player_101". Only template weapons with valid codes are equipped, so the
			// preview shows the job's gear.
			Avatar avatar		= new Avatar(playerCode);
			avatar.setName("player_" + (int)playerCode);
			var playerTemplate	= avatar.playerTemplate;

			if(DataCode.isValid(playerTemplate.mainWeaponCode))
				avatar.addEquipment(new ItemInfo(playerTemplate.mainWeaponCode, 1));

			if(DataCode.isValid(playerTemplate.subWeaponCode))
				avatar.addEquipment(new ItemInfo(playerTemplate.subWeaponCode, 1));

			return avatar;
		}

		/// <summary>
		/// 직업정보 출력
		/// </summary>
		/// <param name="job"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void applySummery(JobType.Value job) {

			// The template comes from the loaded model, while the job parameter drives the
			// init-state description, the name and the transformed-form text. _selectedPlayer must
			// already be loaded.
			PlayerTemplate playerTemplate = this._selectedPlayer.playerTemplate;

			// role
			RoleType.Value roleType = playerTemplate.roleType;
			SubRoleType.Value subRoleType = playerTemplate.subRoleType;

			// transRole
			RoleType.Value transRoleType = playerTemplate.transRoleType;
			SubRoleType.Value transSubRoleType = playerTemplate.transSubRoleType;

			_summery.roleLabel.text =
				_tabType == TabType.Normal
				? SubRoleType.getString(subRoleType) + " " + RoleType.getString(roleType)
				:  ContentHelper.Player.getTransSubRoleName(transSubRoleType) + " " + ContentHelper.Player.getTransRoleName(transRoleType);

			JobInitializeState info = AvatarJob.getInitializeStateInfo(job);

			_emblem.jobNameKor.text =
				_tabType == TabType.Normal
				? L10n.getDataCodeName(PlayerCode.make(job, JobStepType.Value.None))
				: ContentHelper.Player.getTransJobName(job);

			// The role icon always uses the base role type, even on the Trans tab.
			_summery.roleSprite.spriteName = ContentHelper.Supporter.getMarkByType(roleType);
			_emblem.jobIcon.spriteName = playerTemplate.entry.emblem_name;

			_summery.starsRoot.SetActive(false);

			_summery.transRoleDescRoot.SetActive(true);

			if(TabType.Normal == _tabType) {
				_summery.transRoleDesc.text = ContentHelper.Player.getRoleDesc(roleType);
				_summery.transSubRoleDesc.text = ContentHelper.Player.getSubRoleDesc(subRoleType);
			}
			else {
				_summery.transRoleDesc.text = ContentHelper.Player.getRoleDesc(transRoleType);
				_summery.transSubRoleDesc.text = ContentHelper.Player.getSubRoleDesc(transSubRoleType);
			}

			_summery.description.text =
				_tabType == TabType.Normal
				? info.description
				: ContentHelper.Player.getTransJobDesc(job);

			// Resets the scroll view so new description text starts at the top.
			scrollView.ResetPosition();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setCharacterPoseAndScale() {
			if(_selectedPlayer == null)
				return;

			_selectedPlayer.cachedCharacterAnimation.CharacterCreate();

			float charScale;
			// A transformed model uses transformScaleForLobby; a base model uses scaleForLobby.
			if(_selectedPlayer.isTransformed) {
				charScale = _selectedPlayer.playerTemplate.transformScaleForLobby;
			}
			else {
				charScale = _selectedPlayer.playerTemplate.scaleForLobby;
			}

			_selectedPlayer.setScale(charScale);

			MonoSingleton<ObjectPoolManager>.instance.clear();

			CharacterController cc = _selectedPlayer.gameObject.GetComponent<CharacterController>();
			if(cc != null)
				cc.enabled = false;
		}

		/// <summary>
		/// With zero avatars this asks to quit the application; otherwise it loads the
		/// character-select scene.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevBack() {
			//캐릭이 하나도 없으면 게임 종료 창이 뜬다
			if(Account.instance.avatars.Count == 0) {
				GameManager.queryAndQuitApplication(null);
			}
			else {
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect, SceneSubType.None, null, true);
			}
		}

		/// <summary>
		/// Does nothing unless a model exists and is transformed. The voice check runs with Normal
		/// before _tabType changes, so that switching form counts as a new selection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevNormalCharacter() {
			if(_selectedPlayer == null)
				return;

			if(_selectedPlayer.isTransformed == false)
				return;

			_selectedPlayer.transformController.deactivate(true);

			setCharacterPoseAndScale();

			TabType tabType = TabType.Normal;

			playIntroduceVoice(_selectedJobType, tabType);

			_tabType = tabType;

			applySummery(_selectedJobType);

			//캐릭터 회전방향을 원복해야해서 추가함.
			{
				// The model may have been turned by rotation, so it is snapped back to the
				// anchor's rotation.
				_selectedPlayer.cachedTransform.rotation = showWindowPosition.transform.rotation;
			}
		}

		/// <summary>
		/// Mirror of gevNormalCharacter: it acts only on an untransformed model and switches to the
		/// Trans tab.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevTransfromationCharacter() {
			if(_selectedPlayer == null)
				return;

			if(_selectedPlayer.isTransformed)
				return;

			_selectedPlayer.transformController.activate();

			setCharacterPoseAndScale();

			TabType tabType = TabType.Trans;

			playIntroduceVoice(_selectedJobType, tabType);

			_tabType = tabType;

			applySummery(_selectedJobType);

			//캐릭터 회전방향을 원복해야해서 추가함.
			{
				_selectedPlayer.cachedTransform.rotation = showWindowPosition.transform.rotation;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void backToCharacterSelect() {
			// Unsubscribes before leaving, so later doExit events from the same dialog no longer
			// reach this screen.
			gameInfoUI.doExit -= backToCharacterSelect;

			gevBack();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevNext() {
			// Hides the preview before either the nickname popup or the purchase box appears.
			showWindowPosition.SetActive(false);
			checkCreate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevCreate() {
			inputNamePopup();
		}

		/// <summary>
		///  닉네임
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void inputNamePopup() {
			// An empty name keeps the popup open. Names shorter than 2 or longer than 8
			// characters, such as "A" or a 9-character name, are cleared with an error. Any other
			// name sends the request and closes the popup through gevCancel without waiting for
			// the reply.
			if(string.IsNullOrEmpty(inputName.value)) {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_input_empty"), null);
				return;
			}

			if(inputName.value.Length < 2 || inputName.value.Length > 8) {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_input"), null);
				inputName.value = string.Empty;
			}
			else {
				reqCreateAvatar();
				gevCancel();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void checkCreate() {
			// States none and PerchaseSlot go straight to naming, because a free slot is
			// available; beforePerchaseSlot must buy one first.
			charSelectState curState = Account.instance.curCharSelectState;
			switch(curState) {
				case charSelectState.none:
				case charSelectState.PerchaseSlot:
					nickNamePopup.SetActive(true);
					break;

				case charSelectState.beforePerchaseSlot:
					slotPerchase();
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void reqCreateAvatar() {
			// On failure, the error action receives the retry callback and the popup is hidden. On
			// success, the account info is marked stale so the character-select scene reloads it,
			// and the new avatar id is recorded.
			MonoSingleton<SessionManager>.instance.createAvatar(Account.instance.id, inputName.value, AvatarJob.getPlayerDataCodeByJob(_selectedJobType), (result, value, retryCallback) => {
				//재시도
				if(SessionManager.isOK(result) == false) {
					MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
					nickNamePopup.SetActive(false);
					return;
				}
				Account.instance.alreadyHasAccountInfo = false;
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect, SceneSubType.None, null, true);
				Account.instance.createdAvatarId = value.asAvatarId;
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void slotPerchase() {
			// The ++index inside string.Format runs after the price arguments are read. With 3
			// slots owned, for example, the keys read are "cost.avatar.create3.subcash" and
			// ".cash", and the message shows slot 4.
			uint index = Account.instance._slotCount;
			if(index == 1) {
				MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, PropertyTable.avatarCreate1Gold, L10n.getText("txt_ui_purchase_avatar"), string.Format(L10n.getText("txt_msg_purchase_avatar"), (++index).ToString()), (clicked) => {
					switch(clicked) {
						// A confirmed gold purchase cannot use cash; any other outcome, including
						// not enough gold, shows the preview again.
						case PaymentMessageBoxAction.UsePaymentType1:// 구매
							reqSlotPerchase(false);
							return;

						default:
							showWindowPosition.SetActive(true);
							return;
					};
				}, (notenought) => {
					showWindowPosition.SetActive(true);
				});
			}
			else {
				MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, PropertyTable.getUint32("cost.avatar.create" + index + ".subcash"), PaymentMethod.Cash, PropertyTable.getUint32("cost.avatar.create" + index + ".cash"), L10n.getText("txt_ui_purchase_avatar"), string.Format(L10n.getText("txt_msg_purchase_avatar"), (++index).ToString()), (clicked) => {
					switch(clicked) {
						// Option 1 pays in SubCash (cash=false); option 2 pays in Cash.
						case PaymentMessageBoxAction.UsePaymentType1:// 구매
							reqSlotPerchase(false);
							return;

						case PaymentMessageBoxAction.UsePaymentType2:
							reqSlotPerchase(true);
							return;

						default:
							showWindowPosition.SetActive(true);
							return;
					};
				},
				(notenought) => {
					showWindowPosition.SetActive(true);
				},
				String.Empty);
			}
		}

		/// <summary>
		/// 슬롯 구매
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void reqSlotPerchase(bool cash) {
			// Returns at once when the owned slot count has reached maxAvatarCount. Otherwise it
			// asks for slot _slotCount + 1, sent as a short.
			var account = Account.instance;

			//구매 할수 있는지 체크
			if(PropertyTable.maxAvatarCount <= account._slotCount) {
				return;
			}

			MonoSingleton<SessionManager>.instance.buySlot(account.id, cash, (short)(account._slotCount + 1), (requestResultCode, value, retryCallback) => {
				//재시도
				if(SessionManager.isOK(requestResultCode) == false) {
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
					return;
				}

				// After the server confirms, naming can proceed as in the PerchaseSlot case of
				// checkCreate.
				account.curCharSelectState = charSelectState.PerchaseSlot;

				// 골드는 처음에 유저에게 알려준 값을 그대로 소비합니다.
				if(account._slotCount == 1) {
					account.use(ConsumableItemType.Value.Gold, PropertyTable.avatarCreate1Gold);
					gameInfoUI.useUIUpdate(ConsumableItemType.Value.Gold, PropertyTable.avatarCreate1Gold);
				}
				else if(cash) {
					account.use(ConsumableItemType.Value.Cash, _payment2Cost);
					gameInfoUI.useUIUpdate(ConsumableItemType.Value.Cash, _payment2Cost);
				}
				else {
					account.use(ConsumableItemType.Value.SubCash, _payment1Cost);
					gameInfoUI.useUIUpdate(ConsumableItemType.Value.SubCash, _payment1Cost);
				}

				// Incremented only after charging, so the price branch above sees the count the
				// price was chosen for.
				account._slotCount++;

				// The message shows the new slot count, and only Ok opens the nickname popup.
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_created_avatar"), account._slotCount.ToString()), (clicked) => {
					if(clicked == MessageBoxAction.Ok)
						nickNamePopup.SetActive(true);
				});
			});
		}

		/// <summary>
		/// 음성 재호출 제한 시간 리셋
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void resetVoiceCooltime() {
			// Clears the tap counter and stops any pending 30-second timer, so the next request is
			// treated as a first tap.
			_touchCount = 0;

			if(_waitAndResetCooltimeCoroutine != null) {
				StopCoroutine(_waitAndResetCooltimeCoroutine);
				_waitAndResetCooltimeCoroutine = null;
			}
		}
		private Coroutine _waitAndResetCooltimeCoroutine;
		private int _touchCount;
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator waitAndResetCooltime() {
			// Once 30 seconds pass without a reset, the counter is cleared and a voice can play
			// again.
			yield return new WaitForSeconds(30f);
			resetVoiceCooltime();
		}

		/// <summary>
		/// 재생 가능한 음성인지 검사
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool canPlayVoice(JobType.Value job, TabType newTabType) {
			// 탭 동일, 직업 동일
			if(_selectedJobType == job && _tabType == newTabType) {
				// 처음 누르면 무조건 가능합니다.
				if(_touchCount == 0) {
					++_touchCount;
					return true;
				}

				if(_touchCount < 4) {
					++_touchCount;
					return false;
				}

				// 타이머 리셋
				resetVoiceCooltime();

				return false;
			}

			// 타이머 리셋
			resetVoiceCooltime();

			++_touchCount;

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void playIntroduceVoice(JobType.Value job, TabType newTabType) {

			// The cooldown timer starts only when a voice is allowed, and a reset inside
			// canPlayVoice has already stopped the earlier timer.
			if(canPlayVoice(job, newTabType) == false) {
				return;
			}

			_waitAndResetCooltimeCoroutine = StartCoroutine(waitAndResetCooltime());

			string playSoundName = String.Empty;

			// Voices still playing are stopped so the intros do not overlap.
			MonoSingleton<AudioManager>.instance.stopVoices();

			// The clip is chosen by job and tab; the Trans tab uses the "_trans" variant of each
			// job's intro.
			switch(job) {
				case JobType.Value.Fighter:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_FT_Intro" : "Voice_FT_Intro_trans";
					break;

				case JobType.Value.Priest:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_PT_Intro" : "Voice_PT_Intro_trans";
					break;

				case JobType.Value.Swordsman:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_SM_Intro" : "Voice_SM_Intro_trans";
					break;

				case JobType.Value.Magician:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_MN_Intro" : "Voice_MN_Intro_trans";
					break;

				case JobType.Value.Archer:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_AC_Intro" : "Voice_AC_Intro_trans";
					break;

				case JobType.Value.Mercenary:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_MC_Intro" : "Voice_MC_Intro_trans";
					break;

				case JobType.Value.Secretary:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_SC_Intro" : "Voice_SC_Intro_trans";
					break;

				case JobType.Value.Bard:
					playSoundName = (newTabType == TabType.Normal) ? "Voice_BD_Intro" : "Voice_BD_Intro_trans";
					break;
			}

			MonoSingleton<AudioManager>.instance.playEffectSound(playSoundName);
		}

		/// <summary>
		/// Undoes gevNext: it shows the preview again, replays the creation pose and closes the
		/// nickname popup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevCancel() {
			showWindowPosition.SetActive(true);

			setCharacterPoseAndScale();

			nickNamePopup.SetActive(false);
		}

		/// <summary>
		/// Each job button forwards a fixed job to setSelectCharacter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevSwordsman() {
			setSelectCharacter(JobType.Value.Swordsman);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevMercenary() {
			setSelectCharacter(JobType.Value.Mercenary);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevMagician() {
			setSelectCharacter(JobType.Value.Magician);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPriest() {
			setSelectCharacter(JobType.Value.Priest);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevArcher() {
			setSelectCharacter(JobType.Value.Archer);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevFighter() {
			setSelectCharacter(JobType.Value.Fighter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevBard() {
			setSelectCharacter(JobType.Value.Bard);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevSecretary() {
			setSelectCharacter(JobType.Value.Secretary);
		}

		/// <summary>
		/// 전직 전시 창
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPreview() {
			// Stores the current job, then passes its base-step player code to GameManager before
			// switching to the gymnasium_1 scene.
			selectedJobForCharacterCreate = _selectedJobType;

			DataCode.Value targetCode = PlayerCode.make(_selectedJobType, JobStepType.Value.None);
			MonoSingleton<GameManager>.instance.previewPlayerCode = targetCode;

			MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.gymnasium_1, Rs2.SceneSubType.None, null, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevOpenUnitforum() {
			// Opens the forum page for the preview avatar's data code; a model must already be
			// loaded.
			MonoSingleton<Four33UnitForum>.instance.open(_selectedPlayer.avatar.dataCode, UnitforumType.Job);
		}
	}
}
