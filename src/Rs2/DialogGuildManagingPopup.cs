/*
 * Runs the guild management popup, which has three main tabs (member list, pending join requests,
 * emblem selection) and a notice/introduction panel that can be edited. OnEnable resets tab and
 * edit state and clears the account's guild update time. It then fills the info panel and the
 * active tab, and wires the member-list and emblem-selector callbacks to the request methods here.
 * Each req* method sends one session call; only on an OK result does it update the cached
 * Account/Guild data, post a guild history message to chat where it has one, and redraw the
 * affected UI, while failures go to the session manager's error action with its retry callback.
 * Most gev* button handlers first leave edit mode, and the delegation sub-popup keeps its mode and
 * chosen member in fields from selection until the server answers.
 */
using System;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2    {
  /// <summary>
  /// 길드 관리 팝업
  /// </summary>
  public class DialogGuildManagingPopup : MonoBehaviour {
    // 길드 메인에서의 탭
    private enum MainTabType
    {
      /// <summary>
      /// Tab order matches toggles[0], toggles[1] and toggles[2] in initTabButtons.
      /// </summary>
      GuildMember,
      AcceptMember,
      GuildMark
    }

    // 공지 & 소개에서의 서브 탭
    private enum SubTabType
    {
      /// <summary>
      /// Order matches guiGuildInfo.toggles[0] and toggles[1] in initTabButtons.
      /// </summary>
      OffcialNotice,
      GuildIntroduction
    }

    /// <summary>
    /// Serializable so the nested UI references can be assigned in the Unity inspector through the
    /// guiGuildInfo field.
    /// </summary>
    [Serializable]
    private struct GUIGuildInfo
    {
      /// <summary>
      /// Two sub-tab toggles, read by index: 0 for the notice, 1 for the introduction.
      /// </summary>
      public UIToggle[] toggles;
      /// <summary>
      /// Read-only text of the current sub tab; hidden while editing.
      /// </summary>
      public UILabel guildInfoContents;
      /// <summary>
      /// Shown only in edit mode; setEditMode sets its character limit and starting text per sub
      /// tab.
      /// </summary>
      public UIInput editInput;
      /// <summary>
      /// Switches between the edit and OK captions as edit mode is entered and left.
      /// </summary>
      public UILabel editButtonName;
    }

    // 길덩원 가입 신청 관리
    [Serializable]
    public struct GUIAcceptMembers
    {
      /// <summary>
      /// Shown only while the AcceptMember tab is active, as set by updateContents.
      /// </summary>
      public GameObject rootObject;
      /// <summary>
      /// Holds one DialogGuildMemberListItem per pending join request; rebuilt from scratch on
      /// every redraw.
      /// </summary>
      public GridController gridCtrl;
      public UIScrollView scrollView;
      /// <summary>
      /// Shows the request caption, the number of requests and the maximum member count from the
      /// property table.
      /// </summary>
      public UILabel requestCount;
      /// <summary>
      /// Flipped vertically while requests are listed newest first.
      /// </summary>
      public UISprite sortOrder;
      /// <summary>
      /// Checked when the guild's applyType is 1.
      /// </summary>
      public UIToggle autoAccept;
    }

    // 길덩원 위임 또는 해임 팝업
    [Serializable]
    public struct GUIDelegation
    {
      /// <summary>
      /// Root of the delegation sub-popup; shown by updateManagerDelegation and hidden on close or
      /// after a successful sub-master change.
      /// </summary>
      public GameObject rootObject;
      /// <summary>
      /// Title depends on the delegation mode and, in SubManager mode, on whether the chosen member
      /// is already sub master.
      /// </summary>
      public UILabel title;
      /// <summary>
      /// Caption of the confirm button: appoint or dismiss in SubManager mode.
      /// </summary>
      public UILabel buttonLabel;
      /// <summary>
      /// One row per guild member, except the master.
      /// </summary>
      public GridController gridCtrl;
      public UIScrollView scrollView;
    }

    // 길드 정보 GUI 항목
    [SerializeField] private UIToggle[] toggles = null;
    /// <summary>
    /// Notice/introduction panel controls.
    /// </summary>
    [SerializeField] private GUIGuildInfo guiGuildInfo = default(GUIGuildInfo);
    /// <summary>
    /// Member list view; its relay events are assigned in OnEnable.
    /// </summary>
    [SerializeField] private GUIGuildMembersBase guiGuildMembers = null;
    /// <summary>
    /// Controls of the join request tab.
    /// </summary>
    [SerializeField] private GUIAcceptMembers guiAcceptMembers = default(GUIAcceptMembers);
    /// <summary>
    /// Emblem picker; its eventSelectedMark is routed to changeGuildMark.
    /// </summary>
    [SerializeField] private GUIGuildSelectMarkBase guiSelectMark = null;
    /// <summary>
    /// Controls of the delegation sub-popup.
    /// </summary>
    [SerializeField] private GUIDelegation guiDelegations = default(GUIDelegation);
    /// <summary>
    /// Prefab name of the guild-name confirmation popup, loaded the first time a guild dismissal is
    /// confirmed.
    /// </summary>
    [SerializeField] private string inputConfirmPopupName = null;
    /// <summary>
    /// Prefab name of the emblem change confirmation popup, loaded the first time a mark change
    /// passes its checks.
    /// </summary>
    [SerializeField] private string confirmChangeMarkPopupName = null;
    /// <summary>
    /// Cooldown in minutes for the join request list. Within this span of the last successful
    /// fetch, the cached list is redrawn without a new request.
    /// </summary>
    [SerializeField] private float requestUserUpdateTerm = 0;

    // 멤버 변수들
    private MainTabType mainTabType = MainTabType.GuildMember;
    /// <summary>
    /// Active notice/introduction sub tab; picks the text shown and the field that edits it.
    /// </summary>
    private SubTabType subTabType = SubTabType.OffcialNotice;
    /// <summary>
    /// Working copy of the guild's member list handed to the member view; cleared and refilled on
    /// each redraw.
    /// </summary>
    private List<GuildMemberInfo> myGuildMemberInfos = new List<GuildMemberInfo>();
    /// <summary>
    /// Join request rows currently in the grid, kept so their event handlers can be removed before
    /// the grid is rebuilt.
    /// </summary>
    private List<DialogGuildMemberListItem> requestedJoinItems = new List<DialogGuildMemberListItem>();
    /// <summary>
    /// True lists join requests by descending updateTime (newest first); false lists them
    /// ascending.
    /// </summary>
    private bool acceptJoinShowAccessOrder = false;
    /// <summary>
    /// Set when the delegation popup opens; read on selection, on confirmation and inside the
    /// server callbacks.
    /// </summary>
    private DelegationType currDelegationType = DelegationType.Manager;
    /// <summary>
    /// Member picked in the delegation popup; null until a row is selected, and reset each time a
    /// delegation button is pressed.
    /// </summary>
    private GuildMemberInfo delegationTarget = null;
    /// <summary>
    /// Delegation rows whose selection event points at this popup; emptied, with handlers removed,
    /// when the sub-popup closes.
    /// </summary>
    private List<DialogGuildDelegationListItem> delegationItems = new List<DialogGuildDelegationListItem>();
    /// <summary>
    /// Created once on first use and reused afterwards.
    /// </summary>
    private ConfirmByInputNamePopup inputConfirmPopup = null;
    /// <summary>
    /// Created once on first use and reused afterwards.
    /// </summary>
    private ConfirmChangeGuildMarkPopup confirmChangeMarkPopup = null;
    /// <summary>
    /// True while the edit input is shown instead of the read-only text.
    /// </summary>
    private bool editMode = false;
    /// <summary>
    /// Server time of the last successful join request fetch; MinValue makes the next visit always
    /// fetch.
    /// </summary>
    private DateTime requestUpdateTime = DateTime.MinValue;

    /// <summary>
    /// Manager passes the master role to another member for a cash cost; SubManager either appoints
    /// a sub master or dismisses the current one.
    /// </summary>
    public enum DelegationType
    {
      Manager,
      SubManager
    }

    /// <summary>
    /// Raised by gevClose just before the popup hides itself.
    /// </summary>
    public event System.Action eventClosePopup;

    /// <summary>
    /// OnEnable()
    /// Monobehaviour method
    /// </summary>
    private void OnEnable()
    {
      // 전역변수들 초기화
      mainTabType = MainTabType.GuildMember;
      subTabType = SubTabType.OffcialNotice;
      // Every opening starts outside edit mode, on the member tab and the notice sub tab.
      editMode = false;

      // 서버 업데이트 타임 초기화
      // 공지를 변경한 다음, 길드원 관리 화면으로 들어왔을 때, 바뀌었던 부분을 적절히 서버에서 동기화 해주기 위함.
      Singleton<Account>.instance.resetGuildUpdateTime();
      // Makes the first visit to the join request tab after opening always request fresh data.
      requestUpdateTime = DateTime.MinValue;

      // Order matters: toggles show the reset tabs first, then the info panel, then the active
      // tab, which may start a server request.
      initTabButtons();
      updateGuildInfo();
      updateContents();

      // 핸들러 등록
      guiGuildMembers.eventRelayShowInfo = reqShowAvatarInfo;
      guiGuildMembers.eventRelayDeport = reqDeportGuildMember;
      guiGuildMembers.eventRelayAccept = reqAcceptToGuildMember;
      guiGuildMembers.eventRelayRefusal = reqRefuseToGuildMember;
      // Picking an emblem starts the mark change checks in changeGuildMark.
      guiSelectMark.eventSelectedMark = changeGuildMark;
    }

    /// <summary>
    /// 위임 또는 해임 팝업에서 타겟으로 지정된 유저를 선택 했을 시    
    /// </summary>
    public void selectedDelegationTarget(ulong targetId)
    {
      // Cleared first so that an id missing from the member list leaves no target selected.
      delegationTarget = null;

      GuildInfo guildInfo = Singleton<Account>.instance.guild.guildInfo;
      List<GuildMemberInfo> guildMembers = Singleton<Account>.instance.guild.guildMembers;
      // Linear search by account id; stops at the first match.
      for (int i = 0; i < guildMembers.Count; i++)
      {
        if (guildMembers[i].accountId == targetId)
        {
          delegationTarget = guildMembers[i];
          break;
        }
      }

      // 길마 자리 위임
      if (currDelegationType == DelegationType.Manager)
      {
        // Manager mode always uses the transfer title and button caption.
        guiDelegations.title.text = L10n.getText("txt_ui_guild_delegation_manager");
        guiDelegations.buttonLabel.text = L10n.getText("txt_ui_delegation");
      }
      // 부길마 해임
      else if (currDelegationType == DelegationType.SubManager)
      {
        // If the picked member is already sub master, the button will dismiss them; otherwise it
        // will appoint them.
        if (guildInfo.subMaster == delegationTarget.accountId)
        {
          guiDelegations.title.text = L10n.getText("txt_ui_guild_dismissal_submanager");
          guiDelegations.buttonLabel.text = L10n.getText("txt_ui_dissmisal");
        }
        // 부길마 선임
        else
        {
          guiDelegations.title.text = L10n.getText("txt_ui_guild_delegation_submanager");
          guiDelegations.buttonLabel.text = L10n.getText("txt_ui_appointment");
        }
      }
    }

    /// <summary>
    /// 길드 멤버 탭, 길드 가입 신청 탭, 길드 마트 변경 탭을 초기화 시킨다.
    /// </summary>
    private void initTabButtons()
    {
      // Exactly one of the three main toggles is set, the one matching mainTabType.
      toggles[0].Set(MainTabType.GuildMember == mainTabType);
      toggles[1].Set(MainTabType.AcceptMember == mainTabType);
      toggles[2].Set(MainTabType.GuildMark == mainTabType);

      // Sub-tab toggles are set through value, unlike the main toggles above.
      guiGuildInfo.toggles[0].value = SubTabType.OffcialNotice == subTabType;
      guiGuildInfo.toggles[1].value = SubTabType.GuildIntroduction == subTabType;
    }

    /// <summary>
    /// 길드 정보(공지, 소개) 갱신
    /// </summary>
    private void updateGuildInfo()
    {
      var account = Singleton<Account>.instance;
      // Without a valid guild, the panel keeps whatever it showed before.
      if (null == account.guild || !account.guild.isValid)
      {
        return;
      }

      var guildInfo = Singleton<Account>.instance.guild.guildInfo;
      switch (subTabType)
      {
        case SubTabType.OffcialNotice:
          // The stored notice is shown; when it is null or empty, a localized guide text is shown
          // instead.
          guiGuildInfo.guildInfoContents.text = guildInfo.notice;
          if (string.IsNullOrEmpty(guildInfo.notice))
          {
            guiGuildInfo.guildInfoContents.text = L10n.getText("txt_ui_notice_contents_max");
          }
          break;

        case SubTabType.GuildIntroduction:
          // Same fallback as the notice: an empty introduction shows the localized guide text.
          guiGuildInfo.guildInfoContents.text = guildInfo.introduction;
          if (string.IsNullOrEmpty(guildInfo.introduction))
          {
            guiGuildInfo.guildInfoContents.text = L10n.getText("txt_ui_introduction_contents_max");
          }
          break;
      }

      // Always returns the panel to display mode; input visibility is restored by setEditMode when
      // editing.
      guiGuildInfo.guildInfoContents.gameObject.SetActive(true);
      guiGuildInfo.editInput.gameObject.SetActive(false);
    }

    /// <summary>
    /// 컨텐츠 업데이트(현재 선택된 메인 탭에 따라 해당 메인 탭 UI만 작동시킴)
    /// </summary>
    private void updateContents()
    {
      // Shows only the root of the active tab, then fills it; the member and request tabs may
      // query the server first.
      switch (mainTabType)
      {
        case MainTabType.GuildMember:
          guiGuildMembers.gameObject.SetActive(true);
          guiAcceptMembers.rootObject.SetActive(false);
          guiSelectMark.gameObject.SetActive(false);
          // Redraws from the cache or after a fetch, depending on whether the guild data is stale.
          reqGetMyGuildInfo();
          break;

        case MainTabType.AcceptMember:
          guiGuildMembers.gameObject.SetActive(false);
          guiAcceptMembers.rootObject.SetActive(true);
          guiSelectMark.gameObject.SetActive(false);
          // Uses the cached list while the cooldown has not elapsed.
          reqGetRequestedJoinList();
          break;

        case MainTabType.GuildMark:
          guiGuildMembers.gameObject.SetActive(false);
          guiAcceptMembers.rootObject.SetActive(false);
          guiSelectMark.gameObject.SetActive(true);
          // Needs no server call; it initializes the picker with the current emblem.
          updateContents_Marks();
          break;
      }
    }

    /// <summary>
    /// 자신 길드 정보
    /// </summary>
    private void updateContents_MyGuildInfo()
    {
      Guild guild = Singleton<Account>.instance.guild;
      // The list is rebuilt from the guild's current members on each call, so removed or added
      // members show right away.
      myGuildMemberInfos.Clear();
      myGuildMemberInfos.AddRange(guild.guildMembers);
      var guildInfo = guild.guildInfo;
      // Member cap comes from the guild hall level.
      var maxAmount = ContentHelper.Guild.getGuildMaxUserCount(guildInfo.getGuildObjectLevel(GuildHallItemType.GuildHall));
      // Passes master and sub master ids so the view can mark their rows, plus the attendance list
      // and member cap.
      guiGuildMembers.updateContents(GUIGuildMembersBase.ShowType.Manager, myGuildMemberInfos, guild.guildAttendanceList, guildInfo.master, guildInfo.subMaster, maxAmount);
    }

    /// <summary>
    /// 길드 가입 신청
    /// </summary>
    private void updateContents_JoinRequestUserList()
    {
      // 듙록되어 있던 핸들러 제거
      for (int i = 0; i < requestedJoinItems.Count; i++)
      {
        // Handlers are removed before the rows are destroyed, so old rows stop calling into this
        // popup.
        var joinItem = requestedJoinItems[i];
        joinItem.eventShowUserInfo -= reqShowAvatarInfo;
        joinItem.eventAccept -= reqAcceptToGuildMember;
        joinItem.eventRefusal -= reqRefuseToGuildMember;
      }
      // 생성돼 있던 UI
      requestedJoinItems.Clear();
      GridController gridCtrl = guiAcceptMembers.gridCtrl;
      // Clears the grid; new rows are added below in the current sort order.
      gridCtrl.removeAllItem();

      // 길드 가입 신청서
      List<GuildMemberInfo> requestUserList = Singleton<Account>.instance.joinRequestUserList;
      // Sorts the account's shared list in place. With newest-first on, rhs is compared to lhs, so
      // updateTimes 5, 9, 7 become 9, 7, 5; with it off they become 5, 7, 9.
      requestUserList.Sort((lhs, rhs) => acceptJoinShowAccessOrder ? rhs.updateTime.CompareTo(lhs.updateTime) : lhs.updateTime.CompareTo(rhs.updateTime));

      // 길드 정보
      var guildInfo = Singleton<Account>.instance.guild.guildInfo;

      // 생성 및 세팅
      DialogGuildMemberListItem createdItem = null;
      for (int i = 0; i < requestUserList.Count; i++)
      {
        // Adds one grid row per request; the false argument is passed through to the grid
        // unchanged.
        var createdObj = gridCtrl.addItem(false);
        createdItem = createdObj.GetComponent<DialogGuildMemberListItem>();
        createdItem.eventShowUserInfo += reqShowAvatarInfo;
        createdItem.eventAccept += reqAcceptToGuildMember;
        createdItem.eventRefusal += reqRefuseToGuildMember;
        // Shows the request with the guild's master and sub master ids for role marking.
        createdItem.setMemberInfo(requestUserList[i], guildInfo.master, guildInfo.subMaster, false);
        requestedJoinItems.Add(createdItem);
      }

      // 재배치
      gridCtrl.reposition();

      // UI margin 관련
      guiAcceptMembers.scrollView.ResetPosition();

      // 승인 갯수 세팅
      guiAcceptMembers.requestCount.text = string.Format("{0} {1} / {2}", L10n.getText("txt_ui_request_subscription"), requestUserList.Count, PropertyTable.getUint32("count.guild.max.member"));

      // 자동 승인 여부값 세팅
      guiAcceptMembers.autoAccept.Set(guildInfo.applyType == 1, false);
    }

    /// <summary>
    /// 길드마크 컨텐츠
    /// </summary>
    private void updateContents_Marks()
    {
      string currentMarkName = Singleton<Account>.instance.guild.guildInfo.guildEmblem;
      // The picker receives the current emblem name and handles its own display.
      guiSelectMark.initialize(currentMarkName);
    }

    /// <summary>
    /// 길드 멤버 컨텐츠 갱신(길드 마스터 전용)
    /// </summary>
    private void updateManagerDelegation(DelegationType delegationType)
    {
      // Stored so the selection and confirmation steps know which action the popup is for.
      currDelegationType = delegationType;

      // 타이틀 및 팝업 오픈
      guiDelegations.rootObject.SetActive(true);
      if (currDelegationType == DelegationType.Manager)
      {
        guiDelegations.title.text = L10n.getText("txt_ui_guild_delegation_manager");
      }
      else if (currDelegationType == DelegationType.SubManager)
      {
        guiDelegations.title.text = L10n.getText("txt_ui_guild_delegation_submanager");
      }

      // 길드 관련 정보(부길마)
      GuildInfo guildInfo = Singleton<Account>.instance.guild.guildInfo;

      // 길드원
      List<GuildMemberInfo> guildMembers = Singleton<Account>.instance.guild.guildMembers;

      // Flipped after each created row; the first row receives true, the next false, and so on.
      bool alternate = false;
      GameObject uiObj = null;
      DialogGuildDelegationListItem uiComponent = null;

      // UI 생성 및 리스트 추가
      for (int i = 0; i < guildMembers.Count; i++)
      {
        var member = guildMembers[i];

        // 길드장 정보는 생성되지 않도록 한다.
        if (guildInfo.master == member.accountId)
        {
          continue;
        }

        uiObj = guiDelegations.gridCtrl.addItem(false);
        uiComponent = uiObj.GetComponent<DialogGuildDelegationListItem>();
        // Each row reports clicks through selectedDelegationTarget; the subscription is removed
        // when the sub-popup closes or after a sub-master change succeeds.
        uiComponent.eventSelectDelegationTarget += selectedDelegationTarget;
        uiComponent.setMemberInfo(guildMembers[i], guildInfo.master, guildInfo.subMaster, !alternate);
        // Tracked so its handler can be removed when the popup closes.
        delegationItems.Add(uiComponent);

        alternate = !alternate;
      }

      // Lays the new rows out before the scroll view is reset.
      guiDelegations.gridCtrl.reposition();

      // 팝업의 내용이 스크롤뷰에 의해 정사각형 UI 팝업 위로 살짝 튀어 나와 있는문제
      guiDelegations.scrollView.ResetPosition();
    }

    /// <summary>
    /// 입력 확인 팝업 호출
    /// </summary>
    private void showConfirmByInputGuildName()
    {
      // Loaded and instantiated only once, as a child of this popup; later dismiss attempts reuse
      // it.
      if (null == inputConfirmPopup)
      {
        var popupPrefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(inputConfirmPopupName);
        var popupObject = NGUITools.AddChild(gameObject, popupPrefab);

        inputConfirmPopup = popupObject.GetComponent<ConfirmByInputNamePopup>();
      }

      if (null != inputConfirmPopup)
      {
        // Shows the guide texts and sets confirmDismissGuild as the callback for the typed name.
        inputConfirmPopup.setPopup(
            L10n.getText("txt_ui_guild_dismiss_input_guild_name")
          , L10n.getText("txt_ui_guild_dismiss_name_guide")
          , L10n.getText("txt_ui_guild_dismiss_confirm_desc")
          , L10n.getText("txt_ui_dismiss")
          , true
          , confirmDismissGuild, null);
      }
    }

    /// <summary>
    /// 실제 해산 전 길드 이름 입력 검증
    /// </summary>
    private void confirmDismissGuild(string value)
    {
      var guildInfo = Singleton<Account>.instance.guild.guildInfo;
      // Dismissal goes ahead only if the typed text equals the guild name under string.Compare,
      // which compares case-sensitively.
      if (0 == string.Compare(guildInfo.guildName, value))
      {
        reqDismissGuild();
      }
      else
      {
        // On a mismatch, closing the message reopens the name input, so the user can try again.
        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_invalid_guild_name"), (MessageBoxAction actionType) => showConfirmByInputGuildName());
      }
    }

    /// <summary>
    /// 길드 마크 변경
    /// </summary>
    private void changeGuildMark(string newMarkName)
    {
      // Checks run in order: valid guild, changed mark, manager rights, enough cash, then
      // confirmation. Any failure returns before the popup opens.
      var local = Singleton<Account>.instance;

      string currentMarkName = local.guild.guildInfo.guildEmblem;

      if (!local.guild.isValid) return;
      
      // Picking the current emblem again does nothing.
      if (string.Compare(newMarkName, currentMarkName) == 0)
      {
        return;
      }

      // Only the guild manager may change the mark; others get a message.
      if (!local.isGuildManager)
      {
        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_manager_only"));
        return;
      }

      // Cost comes from the property table and is always paid in cash.
      uint cost = PropertyTable.getUint32("cost.guild.change.mark.cash");
      PaymentMethod payment = PaymentMethod.Cash;

      // Shows the not-enough-cash message for the payment method and stops.
      if (!local.hasEnoughCash(cost))
      {
        local.notEnoughPaymentMessage(payment);
        return;
      }

      if (null == confirmChangeMarkPopup)
      {
        // Created only on the first mark change that passes the checks, and parented under this
        // popup.
        GameObject popupObj = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(confirmChangeMarkPopupName);

        var newPopupObj = NGUITools.AddChild(gameObject, popupObj);
        confirmChangeMarkPopup = newPopupObj.GetComponent<ConfirmChangeGuildMarkPopup>();
      }

      if (null != confirmChangeMarkPopup)
      {
        // The confirm callback captures the new mark name and cost and passes them on to
        // reqChangeGuildMark.
        confirmChangeMarkPopup.setPopup(currentMarkName, newMarkName, payment, cost, () =>
        {
          reqChangeGuildMark(newMarkName, cost);
        });
      }
    }

    /// <summary>
    /// set edit mode
    /// updateGuildInfo()와 혼용
    /// </summary>
    private void setDisableEditMode()
    {
      // Does nothing outside edit mode. Otherwise it leaves edit mode and redraws the stored text,
      // so unsaved input is not shown.
      if (editMode)
      {
        editMode = !editMode;

        // Restores the edit button caption and hides the input before updateGuildInfo refills the
        // read-only text.
        setEditMode(editMode);
        updateGuildInfo();
      }
    }

    /// <summary>
    /// setEditMode
    /// </summary>
    /// <param name="setEdit"></param>
    private void setEditMode(bool setEdit)
    {
      // Entering edit mode loads the stored text of the active sub tab into the input.
      if (setEdit)
      {
        GuildInfo guildInfo = Singleton<Account>.instance.guild.guildInfo;
        switch (subTabType)
        {
          case SubTabType.OffcialNotice:
            // 48 characters for the notice, matching the length check in gevEditContents.
            guiGuildInfo.editInput.characterLimit = 48;
            guiGuildInfo.editInput.value = guildInfo.notice;
            break;

          case SubTabType.GuildIntroduction:
            // 24 characters for the introduction, matching the length check in gevEditContents.
            guiGuildInfo.editInput.characterLimit = 24;
            guiGuildInfo.editInput.value = guildInfo.introduction;
            break;
        }
        // The edit button becomes the confirm button while editing.
        guiGuildInfo.editButtonName.text = L10n.getText("txt_ui_ok");
      }
      else
      {
        guiGuildInfo.editButtonName.text = L10n.getText("txt_ui_edit");
      }

      // Exactly one of the label and the input is visible at a time.
      guiGuildInfo.guildInfoContents.gameObject.SetActive(!setEdit);
      guiGuildInfo.editInput.gameObject.SetActive(setEdit);
    }

    /// <summary>
    /// Resv : 내 길드 정보 갱신 요청
    /// </summary>
    public void reqGetMyGuildInfo()
    {
      // Fetches when the account reports stale guild data and redraws in the callback; otherwise
      // it redraws from the cached data at once.
      if (Singleton<Account>.instance.shouldUpdateGuildInfo())
      {
        Singleton<Account>.instance.reqGetMyGuildInfo(updateContents_MyGuildInfo, true);
      }
      else
      {
        updateContents_MyGuildInfo();
      }
    }

    /// <summary>
    /// 가입 신청 사용자 리스트 요청
    /// </summary>
    public void reqGetRequestedJoinList()
    {
      var account = Singleton<Account>.instance;
      var requestUserList = account.joinRequestUserList;
      // A null cached list always leads to a fetch.
      if (null != requestUserList)
      {
        // 돌아오자 마자 또 패킷 보냈는데, 서버 반응이 늦을 우려가 있어서 일정 시간 쿨타임을 둠.
        var span = TimeManager.serverTime - requestUpdateTime;
        // For example, with a term of 1 and a fetch 30 seconds ago, the span is 0.5 minutes, which
        // is below 1, so the cache is redrawn. After OnEnable, MinValue makes the span huge, so
        // the list is fetched.
        if (requestUserUpdateTerm > span.TotalMinutes)
        {
          updateContents_JoinRequestUserList();
          return;
        }
      }

      // The timestamp is updated only in the completion callback, so only a completed fetch starts
      // the cooldown.
      account.reqGetRequestJoinUserList(() =>
      {
        requestUpdateTime = TimeManager.serverTime;
        updateContents_JoinRequestUserList();
      });
    }

    /// <summary>
    /// 유저 정보 요청
    /// </summary>
    public void reqShowAvatarInfo(ulong avatarId)
    {
      // On success, opens the user info dialog with the returned data; on failure, hands the
      // result and retry callback to the session manager.
      MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          MonoSingleton<DialogMenuManager>.instance.openUserInfo(v);
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 멤버 추방
    /// </summary>
    /// <param name="id">AccountId</param>
    public void reqDeportGuildMember(ulong id)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // Removes the member on the server; the local list changes only after an OK result.
      MonoSingleton<SessionManager>.instance.banishGuild(account.id, guild.guildId, id, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          // Updates the local cache first, so the redraw below no longer shows the removed member.
          account.removeFromGuildMember(id);
          // Posts a deport history entry carrying the removed account id as text.
          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.Deport, guild.guildId, id.ToString());
          // Redraws whichever main tab is active.
          updateContents();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 멤버 가입 승인
    /// </summary>
    /// <param name="memberInfo">가입 신청 멤버 정보</param>
    public void reqAcceptToGuildMember(GuildMemberInfo memberInfo)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // The server reply v holds the new member's info, which is added locally and used for the
      // join history message.
      MonoSingleton<SessionManager>.instance.acceptGuild(account.id, guild.guildId, memberInfo.accountId, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          account.addToGuildMember(v);
          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.Join, guild.guildId, v.accountId.ToString());
          updateContents();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 멤버 가입 거절
    /// </summary>
    /// <param name="id">AccountId</param>
    public void reqRefuseToGuildMember(ulong id)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // On success, the request is removed from the local list, so the redraw drops that row.
      MonoSingleton<SessionManager>.instance.refuseGuild(account.id, guild.guildId, id, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          account.removeFromRequestUserList(id);
          updateContents();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 마크 변경
    /// 컨텐츠 테이블로 요청처리함.
    /// </summary>
    public void reqChangeGuildMark(string newMarkName, uint cost)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // The cash cost is applied locally only after the server accepts the new emblem.
      MonoSingleton<SessionManager>.instance.changeEmblem(account.id, guild.guildId, newMarkName, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          // Records the cash spent locally, using the cost captured when the change was confirmed.
          MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, cost);
          // Updates the cached emblem, so later picks compare against the new mark.
          account.guild.setGuildMark(newMarkName);
          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.ChangeEmblem, guild.guildId, newMarkName);
          updateContents();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드장 위임 요청(Resv)
    /// 위임할 유저계정 아이디와 닉네임을 받아, 위임생성
    /// </summary>
    /// <param name="id">account id</param>
    /// <param name="nickName">nickname</param>
    public void reqDelegationMaster(ulong id, string nickName)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // Passes the master role to the given account; nickName is used only for the local guild
      // update.
      MonoSingleton<SessionManager>.instance.delegateMaster(account.id, guild.guildId, id, (r, v, retryCallback) => 
      {
        if (SessionManager.isOK(r))
        {
          // Only the Manager mode charges the delegation cost, read again from the property table.
          if (DelegationType.Manager == currDelegationType)
          {
            uint cost = PropertyTable.getUint32("cost.guild.delegation.manager.cash");
            MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, cost);
          }

          guild.delegateGuildManager(currDelegationType, id, nickName);

          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.AppointManager, guild.guildId, id.ToString());

          // Closes the whole popup after the master role has been passed on.
          gevClose();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 부길마 위임 요청(Resv)
    /// 위임시킬 유저계정 아이디를 받아 부길드장 위임
    /// </summary>
    public void reqDelegationSubMaster(ulong id)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // The fourth argument is 1 when appointing; dismissal sends 0 with the same call.
      MonoSingleton<SessionManager>.instance.delegateSubMaster(account.id, guild.guildId, id, 1, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          guild.delegateGuildManager(currDelegationType, id, string.Empty);

          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.AppointSubManager, guild.guildId, id.ToString());

          // Removes row handlers before hiding the sub-popup and clearing the list, as in
          // gevCloseDelegationPoup.
          for (int i = 0; i < delegationItems.Count; i++)
          {
            delegationItems[i].eventSelectDelegationTarget -= selectedDelegationTarget;
          }

          guiDelegations.rootObject.SetActive(false);
          delegationItems.Clear();

          // Redraws the active tab so the member list shows the new sub master.
          updateContents();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 부길마 해임 요청(Resv)
    /// </summary>
    public void reqDismissalSubManager(ulong id)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // Uses the same session call as appointment with 0 as the fourth argument.
      MonoSingleton<SessionManager>.instance.delegateSubMaster(account.id, guild.guildId, id, 0, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          // Clears the sub master locally for the current delegation mode.
          guild.dismissalGuildManager(currDelegationType);

          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.ReleaseSubManager, guild.guildId, id.ToString());

          for (int i = 0; i < delegationItems.Count; i++)
          {
            delegationItems[i].eventSelectDelegationTarget -= selectedDelegationTarget;
          }

          // UI 일부  꺼줌
          guiDelegations.rootObject.SetActive(false);
          delegationItems.Clear();

          // Redraws the active tab so the former sub master's row is updated.
          updateContents();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 해산 요청
    /// </summary>
    public void reqDismissGuild()
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // On success, leaves the guild chat, clears local guild data, updates the square, clears the
      // saved last guild, then tells the user.
      MonoSingleton<SessionManager>.instance.disbandGuild(account.id, guild.guildId, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          // 채팅 채널 끊어줌
          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.Dissolution, guild.guildId, "Dissolution");
          // Leaves the guild chat channel after posting the dissolution message.
          MonoSingleton<ChatManager>.instance.leaveGuildChannel();

          // 길드정보 초기화
          account.resetGuild();

          // 스퀘어 정보 갱신
          if (MonoSingleton<SquareManager>.hasInstance())
          {
            // Only when a square manager exists, the local player's guild display is set to empty
            // strings.
            MonoSingleton<SquareManager>.instance.setForceLocalPlayerGuildInfo(string.Empty, string.Empty);
          }

          // 마지막 가입 길드 정보 갱신
          AccountSettingManager settingManager = Singleton<AccountSettingManager>.instance;
          {
            // Saved last guild is cleared to id 0 and an empty name, then written with save(true).
            settingManager.setting.lastGuildId = 0;
            settingManager.setting.lastGuildName = string.Empty;

            settingManager.save(true);
          }

          // Only a Yes answer hides this popup and opens the guild establish dialog.
          MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_dissmissed"), actionType =>
          {
            if (actionType == MessageBoxAction.Yes)
            {
              this.gameObject.SetActive(false);
              MonoSingleton<DialogMenuManager>.instance.openGuildEstablish(true);
            }
          });
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }


    /// <summary>
    /// 길드 공지 변경
    /// </summary>
    public void reqChangeNotice(string newNotice)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // The cached notice is replaced only after the server accepts it, then the panel is redrawn.
      MonoSingleton<SessionManager>.instance.changeNotice(account.id, guild.guildId, newNotice, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          guild.changeNotice(newNotice);
          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.ChangeNotice, guild.guildId, newNotice);
          updateGuildInfo();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 소갯말 변경
    /// </summary>
    public void reqChangeIntroduction(string newIntroduction)
    {
      var account = Singleton<Account>.instance;
      var guild = account.guild;

      // Same flow as the notice, for the introduction text.
      MonoSingleton<SessionManager>.instance.changeIntroduction(account.id, guild.guildId, newIntroduction, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          guild.changeIntroduction(newIntroduction);
          MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.ChangeIntroduction, guild.guildId, newIntroduction);
          updateGuildInfo();
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// 길드 자동승인 변경
    /// </summary>
    public void reqToggleAutoAccept(byte currType)
    {
      var account = Singleton<Account>.instance;

      // currType is the new apply type; the local value and the checkbox change only on an OK
      // result.
      MonoSingleton<SessionManager>.instance.changeApplyType(account.id, account.guild.guildId, currType, (r, v, retryCallback) =>
      {
        if (SessionManager.isOK(r))
        {
          account.guild.setAcceptType(currType);
          // Syncs the checkbox without notifying listeners, so no new request is sent.
          guiAcceptMembers.autoAccept.Set(1 == currType, false);
        }
        else
        {
          MonoSingleton<SessionManager>.instance.requestErrorAction(r, retryCallback);
        }
      });
    }

    /// <summary>
    /// Editor : Popup Closing
    /// </summary>
    public void gevClose()
    {
      // Listeners are told before the object is deactivated.
      eventClosePopup();
      gameObject.SetActive(false);
    }

    /// <summary>
    /// Editor : Tab Button Event (Guild Member)
    /// </summary>
    public void gevTabGuildMember()
    {
      // Leaves edit mode first. Pressing the tab that is already active does not redraw or fetch.
      setDisableEditMode();

      if (MainTabType.GuildMember != mainTabType)
      {
        mainTabType = MainTabType.GuildMember;
        updateContents();
      }
    }

    /// <summary>
    /// Editor : Tab Button Event (Accept Join)
    /// </summary>
    public void gevTabAcceptMember()
    {
      setDisableEditMode();

      if (MainTabType.AcceptMember != mainTabType)
      {
        mainTabType = MainTabType.AcceptMember;

        // Entering the request tab always resets the list to newest first and flips the sort icon
        // to match.
        acceptJoinShowAccessOrder = true;
        guiAcceptMembers.sortOrder.flip = acceptJoinShowAccessOrder ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
        updateContents();
      }
    }

    /// <summary>
    /// Editor : Tab Button Event (Change Mark)
    /// </summary>
    public void gevTabGuildMark()
    {
      setDisableEditMode();

      if (MainTabType.GuildMark != mainTabType)
      {
        mainTabType = MainTabType.GuildMark;
        updateContents();
      }
    }

    /// <summary>
    /// Editor : Sub Tab Button Event (Announce Message)
    /// </summary>
    public void gevSubTabNotice()
    {
      // Leaves edit mode even when the notice tab is already active, discarding unsaved input.
      setDisableEditMode();

      if (SubTabType.OffcialNotice != subTabType)
      {
        subTabType = SubTabType.OffcialNotice;
        updateGuildInfo();
      }
    }

    /// <summary>
    /// Editor : Sub Tab Button Event (Description Guild Info)
    /// </summary>
    public void gevSubTabIntroduction()
    {
      // Leaves edit mode even when the introduction tab is already active, discarding unsaved
      // input.
      setDisableEditMode();

      if (SubTabType.GuildIntroduction != subTabType)
      {
        subTabType = SubTabType.GuildIntroduction;
        updateGuildInfo();
      }
    }

    /// <summary>
    /// Editor : Edit Button Event (office notice, description)
    /// </summary>
    public void gevEditContents()
    {
      // One button both enters and leaves edit mode. Entering loads the stored text; leaving
      // checks the input and sends it.
      editMode = !editMode;
      setEditMode(editMode);

      // 금지 단어 확인
      if (!editMode)
      {
        // Leaving edit mode compares the input with the stored value, so unchanged text sends
        // nothing.
        Guild guild = Singleton<Account>.instance.guild;

        switch (subTabType)
        {
          case SubTabType.OffcialNotice:
            string noticeValue = guiGuildInfo.editInput.value;

            if (noticeValue.CompareTo(guild.guildInfo.notice) != 0)
            {
              // For example, a 50-character notice is over the 48 limit: a message is shown and
              // nothing is sent. Edit mode has already been left at that point.
              if (noticeValue.Length > 48)
              {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_guild_notice_guide"));
                return;
              }

              // Text with a prohibited word is rejected before any request is made.
              if (ProhibitedWordTable.isContainProhibitedWord(noticeValue))
              {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_prohibited"));
                return;
              }

              // The sent text becomes the stored notice only after the server replies OK.
              reqChangeNotice(guiGuildInfo.editInput.value);
            }
            break;

          case SubTabType.GuildIntroduction:
            string introductionValue = guiGuildInfo.editInput.value;

            if (introductionValue.CompareTo(guild.guildInfo.introduction) != 0)
            {
              // Introductions over 24 characters are rejected with their own guide message.
              if (introductionValue.Length > 24)
              {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_guild_introduction_guide"));
                return;
              }
              // Same prohibited word check as for the notice.
              if (ProhibitedWordTable.isContainProhibitedWord(introductionValue))
              {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_prohibited"));
                return;
              }

              // Sends the edited introduction only after the length and word checks pass.
              reqChangeIntroduction(guiGuildInfo.editInput.value);
            }
            break;
        }
      }
    }

    /// <summary>
    /// 길드장 위임 이벤트
    /// </summary>
    public void gevDelegateMainManager()
    {
      setDisableEditMode();

      // Cleared so a target from an earlier popup cannot be confirmed.
      delegationTarget = null;

      var account = Singleton<Account>.instance;
      // Only the guild manager can open the delegation popup; others get a message.
      if (!account.isGuildManager)
      {
        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_manager_only"));
        return;
      }

      // Opens the sub-popup in master transfer mode.
      updateManagerDelegation(DelegationType.Manager);
    }

    /// <summary>
    /// 부길마 위임 또는 해임
    /// </summary>
    public void gevDelegateSubManager()
    {
      setDisableEditMode();

      // Cleared so a target from an earlier popup cannot be confirmed.
      delegationTarget = null;

      var account = Singleton<Account>.instance;
      if (!account.isGuildManager)
      {
        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_manager_only"));
        return;
      }

      // Opens the same sub-popup in sub master mode; appointment or dismissal is decided by which
      // member is picked.
      updateManagerDelegation(DelegationType.SubManager);
    }

    /// <summary>
    /// button for confirm dismiss guild 
    /// 확인 팝업 호출
    /// </summary>
    public void gevDismissGuild()
    {
      setDisableEditMode();

      var account = Singleton<Account>.instance;
      // Dismissal is limited to the guild manager.
      if (!account.isGuildManager)
      {
        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_manager_only"));
        return;
      }

      // Two steps: a Yes/No warning, then the typed guild name, before the disband request is
      // sent.
      MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_guild_warning_dismiss"), clickType =>
      {
        if (clickType == MessageBoxAction.Yes)
        {
          showConfirmByInputGuildName();
        }
      });
    }

    /// <summary>
    /// Editor : 가입 승인 자동 승인 승락/거절
    /// </summary>
    public void gevToggleAutoAccept()
    {
      var guildInfo = Singleton<Account>.instance.guild.guildInfo;

      // Flips the apply type: 0 becomes 1 and any other value becomes 0, e.g. 1 becomes 0.
      var applyType = (byte)(0 == guildInfo.applyType ? 1 : 0);
      // The stored apply type and the checkbox change only after the server replies OK.
      reqToggleAutoAccept(applyType);
    }

    /// <summary>
    /// Editor : 가입 신청 오름/내림 순
    /// </summary>
    public void gevToggleSortOrder()
    {
      // Reverses the order and rebuilds the list from the cached data, without a server call.
      acceptJoinShowAccessOrder = !acceptJoinShowAccessOrder;
      guiAcceptMembers.sortOrder.flip = acceptJoinShowAccessOrder ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;

      updateContents_JoinRequestUserList();
    }

    /// <summary>
    /// 위임 또는 해임 팝업창 종료
    /// </summary>
    public void gevCloseDelegationPoup()
    {
      // Hides the sub-popup and removes the row handlers, so hidden rows stop calling into this
      // popup.
      guiDelegations.rootObject.SetActive(false);

      for (int i = 0; i < delegationItems.Count; i++)
      {
        delegationItems[i].eventSelectDelegationTarget -= selectedDelegationTarget;
      }

      delegationItems.Clear();
    }

    /// <summary>
    /// 위임 또는 해임 결정
    /// </summary>
    public void gevConfirmDelegation()
    {
      // Confirming without a picked member does nothing.
      if (null == delegationTarget)
      {
        return;
      }

      PaymentMethod payment = PaymentMethod.Cash;
      // The cash cost is read for both modes but used only in the Manager branch's payment box.
      uint cost = PropertyTable.getUint32("cost.guild.delegation.manager.cash");
      string titleText = string.Empty;
      string bodyStr = string.Empty;

      // 승계
      if (DelegationType.Manager == currDelegationType)
      {
        titleText = L10n.getText("txt_ui_guild_delegation_manager");
        // The message is filled with the target's nickname and the cost as a formatted integer.
        bodyStr = string.Format(L10n.getText("txt_msg_guild_delegation_manager"), delegationTarget.nickname, L10n.toIntString<int>((int)cost));

        // Only a PurchaseOk answer sends the transfer request; the cost is charged locally in the
        // request's success callback.
        MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(payment, cost, titleText, bodyStr, clickType =>
        {
          if (clickType == PaymentMessageBoxAction.PurchaseOk)
          {
            // The callback reads delegationTarget when it runs, not when the box was opened.
            reqDelegationMaster(delegationTarget.accountId, delegationTarget.nickname);
          }
        });
      }
      // 해임 또는 부길마 선임
      else if (DelegationType.SubManager == currDelegationType)
      {
        GuildInfo guildInfo = Singleton<Account>.instance.guild.guildInfo;
        // 해임
        if (guildInfo.subMaster == delegationTarget.accountId)
        {
          // Sets the button caption again for dismissal before asking for confirmation.
          guiDelegations.buttonLabel.text = L10n.getText("txt_ui_dissmisal");
          bodyStr = string.Format(L10n.getText("txt_msg_guild_dismissal_submanager"), delegationTarget.nickname);
          MonoSingleton<CommonMessageBox>.instance.showYesNo(bodyStr, clickType =>
          {
            if (clickType == MessageBoxAction.Yes)
            {
              // Dismissal is sent only after Yes.
              reqDismissalSubManager(delegationTarget.accountId);
            }
          });
        }
        else
        {
          // Sets the button caption to appoint before asking for confirmation.
          guiDelegations.buttonLabel.text = L10n.getText("txt_ui_appointment");
          bodyStr = string.Format(L10n.getText("txt_msg_guild_delegation_submanager"), delegationTarget.nickname);
          MonoSingleton<CommonMessageBox>.instance.showYesNo(bodyStr, clickType =>
          {
            if (clickType == MessageBoxAction.Yes)
            {
              // Appointment is sent only after Yes, for the picked member's account id.
              reqDelegationSubMaster(delegationTarget.accountId);
            }
          });
        }
      }
    }
  }
}
