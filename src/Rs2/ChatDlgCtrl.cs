/*
 * Runs a chat dialog that shows the chat history as a fixed-size ring of message widgets and sends
 * typed text to the party, guild, whisper or channel sender. The selected tab (_chatFilter)
 * decides which records are shown. On the All tab, a bitmask of per-type switches also hides
 * record types, and the input selector (_chatInputFilter) picks where text goes. tabSelected sets
 * the tab and toggles the input panels, then rebuilds through refreshChatMessages. That method
 * clears the ring and replays each record through addChatMessage. chatFilters, chatFilterTabs and
 * inputSelectorTabs are indexed by (int)ChatFilterType, so their inspector order has to follow the
 * enum order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{

	// -------------------------------------------------------
	// 채팅다이얼로그
	// -------------------------------------------------------
	public class ChatDlgCtrl : MonoBehaviour
	{
		/// <summary>
		/// Pairs a tab toggle with the input panel shown while that tab is active. Entries are
		/// reached by (int)ChatFilterType.
		/// </summary>
		[System.Serializable]
		public class ChatFilter
		{
			public UIToggle tab;
			public GameObject input;
		}

		//
#pragma warning disable 649
		[SerializeField]
		UIScrollView uiScrollView;

		[SerializeField]
		TableController tableController;

		[SerializeField]
		Camera							chatCamera;

		[SerializeField]
		ChatFilter[]					chatFilters;

		[SerializeField]
		UILabel							noticeLabel;

		[SerializeField]
		UILabel							chTitle;					// 채팅창/활성,비활성채널 제목

		[SerializeField]
		UILabel							chDeactivatedTitle;

		[SerializeField]
		GameObject						tabSettings;

		[SerializeField]
		GameObject						inputSelectors;

		[SerializeField]
		UILabel							inputType;

		[SerializeField]
		UIPopupList						whisperHistory;

		[SerializeField]
		UIInput							whisperTarget;

		[SerializeField]
		UIInput							whisperInput;

		[SerializeField]
		UIButton						inputSelector;

		[SerializeField]
		UIToggle[]						inputSelectorTabs;

		[SerializeField]
		UIToggle[]						chatFilterTabs;

		[SerializeField]
		GameObject						chatConfirm;

		[SerializeField]
		UILabel							chatConfirmMessage;
#pragma warning restore 649

		[SerializeField]
		GameObject[] enableRaidContent;

		/// <summary>
		/// The int value of these is what tableController.addItem receives, so reordering changes
		/// the index passed to it.
		/// </summary>
		internal enum PrefabIndex
		{
			System,
			Other,
			Me,
			DaySeparator
		};
		/// <summary>
		/// Ring of displayed widgets: _goMessageIndex is the next slot to fill, and it wraps back
		/// to 0 after the last slot.
		/// </summary>
		GameObject[]					_goMessageList;
		int								_goMessageIndex;

		/// <summary>
		/// The previous displayed record, handed to each balloon with the new one. It is null after
		/// a reset, so the first balloon gets no predecessor.
		/// </summary>
		ChatRecord						_lastChatRecord;
		/// <summary>
		/// Reset to 0 in OnEnable. setChannelId skips equal ids, so a later call with 0 leaves the
		/// titles untouched.
		/// </summary>
		int								_currentChannelId;


		/// <summary>
		/// Decides which records are displayed and, except on the All tab, where sent text goes.
		/// </summary>
		ChatFilterType					_chatFilter;						// 필터형태(전체,파티,길드,귓말)
		/// <summary>
		/// Only used for sending while the All tab is active.
		/// </summary>
		ChatFilterType					_chatInputFilter;					// 입력 필터 형태(전체,파티,길드,귓말)

		// 필터
		internal class MessageFilter
		{
			//
			int								_messageFilterMask =	0;

			//
			public void addFilter(ChatFilterType filterType)
			{
				// One bit per type. For example, a type with value 2 sets bit 1<<2 = 4 and leaves
				// the other bits untouched.
				_messageFilterMask				|=	(1 << (int)filterType);
			}

			//
			public void removeFilter(ChatFilterType filterType)
			{
				// Clears only this type's bit: ~(1<<2) keeps every bit but 4.
				_messageFilterMask				&=	~(1 << (int)filterType);
			}

			//
			public bool hasFilter(ChatFilterType filterType)
			{
				return (_messageFilterMask & (1 << (int)filterType)) != 0;
			}
		}
		/// <summary>
		/// Consulted only while the All tab is selected.
		/// </summary>
		MessageFilter					_messageFilter;

		//
		ChatInput _chatInput;

		//
		Coroutine						_waitAndUpdateNoticeCoroutine;

		// -------------------------------------------------------
		//
		void Awake()
		{
			// The ring of message objects holds as many messages as the chat history keeps; every
			// kind of message shows on the All tab until the settings turn it off; the message
			// input is the one the confirm popup hands its text back to.
			_goMessageList					=	new GameObject[MonoSingleton<ChatManager>.instance.maxChatMessageCount];
			_messageFilter					=	new MessageFilter();
			// Boundary is excluded, so it acts as an end marker rather than a filter type.
			for(ChatFilterType filterType = ChatFilterType.All; filterType < ChatFilterType.Boundary; filterType++)
			{
				_messageFilter.addFilter(filterType);
			}
			// Passing true finds the ChatInput even when its object is inactive.
			_chatInput						=	GetComponentInChildren<ChatInput>(true);
		}

		//
		void Start()
		{
			// Whisper target names are cut at 8 characters.
			whisperTarget.characterLimit =			8;
		}

		//
		void OnEnable()
		{
			// The camera ratio is set before the camera is handed to the input manager.
			checkForceCameraRatio();

			if(MonoSingleton<InputManager>.hasInstance() == true)
			{
				MonoSingleton<InputManager>.instance.addUICamera(chatCamera);
			}

			_currentChannelId			= 0;

			// Rebuilds from ChatManager's current history each time the dialog becomes active.
			refreshChatMessages();
		}

		//
		void OnDisable()
		{
			if(MonoSingleton<InputManager>.hasInstance() == true)
			{
				MonoSingleton<InputManager>.instance.removeUICamera(chatCamera);
			}

			if(_waitAndUpdateNoticeCoroutine != null)
			{
				// The handle is cleared so updateChatNotice does not later stop a coroutine that
				// has already ended.
				StopCoroutine(_waitAndUpdateNoticeCoroutine);
				_waitAndUpdateNoticeCoroutine	=	null;
			}
		}

		// -------------------------------------------------------
		// Get,Set,Is

		//
		public Camera getChatUICamera()
		{
			return chatCamera;
		}

		// -------------------------------------------------------
		// Command

		//
		public void Open(bool isFirstOpen)
		{
			// Activating first runs OnEnable (camera registration, list rebuild) before the tab is
			// chosen.
			gameObject.SetActive(true);
			tabSettings.SetActive(false);

			MonoSingleton<ChatManager>.instance.chatWindowOpened();

			if (isFirstOpen)
			{
				// Force makes tabSelected set the toggles and rebuild even if _chatFilter already
				// equals All. Later opens keep whatever tab was selected.
				tabSelected(ChatFilterType.All, true);
			}
			
			updateChatNotice();
		}

		//
		public void setChannelId(int channelId)
		{
			if(channelId == _currentChannelId)
			{
				return;
			}

			//
			_currentChannelId				=	channelId;
			
			// 
			string								strChannelId;

			//
			if(channelId <= 0)
			{
				// Zero or negative ids share one generic title. Otherwise, for example, id 3 is
				// formatted into the channel template.
				strChannelId				=	L10n.getText("txt_ui_chat_channel_only");
			}
			else
			{
				strChannelId				=	string.Format(L10n.getText("txt_ui_chat_channel"),channelId);
			}

			//
			chTitle.text					=	strChannelId;
			chDeactivatedTitle.text			=	strChannelId;
		}

		//
		public void enablePartyChat(bool on, bool shouldSelect = true)
		{
			// Hiding the party tab sends the input filter back to All. With shouldSelect, turning
			// it on switches to the Party tab and turning it off switches to the All tab.
			showChatTab(ChatFilterType.Party, on);

			// 메세지 입력 필터링 표시
			if(on == false)
			{
				_chatInputFilter			=	ChatFilterType.All;
			}

			//
			if(shouldSelect == true)
			{
				if(on == true)
				{
					gevSelectPartyMsg();
				}
				else
				{
					gevSelectAllMsg();
				}
			}
		}

		//
		public void enableGuildChat(bool on)
		{
			showChatTab(ChatFilterType.Guild, on);
			
			// 메세지 입력 필터링 표시
			if(on == false)
			{	// 꺼져있는데 콜했으면 End of Chat Session
				// Unlike party chat, the tab selection is not changed here.
				_chatInputFilter			=	ChatFilterType.All;
			}
		}

		//
		public void prepareWhisper(string toNickname)
		{
			// Not forced, so the list is rebuilt only if the Whisper tab was not already selected.
			// The target is filled and the input focused afterwards.
			tabSelected(ChatFilterType.Whisper, false);
			whisperTarget.value				=	toNickname;
			whisperInput.isSelected			=	true;
		}

		// 
		public void refreshChatMessages()
		{
			resetChatMessages();

			List<ChatRecord> chatRecords	=	MonoSingleton<ChatManager>.instance.getChatRecordsBack();

			for(int loop = 0; loop < chatRecords.Count; loop++)
			{
				// Only the last record asks for a table reposition. With 50 records, only index 49
				// passes true. If there are more shown records than ring slots, the oldest widgets
				// are destroyed as the ring wraps: with 100 slots and 120 records, the first 20
				// are gone.
				addChatMessage(chatRecords[loop], loop == chatRecords.Count - 1);
			}
			uiScrollView.ResetPosition();
		}

		// 채팅 레코드를 추가한다.
		public void addChatMessage(ChatRecord chatRecord, bool repositionTableWhenAddItem = true)
		{
			// Chat Record Type에 따른 프리팹을 얻어온다.
			PrefabIndex prefabIndex;

			// System messages and day separators skip every tab and type filter, so they appear on
			// all tabs.
			if(chatRecord.isSystemMessage() == true)
			{
				prefabIndex					=	PrefabIndex.System;
			}
			else if(chatRecord.isDaySeparator() == true)
			{
				prefabIndex					=	PrefabIndex.DaySeparator;
			}
			else
			{
				// 전체 탭일 때 필터에서 걸러달라.
				if(_chatFilter == ChatFilterType.All)
				{
					// On the All tab, a record is dropped when its type's bit is cleared in the
					// mask.
					if(_messageFilter.hasFilter(chatRecord.toChatFilterType()) == false)
					{
						return;
					}
				}
				// 파티 탭일 때
				else if(_chatFilter == ChatFilterType.Party)
				{
					if(chatRecord.isPartyMessage() == false)
					{
						return;
					}
				}
				// 길드 탭일 때
				else if(_chatFilter == ChatFilterType.Guild)
				{
					if(chatRecord.isGuildMessage() == false)
					{
						return;
					}
				}
				// 귓말 탭일 때
				else if(_chatFilter == ChatFilterType.Whisper)
				{
					if(chatRecord.isWhisperMessage() == false)
					{
						return;
					}
				}

				if(chatRecord.isMine() == true)
				{
					prefabIndex				=	PrefabIndex.Me;
				}
				else
				{
					prefabIndex				=	PrefabIndex.Other;
				}
			}

			// Once the ring has wrapped, this slot holds the oldest widget, which is replaced.
			if(null != _goMessageList[_goMessageIndex])
			{
				Destroy(_goMessageList[_goMessageIndex]);
			}

			GameObject goTemp				=	tableController.addItem((int)prefabIndex, true);

			//
			_goMessageList[_goMessageIndex]				=	goTemp;

			if(chatRecord.isSystemMessage() == true)
			{
				ChatSystemMessage chatSystemMessage =	goTemp.GetComponent<ChatSystemMessage>();
				chatSystemMessage.updateMessage(chatRecord, repositionTableWhenAddItem);
			}
			else if(chatRecord.isDaySeparator() == true)
			{
				ChatDaySeparator chatDaySeparator	=	goTemp.GetComponent<ChatDaySeparator>();
				chatDaySeparator.updateMessage(chatRecord, repositionTableWhenAddItem);
			}
			else
			{
				ChatMessageBalloon chatMessageBalloon =	goTemp.GetComponent<ChatMessageBalloon>();
				chatMessageBalloon.updateMessage(chatRecord, _lastChatRecord, repositionTableWhenAddItem);
				if(chatRecord.isMine() == true)
				{
					// Own messages reset the scroll position. Messages from others get gevClose as
					// a callback so the balloon can close the dialog.
					uiScrollView.ResetPosition();
				}
				else
				{
					chatMessageBalloon.eventCloseChatDialog	=	gevClose;
				}
			}

			//
			_lastChatRecord									=	chatRecord;

			_goMessageIndex++;

			// 마지막 슬롯을 넘어가면 처음부터 다시 쓴다.
			if(_goMessageIndex >= _goMessageList.Length)
			{
				_goMessageIndex				=	0;
			}
		}

		//
		public void confirmChatMessage(string text,ChatInput chatInput)
		{
			// Later confirm actions (gevChatConfirmSelected) edit this input instead of the one
			// found in Awake.
			_chatInput						=	chatInput;
			sendChatMessage(text);
		}

		// -------------------------------------------------------
		// private

		//
		void tabSelected(ChatFilterType type, bool force = false)
		{
			//
			tabSettings.SetActive(false);

			// 체팅 입력 버튼 활성 여부 체크
			bool								isInputEable;
			
			// Only the All tab lets the user pick an input channel. Other tabs leave
			// _chatInputFilter as it was, but sending then uses the tab's own type.
			isInputEable					=	type == ChatFilterType.All ? true : false;

			//
			if(isInputEable == true)
			{
				_chatInputFilter			=	type;
			}

			//
			inputSelector.isEnabled			=	isInputEable;

			//
			setInputTypeText(type);

			// 활성을 관리 한다.
			activateChatControls(type);

			// Everything above runs even when the tab is unchanged, so the input panel and label
			// are refreshed on every call. Only the rebuild is skipped.
			if(_chatFilter == type && !force)
			{
				return;
			}

			//
			_chatFilter						=	type;

			//
			int currentIndex				=	(int)_chatFilter;

			// 
			for(int filterLoop = 0; filterLoop < chatFilters.Length; filterLoop++)
			{
				chatFilters[filterLoop].tab.Set(filterLoop == currentIndex, true);
			}

			//
			refreshChatMessages();
		}

		//
		void showChatTab(ChatFilterType filterType, bool on)
		{
			// The tab's active state is what isChatTabEnabled later reads to hide the matching
			// input selector entry.
			chatFilters[(int)filterType].tab.gameObject.SetActive(on);
		}

		//
		void activateChatControls(ChatFilterType filterType)
		{
			for(int filterLoop = 0; filterLoop < chatFilters.Length; filterLoop++)
			{
				// Exactly one input panel, the one whose index equals the type, is left active.
				chatFilters[filterLoop].input.SetActive((int)filterType == filterLoop);
			}
		}

		//
		void selectChatInput(ChatFilterType filterType)
		{
			// 선택된 메세지 인풋을 활성화한다.
			_chatInputFilter				=	filterType;

			//
			activateChatControls(filterType);

			//
			inputSelectors.SetActive(false);

			//
			setInputTypeText(filterType);
		}

		//
		void setInputTypeText(ChatFilterType filterType)
		{
			// 
			string								strTextKey;

			// Types other than these four give a null text, which clears the label.
			switch(filterType)
			{
				case ChatFilterType.All:
				{
					strTextKey					=	L10n.getText("txt_ui_chat_channel_only");
					break;
				}

				case ChatFilterType.Whisper:
				{
					strTextKey					=	L10n.getText("txt_ui_chat_whisper");
					break;
				}

				case ChatFilterType.Guild:
				{
					strTextKey					=	L10n.getText("txt_ui_chat_guild");
					break;
				}

				case ChatFilterType.Party:
				{
					strTextKey					=	L10n.getText("txt_ui_chat_party");
					break;
				}

				default:
				{
					strTextKey					=	null;
					break;
				}
			}

			//
			inputType.text						=	strTextKey;
		}

		// 메세지를 삭제한다.
		void resetChatMessages()
		{
			//
			_lastChatRecord					=	null;

			// 일단 모두 비활성화 한다.
			for(int goLoop = 0; goLoop < _goMessageList.Length; goLoop++)
			{
				GameObject goCurrent		=	_goMessageList[goLoop];

				if(goCurrent == null)
				{
					continue;
				}

				// Unity's Destroy takes effect at the end of the frame, but the slot is nulled now
				// so addChatMessage starts from an empty ring.
				Destroy(goCurrent);
				_goMessageList[goLoop]		=	null;
			}

			//
			_goMessageIndex					=	0;
		}

		//
		void updateChatNotice()
		{
			Account							account;

			//
			account							=	Singleton<Account>.instance;

			//
			noticeLabel.text				=	account.getChatNotice();

			//
			if(_waitAndUpdateNoticeCoroutine != null)
			{
				// Stopping the previous wait first keeps a single pending refresh at a time.
				StopCoroutine(_waitAndUpdateNoticeCoroutine);
				_waitAndUpdateNoticeCoroutine	=	null;
			}

			//
			if(account.minimumRemainTime > 0)
			{
				// After minimumRemainTime seconds (for example 30), the notice is requested again.
				// Its callback re-enters this method, so refreshes repeat while the account
				// reports a positive remaining time.
				_waitAndUpdateNoticeCoroutine	=	StartCoroutine(waitAndUpdateNotice(account.minimumRemainTime));
			}
		}

		//
		void toggleMessageFilter(ChatFilterType filterType)
		{
			UIToggle							messageToggle;

			//
			messageToggle						=	getChatFilterTab(filterType);

			//
			if(messageToggle.value == false)
			{
				_messageFilter.addFilter(filterType);
			}
			else
			{
				_messageFilter.removeFilter(filterType);
			}

			//
			refreshChatMessages();
		}

		//
		void hideChatConfirm()
		{
			chatConfirm.SetActive(false);
		}

		//
		void sendChatMessage(string text)
		{
			// 필터
			ChatFilterType						filterType;

			//
			filterType							=	_chatFilter;

			// 전체 탭에서는 입력 필터를 따른다.
			if(filterType == ChatFilterType.All)
			{
				// On the All tab, the selected input decides the route. For example, All tab with
				// Guild input goes to sendGuildChatMessage.
				filterType						=	_chatInputFilter;
			}

			//
			if(filterType == ChatFilterType.Party)
			{
				Rs2.Multi.MultiPlayManager multiPlayManager			=	MonoSingleton<Rs2.Multi.MultiPlayManager>.instance;
				// Party text goes through the multiplayer connection when it is connected and
				// through the matching manager otherwise. Party text never reaches ChatManager.
				if(multiPlayManager.isConnected == true)
				{
					multiPlayManager.chat(text);
				}
				else
				{
					MonoSingleton<MatchingManager>.instance.chatSyncRaid(text);
				}

				return;
			}

			//
			ChatManager							chatManager;

			//
			chatManager							=	MonoSingleton<ChatManager>.instance;

			//
			if(filterType == ChatFilterType.Guild)
			{
				chatManager.sendGuildChatMessage(text);
			}
			else if(filterType == ChatFilterType.Whisper)
			{
				// NGUI symbol markup is stripped and whitespace trimmed. An empty result means the
				// whisper is not sent.
				string characterName		=	NGUIText.StripSymbols(whisperTarget.value).Trim();

				if(string.IsNullOrEmpty(characterName) == false)
				{
					chatManager.sendWhisperMessage(text, characterName);
				}
			}
			else
			{
				// The All input, and any type not handled above, goes to the channel sender.
				chatManager.sendChatMessage(text);
			}
		}

		// 
		bool isChatTabEnabled(ChatFilterType filterType)
		{
			return chatFilters[(int)filterType].tab.gameObject.activeSelf;
		}

		//
		UIToggle getChatFilterTab(ChatFilterType filterType)
		{
			return chatFilterTabs[(int)filterType];
		}

		//
		IEnumerator waitAndUpdateNotice(float time)
		{
			yield return new WaitForSeconds(time);

			// The notice is re-read only after the account's request calls back.
			Singleton<Account>.instance.reqChatNotice(() => {
				updateChatNotice();
			});
		}

		/// <summary>
		/// 형변환의 UI 카메라를 사용하는 경우가 있다.
		/// 하지만 컨텐츠마다 필요한 게 다르기 때문에 각 컨텐츠에서 요청하도록 한다.
		/// </summary>
		void checkForceCameraRatio()
		{
			// 게임매니저에서 카메라 비율이 변경됐는가를 확인 한다.
			if(MonoSingleton<GameManager>.instance.needForceCameraRatio == false)
			{
				// Without the game manager's flag, the camera keeps its own ratio.
				return;
			}

			// 
			MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(chatCamera);
		}

		// -------------------------------------------------------
		// Editor Event

		//
		public void gevSelectAllMsg()
		{
			// The confirm popup is closed before any tab switch. The same holds for the three
			// handlers below.
			hideChatConfirm();
			tabSelected(ChatFilterType.All);
		}

		//
		public void gevSelectPartyMsg()
		{
			hideChatConfirm();
			tabSelected(ChatFilterType.Party);
		}

		//
		public void gevSelectGuildMsg()
		{
			hideChatConfirm();
			tabSelected(ChatFilterType.Guild);
		}

		//
		public void gevSelectWhisperMsg()
		{
			hideChatConfirm();
			tabSelected(ChatFilterType.Whisper);
		}

		//
		public void gevSelectInput()
		{
			// inputSelectors를 확인하여 (활성일때) 설정들을 비활성한다.
			bool								show;

			//
			show								=	!inputSelectors.activeSelf;

			//
			inputSelectors.SetActive(show);

			// A click that hides the selector stops here. Opening it closes the settings panel and
			// refreshes its entries.
			if(show == false)
			{
				return;
			}

			// 세팅창을 비활성화한다.
			tabSettings.SetActive(false);

			// 다음 설정으로 바꿔주자.
			bool								isEnabledGuild;
			bool								isEnabledParty;

			isEnabledGuild						=	isChatTabEnabled(ChatFilterType.Guild);
			isEnabledParty						=	isChatTabEnabled(ChatFilterType.Party);

			// 
			int									toggleCount;

			//
			toggleCount							=	inputSelectorTabs.Length;

			for(int loop = 0; loop < toggleCount; loop++)
			{
				// 온오프 설정
				ChatFilterType					filterType;
				filterType						=	(ChatFilterType)loop;

				// 체크를 표시한다.
				inputSelectorTabs[loop].Set(filterType == _chatInputFilter,true);

				// 
				if(filterType == ChatFilterType.Guild)
				{
					inputSelectorTabs[loop].gameObject.SetActive(isEnabledGuild);
				}
				else if(filterType == ChatFilterType.Party)
				{
					inputSelectorTabs[loop].gameObject.SetActive(isEnabledParty);
				}
			}
		}

		//
		public void gevShowSettings()
		{
			bool								show;

			show								=	!tabSettings.activeSelf;

			tabSettings.SetActive(show);

			if(show == false)
			{
				return;
			}

			// Settings and the input selector are closed when the other one opens.
			inputSelectors.SetActive(false);

			int									toggleCount;


			// 
			toggleCount							=	chatFilterTabs.Length;

			for(int loop = 0; loop < toggleCount; loop++)
			{
				UIToggle						toggle;
				ChatFilterType					filterType;

				// 온오프 설정
				toggle							=	chatFilterTabs[loop];
				filterType						=	(ChatFilterType)loop;

				// 전체 탭은 끌 수 없다.
				if(filterType == ChatFilterType.All)
				{
					UIButton button	=	toggle.GetComponent<UIButton>();
					// The All entry's button is disabled so that type cannot be switched off from
					// settings.
					button.isEnabled	=	false;
				}

				//
				toggle.Set
				(
					_messageFilter.hasFilter(filterType),
					true
				);
			}
		}

		//
		public void gevShowWhisperHistory()
		{
			// 이미 열려 있으면 닫는다.
			if(UIPopupList.isOpen == true)
			{
				// UIPopupList.isOpen is checked statically, so the open list is closed instead of
				// being shown again.
				whisperHistory.CloseSelf();
				return;
			}

			// 
			whisperHistory.Clear();

			//
			foreach(string item in MonoSingleton<ChatManager>.instance.whisperTargets)
			{
				whisperHistory.AddItem(item);
			}

			//
			if(whisperHistory.items.Count <= 0)
			{
				// With no whisper history, nothing is shown.
				return;
			}

			//
			GameObject							whisperSelector;

			//
			whisperSelector						=	UIButton.current.gameObject;

			//
			Vector3								position;
			Bounds								bound;
			Camera								camera;

			//
			bound								=	NGUIMath.CalculateAbsoluteWidgetBounds(whisperSelector.transform);
			camera								=	NGUITools.FindCameraForLayer(whisperSelector.layer);

			//
			position							=	camera.WorldToScreenPoint(bound.center);
			// The button's bounds centre is converted to screen space and raised by 20 pixels.
			position.y							=	position.y + 20.0f;

			//
			UICamera.lastEventPosition			=	position;
			// The last event position and hovered object are overwritten with the button before
			// Show is called.
			UICamera.hoveredObject				=	whisperSelector;

			whisperHistory.Show();

			//
			GameObject							whisperPopUpSelector;

			// The popup is looked up by object name. If it is not found, the sorting order is left
			// as it is.
			whisperPopUpSelector				=	GameObject.Find("Drop-down List");

			if(null == whisperPopUpSelector)
			{
				return;
			}

			// Get a reference to the panel containing this button
			UIPanel rootPanel			=	UIPanel.Find(transform);

			//
			UIPanel panel				=	whisperPopUpSelector.GetComponent<UIPanel>();

			// Make it draw on top of the main panel
			panel.sortingOrder			=	rootPanel.sortingOrder + 1;
		}

		//
		public void gevSelectChannelInput()
		{
			selectChatInput(ChatFilterType.All);
		}

		//
		public void gevSelectWhisperInput()
		{
			selectChatInput(ChatFilterType.Whisper);
		}

		//
		public void gevSelectGuildInput()
		{
			selectChatInput(ChatFilterType.Guild);
		}

		//
		public void gevSelectPartyInput()
		{
			selectChatInput(ChatFilterType.Party);
		}

		//
		public void gevToggleChannelMessageFilter()
		{
			toggleMessageFilter(ChatFilterType.All);
		}

		//
		public void gevToggleWhisperMessageFilter()
		{
			toggleMessageFilter(ChatFilterType.Whisper);
		}

		//
		public void gevToggleGuildMessageFilter()
		{
			toggleMessageFilter(ChatFilterType.Guild);
		}

		//
		public void gevTogglePartyMessageFilter()
		{
			toggleMessageFilter(ChatFilterType.Party);
		}

		// 
		public void gevWhisperTargetSelected()
		{
			// Copies the picked history entry into the whisper target.
			whisperTarget.value				=	whisperHistory.value;
		}

		// 
		public void gevClose()
		{
			// Deactivating runs OnDisable, which unregisters the camera and stops the notice wait,
			// before ChatManager is told.
			gameObject.SetActive(false);
			MonoSingleton<ChatManager>.instance.chatWindowClosed();
		}

		// 
		public void gevCloseTabSettings()
		{
			tabSettings.SetActive(false);
		}

		//
		public void gevCloseInputSeletors()
		{
			inputSelectors.SetActive(false);
		}


		//
		public void gevChatConfirmSelected()
		{
			//
			this._chatInput.editMessage(this.chatConfirmMessage.text);

			//
			hideChatConfirm();
		}

		//
		public void gevCloseConfirm()
		{
			hideChatConfirm();
		}

		//
		public void gevSendMessage()
		{
			// 메세지를 전송한다.
			sendChatMessage(chatConfirmMessage.text);

			//
			hideChatConfirm();
		}
	}
}
