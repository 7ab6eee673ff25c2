/*
 * Runs the PvP arena dialog: three tab pages (match setup, league ranking, higher ranking), the
 * ticket refill countdown, reward claiming and match requests through MatchingManager. When
 * online, opening the dialog first requests the player's own rank; showCalledByOpenDialogMenu then
 * selects the Match tab, may show the weekly league result popup, and fetches the rank list
 * followed by the top rank list. Activation attaches the matching handlers and connects.
 * Deactivation remembers the current tab, hides the popups, stops the countdown and disconnects. A
 * match goes from the inventory check to a ticket check or ticket purchase, then reqPvPMatch_v1,
 * which shows the progress box and sends the start request. ackPvPMatch closes the box and logs
 * into the multiplayer room. The pageType field is shared by every redraw path, and changeTab only
 * redraws when its value changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Rs2.Protocol;
using Rs2.Multi;

namespace Rs2
{
/// <summary>
/// PVP Dialog class.
/// </summary>
public class DialogPVP : DialogBase
{
	/// <summary>
	/// The numeric values of Match, Rank and HigherRank are compared with tab indexes in
	/// initTabPages, so their order must follow guiBaseLinker.tabs. Boundary means no page:
	/// updateContents draws nothing for it.
	/// </summary>
	public enum PvPTabType
	{
		Match,
		Rank,
		HigherRank,
		Boundary,
	}

    [SerializeField]
    private GUIPvPBase       guiBaseLinker;
    [SerializeField]
    private GUIPvPMatchPage  guiLinkMatch;
    [SerializeField]
    private GUIPvPRankPage   guiLinkRank;
    [SerializeField]
    private GUIHigherRankPage guiLinkHigher;

    [SerializeField]
    private string rewardListPrefab;
    [SerializeField]
    private string rewardListPrefab_old;
	[SerializeField]
	private string rewardPopupPrefab;
	[SerializeField]
	private string leaguePopupPrefab;

	[SerializeField]
	private GameObject[] enablePetContent;
	[SerializeField]
	private GameObject petCautionAP;



    // A new dialog shows no page yet, as a closed one (so the first changeTab(Match) draws it).
    private PvPTabType               pageType = PvPTabType.Boundary;
	/// <summary>
	/// Holds the tab that was showing when the dialog was deactivated. onActivateDialogMenu
	/// restores it and then resets it to Boundary, which means there is nothing to restore.
	/// </summary>
	private PvPTabType               deactivatePageType = PvPTabType.Boundary;

	/// <summary>
	/// Filled by ackPvPRank and accPvPTopRankList. While they are still null, updateRankListItems
	/// adds no rows.
	/// </summary>
	private List<PvPRank>            _rankingList;
	private List<PvPRank>            _higherRankingList;

    /// <summary>
    /// Handle of the running updateParticipationCount coroutine. It is kept so a restart or a
    /// deactivation can stop it, which leaves at most one countdown writing the label.
    /// </summary>
    private Coroutine                _ticketCoroutine;

	/// <summary>
	/// These popups are created lazily by gevShowRewardList and afterwards only shown or hidden;
	/// there is one per league version.
	/// </summary>
	private PvPRewardListPopup rewardListPopup;
	private PvPRewardListPopup rewardListPopupOld;

    /// <summary>
    /// Non-null from showMatchingProgressBox(true) until showMatchingProgressBox(false) closes it.
    /// </summary>
    private PvPMatcher pvpMatcher;

	/// <summary>
	/// Layout positions captured once, so later redraws reset to them instead of to positions that
	/// were already moved.
	/// </summary>
	private float higherDefaultScrollY;
	private Vector3 defaultRankLocalPos;

	private void Awake()
	{
		// This must run before any page update moves these transforms, otherwise the stored
		// defaults would include those offsets.
		higherDefaultScrollY = guiLinkHigher.scrollView.transform.localPosition.y;
		defaultRankLocalPos = guiLinkRank.rankRoot.transform.localPosition;

		// The pet content list is optional; when it is not assigned, only the scroll and position
		// defaults are captured.
		if (enablePetContent == null)
			return;

		for (int i = 0; i < enablePetContent.Length; ++i)
		{
			enablePetContent[i].SetActive(PropertyTable.enablePetContent);
		}
	}


	/// <summary>
	/// Online, the tab switch and the league popup wait until the rank reply arrives, in
	/// showCalledByOpenDialogMenu. Offline, the Match page is drawn immediately from local data.
	/// </summary>
	public override void openDialogMenu(bool isOverwritePrevMenu)
	{
		base.openDialogMenu(isOverwritePrevMenu);

		// Syncs the tab toggles with the current pageType before any data arrives; right after a
		// close that value is Boundary.
		initTabPages();

		if (MonoSingleton<GameManager>.instance.isOnline)
		{
			Singleton<Account>.instance.reqMyPvPRank(showCalledByOpenDialogMenu, false);
			return;
		}

		changeTab(PvPTabType.Match);

		// The league result popup is held back while a TutorialManager exists and the arena
		// tutorial has not been played. showCalledByOpenDialogMenu applies the same rule on the
		// online path.
		if (MonoSingleton<TutorialManager>.hasInstance() == true && Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.arena) == false)
			return;
			
		tryToShowLeagueResult();
	}

	/// <summary>
	/// Resets both page fields so the next open starts from Boundary; otherwise changeTab(Match)
	/// could match the old value and skip the redraw.
	/// </summary>
	public override void closeDialogMenu()
	{
		pageType = PvPTabType.Boundary;
		deactivatePageType = PvPTabType.Boundary;

		base.closeDialogMenu();
	}

	/// <summary>
	/// Restores a remembered tab and reopens the arena help page on every activation until the
	/// tutorial is marked as played. It then reconnects the matching handlers, because deactivation
	/// resets them.
	/// </summary>
	public override void onActivateDialogMenu()
	{
		base.onActivateDialogMenu();

		init(L10n.getText("txt_ui_pvp"), this.gameObject);

		if (deactivatePageType != PvPTabType.Boundary)
		{
			changeTab(deactivatePageType);
			deactivatePageType = PvPTabType.Boundary;
		}

		if (Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.arena) == false)
			openHelpPage(TutorialCategory.arena);

		connect();

		updatePetCautionAPFlag();
	}

	/// <summary>
	/// Takes the page down while other menus cover the dialog and restores it on activation.
	/// </summary>
	public override void onDeactivateDialogMenu()
	{
		base.onDeactivateDialogMenu();

		// pageType is saved before changeTab(Boundary) overwrites it; reversing these two lines
		// would lose the tab to restore.
		deactivatePageType = pageType;
		changeTab(PvPTabType.Boundary);

		if (rewardListPopup != null)
		{
			rewardListPopup.gameObject.SetActive(false);
		}
		if (rewardListPopupOld != null)
		{
			rewardListPopupOld.gameObject.SetActive(false);
		}

		// Stops the countdown so it does not keep updating the label or adding tickets while the
		// dialog is inactive.
		if (_ticketCoroutine != null)
		{
			StopCoroutine(_ticketCoroutine);
			_ticketCoroutine = null;
		}

        disconnect();
	}


    /// <summary>
    /// After the base class restores the party, both supporter slots on the Match page are redrawn
    /// from the Account supporters.
    /// </summary>
    public override void revertPartyInfo()
    {
        base.revertPartyInfo();

        updateSupporter(guiLinkMatch.dlgSupporters[0], NormalPartySlot.Main, Singleton<Account>.instance.mainSupporter);
        updateSupporter(guiLinkMatch.dlgSupporters[1], NormalPartySlot.Sub,  Singleton<Account>.instance.subSupporter);
    }

    /// <summary>
    /// When return the game In-Game after open this dialog In-Game.
    /// </summary>
    public static void refresh(bool isRewardApplied)
    {
        // Finds any DialogPVP in the scene and returns quietly when none exists.
        DialogPVP pvpDialog = GameObject.FindObjectOfType<DialogPVP>();

        if (pvpDialog == null)
            return;

        // If the reward is already applied, the page is redrawn from current data. Otherwise the
        // player's rank is fetched first and updateContents runs as the reply callback. Both paths
        // call updateContents directly, which bypasses the changeTab equality check.
        if (isRewardApplied == true)
        {
            pvpDialog.updateContents();
            return;
        }

        Singleton<Account>.instance.reqMyPvPRank(pvpDialog.updateContents, true);
    }


    /// <summary>
    /// Tab i is switched on only when i equals the numeric value of pageType, so every other tab is
    /// switched off.
    /// </summary>
    private void initTabPages()
    {
        for (int i = 0; i < guiBaseLinker.tabs.Length; ++i)
        {
            guiBaseLinker.tabs[i].Set((i == (int)pageType), true);
        }
    }

    /// <summary>
    /// Does nothing when the target is already the current page, so callers that must force a
    /// redraw call updateContents instead.
    /// </summary>
    private void changeTab(PvPTabType target)
    {
        if (pageType == target)
            return;

        pageType = target;
        updateContents();
    }

    /// <summary>
    /// Refresh all dialog contents.
    /// </summary>
    private void updateContents()
    {
        base.uiUpdate();

        initTabPages();

        switch (pageType)
        {
        case PvPTabType.Match:      updateMatchPage();      break;
        case PvPTabType.Rank:       updateRankPage();       break;
        case PvPTabType.HigherRank: updateHigherRankPage(); break;
        }
    }

    /// <summary>
    /// Update match page.
    /// </summary>
    private void updateMatchPage()
    {
        // party및 auto-skill 정보.
        {
            uint priceAutoSkill = PropertyTable.autoSkillCost;
            guiLinkMatch.priceAutoSkill.text = priceAutoSkill.ToString();
            guiLinkMatch.autoSkillToggle.Set(isUseAutoSkill(AutoValueType.PvP) && enoughGold(priceAutoSkill), true);

			updateSupporter(guiLinkMatch.dlgSupporters[0], NormalPartySlot.Main, Singleton<Account>.instance.mainSupporter);
			updateSupporter(guiLinkMatch.dlgSupporters[1], NormalPartySlot.Sub,  Singleton<Account>.instance.subSupporter);

            guiLinkMatch.guiMyInfo.updateContents();
            startUpdatParticipationCount();
        }

    }
    
    


    /// <summary>
    /// Any running countdown is stopped before a new one starts, so two coroutines never write the
    /// same label.
    /// </summary>
    private void startUpdatParticipationCount()
    {
        if (_ticketCoroutine != null)
        {
            StopCoroutine(_ticketCoroutine);
            _ticketCoroutine = null;
        }

        _ticketCoroutine = StartCoroutine(updateParticipationCount());
    }

    /// <summary>
    /// Reads pvpRankInfo once and then refreshes the "count/max (mm:ss)" label every second. When
    /// the refill time has passed, the method adds one ticket locally and stops once the maximum is
    /// reached.
    /// </summary>
    private IEnumerator updateParticipationCount()
    {
        var myInfo = Singleton<Account>.instance.pvpRankInfo;

        UILabel participationCountLabel = guiLinkMatch.guiMyInfo.joinCount;
        int totalCount = myInfo.ticket;

        // Only exactly the maximum ends the coroutine early and shows the plain "count/max" text.
        if (totalCount == Common.MAX_PVP_TICKET_COUNT)
        {
            participationCountLabel.text = string.Format("{0}/{1}", totalCount, Common.MAX_PVP_TICKET_COUNT);
            _ticketCoroutine = null;
            yield break;
        }

        WaitForSeconds wait = new WaitForSeconds(1f);

        while (true)
        {
            TimeSpan timeCount = Singleton<Account>.instance.getRestTimeTicketUpdate();

            // A DateTime.MinValue update time means no refill is pending, so a non-positive
            // remaining time alone does not grant a ticket.
            if (timeCount.TotalMilliseconds <= 0 && myInfo.ticketUpdateTimeUTC != DateTime.MinValue)
            {
                // Moves the refill timestamp to the current server time and adds one ticket on the
                // client without a server request.
                myInfo.ticketUpdateTimeUTC = TimeManager.serverTimeUTC;
                myInfo.setTicket(myInfo.ticket + 1);
                totalCount = myInfo.ticket;

                if (totalCount >= Common.MAX_PVP_TICKET_COUNT)
                {
                    participationCountLabel.text = string.Format("{0}/{1}", totalCount, Common.MAX_PVP_TICKET_COUNT);
                    break;
                }
            }

            // Only the Minutes and Seconds components are shown, so a remaining time of 1h 02m 05s
            // is displayed as 02:05.
            participationCountLabel.text = string.Format("{0}/{1} ({2:D2}:{3:D2})", totalCount, Common.MAX_PVP_TICKET_COUNT, timeCount.Minutes, timeCount.Seconds);

            yield return wait;
        }

        // Reached only through the break at the maximum count; the handle is cleared so a later
        // restart does not stop a finished coroutine.
        _ticketCoroutine = null;
    }

    /// <summary>
    /// 보가 지정 유무에 따른 파티원 정보 갱신.
    /// </summary>
    /// <param name="dlgSupporter">갱신 대상 dialog.</param>
    /// <param name="slot">슬롯.</param>
    /// <param name="supporterData">보가 data.</param>
    private void updateSupporter(DialogMainSupporter dlgSupporter, NormalPartySlot slot, Supporter supporterData)
    {
        if (supporterData == null)
        {
            dlgSupporter.gameObject.SetActive(false);
            return;
        }

        dlgSupporter.gameObject.SetActive(true);

        dlgSupporter.regist(slot, supporterData.dataCode);
        dlgSupporter.update(supporterData, true);
    }

    /// <summary>
    /// Update ranking items.
    /// </summary>
    private void updateRankListItems(List<PvPRank> rankList, GridController gridCtrl, UIScrollView scrollView, bool isHigher)
    {
        uint          prevCount = 0u;
        PvPRank       rankInfo  = null;
        int           i;
        GameObject    item;
        DialogPVPItem controller;

        for (i = 0; rankList != null && i < rankList.Count; i++)
        {
            rankInfo = rankList[i];
            item     = gridCtrl.addItem(false);
            controller = item.GetComponent<DialogPVPItem>();
            if (null != controller)
            {
                if (prevCount != rankInfo.score)
                {
                    prevCount = rankInfo.score;
                }

                controller.setData(rankInfo, isHigher);
            }
        }

        gridCtrl.reposition();
        scrollView.ResetPosition();

        SaveScrollAmount saveScroll = scrollView.GetComponent<SaveScrollAmount>();
        if (null != saveScroll)
        {
            saveScroll.applySavedScrollAmount(true);
        }
    }

    /// <summary>
    /// update ranking page.
    /// </summary>
    private void updateRankPage()
    {
        // In the new league layout, the arrow and text predict the league change from rank and
        // total. Rank 0 means unranked and shows Down unless the league is Bronze. GrandMaster
        // drops when rank > floor(total*0.5), and Bronze rises when rank <= floor(total*0.5).
        // Other leagues rise at rank <= floor(total*0.3), drop at rank > floor(total*0.7), and
        // otherwise stay.
        PvPMyInfo myInfo = Singleton<Account>.instance.pvpRankInfo;
        string moveResult;
        string textKey;
        PvPGrades grade;

		// The new league layout applies when the configured threshold version is at or below the
		// current PvP limited-contents version. gevShowRewardList uses the same test, and
		// reqGetPvPReward uses it reversed.
		if (PropertyTable.limitContentPvPNewVersion <= MonoSingleton<GameManager>.instance.getLimitedContentsVersion(LimitedContentsType.PvP))
		{
			guiLinkRank.leagueUpRoot.SetActive(true);

			moveResult = "Stay";
			textKey = "txt_ui_pvp_league_remaining";
			grade = (PvPGrades)(int)myInfo.league;

			if (myInfo.rank == 0)
			{
				if (grade != PvPGrades.Bronze)
				{
					moveResult = "Down";
					textKey = "txt_ui_pvp_league_down";
				}
			}
			else if (grade == PvPGrades.GrandMaster)
			{
				if ((int)myInfo.rank > Mathf.FloorToInt(myInfo.total * 0.5f))
				{
					moveResult = "Down";
					textKey = "txt_ui_pvp_league_down";
				}
			}
			else if (grade == PvPGrades.Bronze)
			{
				if ((int)myInfo.rank <= Mathf.FloorToInt(myInfo.total * 0.5f))
				{
					moveResult = "Up";
					textKey = "txt_ui_pvp_league_up";
				}
			}
			else if ((int)myInfo.rank <= Mathf.FloorToInt(myInfo.total * 0.3f))
			{
				moveResult = "Up";
				textKey = "txt_ui_pvp_league_up";
			}
			else if ((int)myInfo.rank > Mathf.FloorToInt(myInfo.total * 0.7f))
			{
				moveResult = "Down";
				textKey = "txt_ui_pvp_league_down";
			}

			guiLinkRank.leagueUpIcon.spriteName = moveResult;
			guiLinkRank.leagueUpLabel.text = L10n.getText(textKey);
		}
		else
		{
			// The old layout offsets the rank root from the Awake default, so repeated redraws do
			// not add the offset more than once.
			guiLinkRank.rankRoot.transform.localPosition = defaultRankLocalPos + guiLinkRank.rankRootOffset;
			guiLinkRank.leagueUpRoot.SetActive(false);
		}

        // set my ranking.
        guiLinkRank.rankLabel.text = string.Format(L10n.getText("txt_ui_pvp_rank_ordinal"),
                                            (myInfo.score != 0)?myInfo.rank.ToString():"-");

		// The league number is used both for the grade name and for the icon sprite.
		int league = (int)myInfo.league;
		guiLinkRank.leagueLabel.text = ContentHelper.PvP.getGradeName(league);
		guiLinkRank.leagueIcon.spriteName = ContentHelper.PvP.getGradeSpriteName(league);
		// Shows the stadium label text followed by the room value.
		guiLinkRank.leagueStadiumLabel.text = string.Format("{0} : {1}", L10n.getText("txt_ui_stadium"), myInfo.room);

        updateRankListItems(_rankingList, guiLinkRank.gridRankList, guiLinkRank.scrollView, false);
    }

    /// <summary>
    /// Update higher ranking page.
    /// </summary>
    private void updateHigherRankPage()
    {
		// Puts the scroll view back at its Awake y and sets the clip offset to the opposite value,
		// keeping position and clipping matched before the list is rebuilt.
		Vector3 pivot;

		pivot = guiLinkHigher.scrollView.transform.localPosition;
		pivot.y = higherDefaultScrollY;
		guiLinkHigher.scrollView.transform.localPosition = pivot;

		UIPanel panel = guiLinkHigher.scrollView.GetComponent<UIPanel>();
        Vector2 offset = panel.clipOffset;
        offset.y = -higherDefaultScrollY;
        panel.clipOffset = offset;

        updateRankListItems(_higherRankingList, guiLinkHigher.gridRankList, guiLinkHigher.scrollView,true);
    }

	private GameObject addPrefab(string prefabName)
	{
		// Every call loads a new instance, parents it under the dialog, and sets zero local
		// position and unit scale.
		GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGui(prefabName);
		prefab.transform.parent = this.transform;
		prefab.transform.localPosition = Rs2.Vector.zero3;
		prefab.transform.localScale = Rs2.Vector.one3;

		return prefab;
	}

	/// <summary>
	/// Each reward claim creates a new popup instance instead of reusing one.
	/// </summary>
	private void showRewardPopup(PvPReward result)
	{
		var obj = addPrefab(rewardPopupPrefab);
		PvPRewardPopup popup = obj.GetComponent<PvPRewardPopup>();
		popup.setData(result);
	}

	private void showRewardPopup(PvPRankReward result)
	{
		var obj = addPrefab(rewardPopupPrefab);
		PvPRewardPopup popup = obj.GetComponent<PvPRewardPopup>();
		popup.setData(result);
	}


	/// <summary>
	/// Shows the league result popup at most once per week. The stored day is the following Monday
	/// 00:00. The first visit only stores that date. Later visits wait until it has passed, and
	/// then show the popup only if shouldShowChangedLeaguePopup agrees, storing the next Monday
	/// again.
	/// </summary>
	private void tryToShowLeagueResult()
	{
		DateTime now = TimeManager.serverTime;

		DateTime showEndTime;
		// The expression ((int)DayOfWeek + 6) % 7 gives the days since Monday: Sunday 0 becomes 6,
		// Monday 1 becomes 0 and Wednesday 3 becomes 2. For example, Wednesday 14:30 goes back two
		// days and is then cut to Monday 00:00, so showEndTime is the next Monday 00:00.
		DateTime currentWeekStart = now.AddDays(-(((int)now.DayOfWeek + 6) % 7));
		currentWeekStart = new DateTime(currentWeekStart.Year, currentWeekStart.Month, currentWeekStart.Day, 0, 0, 0);
		showEndTime = currentWeekStart.AddDays(7);

		string showStartDay = Settings.getPvPLeagueResultShowDay();

		if (string.IsNullOrEmpty(showStartDay))
		{
			Settings.setPvPLeagueResultShowDay(DateTimeUtil.toString(showEndTime));
			return;
		}

		DateTime showStartTime = DateTimeUtil.toDateTime(showStartDay);
		TimeSpan showStartRestTime = showStartTime - now;

		if (0.0 < showStartRestTime.TotalSeconds)
			return;

		// When no popup is due, the stored date is left unchanged, so the check repeats on later
		// opens.
		if (ContentHelper.PvP.shouldShowChangedLeaguePopup() == true)
		{
			showLeagueResultPopup();
			Settings.setPvPLeagueResultShowDay(DateTimeUtil.toString(showEndTime));
		}
	}

	/// <summary>
	/// UI event handlers for the tab buttons; each goes through changeTab, so clicking the current
	/// tab does nothing.
	/// </summary>
	public void gevTabMatch() { changeTab(PvPTabType.Match); }
	public void gevTabRank()  { changeTab(PvPTabType.Rank); }
	public void gevTabHigherRank()  { changeTab(PvPTabType.HigherRank); }
	public void gevManageSupporters()
    {
		if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
			return;

        // The matching connection is dropped before the supporter menu opens; onActivateDialogMenu
        // connects again on return.
        disconnect();
        MonoSingleton<DialogMenuManager>.instance.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
	}

    /// <summary>
    /// Tells request to open the reward list popup.
    /// </summary>
	public void gevShowRewardList()
    {
        // In the new version, any old-version popup reference is dropped, and the new popup is
        // created once and only re-shown afterwards. The old version keeps its own popup the same
        // way.
        bool goldPvp = PropertyTable.limitContentPvPNewVersion <= MonoSingleton<GameManager>.instance.getLimitedContentsVersion(LimitedContentsType.PvP);
        if (goldPvp == true)
        {
            if (null != rewardListPopupOld)
            {
                Destroy(rewardListPopupOld);
                rewardListPopupOld = null;
            }

            if (null == rewardListPopup)
            {
                GameObject obj = addPrefab(rewardListPrefab);
                rewardListPopup = obj.GetComponent<PvPRewardListPopup>();
            }
            else
            {
                rewardListPopup.gameObject.SetActive(true);
            }

            return;
        }

        if (null == rewardListPopupOld)
        {
            GameObject obj = addPrefab(rewardListPrefab_old);
            rewardListPopupOld = obj.GetComponent<PvPRewardListPopup>();
        }
        else
        {
            rewardListPopupOld.gameObject.SetActive(true);
        }
	}
    
    /// <summary>
    /// Tells request to receive a reward.
    /// </summary>
    public void gevReceiveReward()
    {
        // Runs tryReceiveReward as the callback of the property limit check; the request is only
        // sent when online.
        Singleton<Account>.instance.checkMaxAmountAllProperties(tryReceiveReward);
    }

    /// <summary>
    /// Tells request to change use auto skill config.
    /// </summary>
	public void gevAutoSkill()
    {
        // Only switching the toggle on is checked. If the player lacks the gold, a message appears
        // and its OK switches the toggle back off. The preference is saved later, in
        // reqPvPMatch_v1.
        if (guiLinkMatch.autoSkillToggle.value)
        {
            if (enoughGold(PropertyTable.autoSkillCost) == false)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), delegate(MessageBoxAction action)
                {
                    guiLinkMatch.autoSkillToggle.Set(false, true);
                });
            }
        }
	}

    /// <summary>
    /// fee 만큼 결재되면, 매칭 요청.
    /// </summary>
    private void tryToRequestPvPMatch()
    {
        // With at least one ticket the match is requested at once; the count is not reduced here.
        if(Singleton<Account>.instance.pvpRankInfo.ticket > 0)
        {
            reqPvPMatch_v1();
            return;
        }

        // Without a ticket, the player chooses between the SubCash and Cash prices. Option 1 pays
        // SubCash and option 2 pays Cash; any other choice cancels. After a successful purchase
        // the match is requested.
        MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(
            PaymentMethod.SubCash, PropertyTable.pvpSubCashCost,
            PaymentMethod.Cash, PropertyTable.pvpCashCost,
            L10n.getText("txt_ui_purchase_pvp_fee"),
            L10n.getText("txt_msg_not_enough_pvp_fee"),
            delegate (PaymentMessageBoxAction clickedType)
            {
                if (clickedType != PaymentMessageBoxAction.UsePaymentType1 && clickedType != PaymentMessageBoxAction.UsePaymentType2)
                    return;

                bool payCash = clickedType == PaymentMessageBoxAction.UsePaymentType2;
				reqPvPTicketBuy(payCash, reqPvPMatch_v1);
            },
            null,
            string.Empty);
    }

    /// <summary>
    /// Tells request to start PvP matching.
    /// </summary>
	public void gevPlayMatch()
    {
        // When a supporter slot is empty, the player must confirm with Yes first; both paths run
        // the inventory-full check before the match request.
        if (Singleton<Account>.instance.mainSupporter == null || Singleton<Account>.instance.subSupporter == null)
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_some_supporter_not_set"), (MessageBoxAction actionType) =>
			{
				if (actionType != MessageBoxAction.Yes)
					return;

                MonoSingleton<GameManager>.instance.checkFullInvenAndRun(tryToRequestPvPMatch);
			});
        }
        else
        {
            MonoSingleton<GameManager>.instance.checkFullInvenAndRun(tryToRequestPvPMatch);
        }

    }
    
    /// <summary>
    /// Tells request to cancel PvP matching.
    /// </summary>
	public void gevCancelMatch()
    {
        // The same cancel path is used by the progress box cancel button.
        reqCancelMatch();
    }
    
    /// <summary>
    /// Tells request to open auto skill setting dialog.
    /// </summary>
	public void gevAutoSkillSetting()
    {
        MonoSingleton<AutoSkillSettingController>.instance.openAutoSkillSetting(transform);
    }
    
    /// <summary>
    /// Tells request to open pet management dialog.
    /// </summary>
    public void gevPetManagement()
    {
        MonoSingleton<DialogMenuManager>.instance.openPetManagement();
    }

	public void gevHelpTutorial_PvP()
	{
		openHelpPage(TutorialCategory.arena);
	}

	#region show League result popup
		
	private void showLeagueResultPopup()
	{
		// Creates a new popup instance and fills it right away.
		GameObject obj = addPrefab(leaguePopupPrefab);
		PvPLeagueGradePopup leagueResultPopup = obj.GetComponent<PvPLeagueGradePopup>();
		leagueResultPopup.updateContents();
	}

	#endregion

	#region show progress bar
    /// <summary>
    /// Shows a matching progress box.
    /// </summary>
    /// <param name="on">If set to <c>true</c>, create, or else then destroy.</param>
    private void showMatchingProgressBox(bool on)
    {
        // The matcher timeout depends on league: Bronze and Silver wait 20 seconds and other
        // leagues 60, each plus the 5-second margin, giving 25 or 65.
        if (on == true)
        {
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            pvpMatcher = PvPMatcher.show(root);

            var pvpRankInfo = Singleton<Account>.instance.pvpRankInfo;
            PvPGrades grade = (PvPGrades)(int)pvpRankInfo.league;
            float timeout;

            if (grade == PvPGrades.Bronze || grade == PvPGrades.Silver)
            {
                timeout = 20f;
            }
            else
            {
                timeout = 60f;
            }

            // 마지막 opponent/ro-member 입장시 10sec timeout의 경쟁 상태를 피하기 위해 5sec의 여유를 파이널에 더합니다.
            pvpMatcher.timeout = timeout + 5f;

            // The handlers are attached to the new matcher returned by show, so cancel and timeout
            // both send the cancel request.
            pvpMatcher.eventCancelClicked += reqCancelMatch;
            pvpMatcher.eventTimeOut += reqTimeOutCancelMatch;

            setGameManagerPvPMatchingUI(true);
        }
        else
        {
            // Closing tolerates a missing matcher, so every error path can call this
            // unconditionally.
            if (null != pvpMatcher)
            {
                pvpMatcher.close();
                pvpMatcher = null;
            }
            setGameManagerPvPMatchingUI(false);
        }
    }

    /// <summary>
    /// 매칭 요청, 단계 구간에 Android back key 가 Input 될 경우, 매칭 종료.
    /// </summary>
    private void setGameManagerPvPMatchingUI(bool on)
    {
        // Both the GameManager and its back button manager are checked before the matching-UI flag
        // is set.
        if (MonoSingleton<GameManager>.hasInstance() == true)
        {
            if (MonoSingleton<GameManager>.instance.backButtonManager != null)
                MonoSingleton<GameManager>.instance.backButtonManager.setPVPMatchingUI(on);
        }
    }
	#endregion

    #region web socket message handler. (via tcp)

    /// <summary>
    /// Attach only required-handlers.
    /// </summary>
    private void connect()
    {
        // Handlers are assigned with = rather than +=, so a repeated connect, for example from
        // errorWebSocket, does not stack duplicates.
        MatchingManager.onMatchTimedOver = ackTimerOver;
        MatchingManager.onError = ackError;
        MatchingManager.onRoomInfo = ackPvPMatch;

        MonoSingleton<MatchingManager>.instance.connect();
    }

    /// <summary>
    /// detach event handlers, and disconnect to MatchingManager singletone.
    /// </summary>
    private void disconnect()
    {
        // Handlers are cleared before the disconnect, so no matching callback reaches this dialog
        // while it is hidden.
        MatchingManager.resetEventHandlers();

        MonoSingleton<MatchingManager>.instance.disconnect();
    }

    private void updatePetCautionAPFlag()
	{
		// The caution icon shows when either assigned pet has 3 or fewer active points. For
		// example, main 5 and sub 3 shows it; with no pets assigned it stays hidden.
		bool needCaution = false;

		if (Singleton<Account>.instance.mainPet != null)
		{
			needCaution |= Singleton<Account>.instance.mainPet.activePoint <= 3;
		}
		if (Singleton<Account>.instance.subPet != null)
		{
			needCaution |= Singleton<Account>.instance.subPet.activePoint <= 3;
		}

		petCautionAP.SetActive(needCaution);
	}

	#region rank resource.
    /// <summary>
    /// Request my Rank.
    /// </summary>
    private void reqPvPRank()
    {
        // Starts the rank request chain, in which ackPvPRank then requests the top rank list.
        Account account = Singleton<Account>.instance;
        MonoSingleton<SessionManager>.instance.getPvPRank(account.id, account.activeAvatar.id, ackPvPRank);
    }

    /// <summary>
    /// Check and update my rank ranking in _rankingList.
    /// </summary>
    /// <param name="list">rank list.</param>
    private void checkAndRefreshMyRank(List<PvPRank> list)
    {
        // Copies the rank from the list entry whose accountId equals the account id into
        // pvpRankInfo; nothing is redrawn here.
        Account account = Singleton<Account>.instance;
        ulong avatarId = account.id;
        for (int i = 0; i < list.Count; ++i)
        {
            PvPRank rankData = list[i];
            if (rankData.accountId == avatarId)
            {
                if (account.pvpRankInfo.rank != (ulong)rankData.rank)
                {
                    // update my rank data.
                    Singleton<Account>.instance.pvpRankInfo.rank = (ulong)rankData.rank;
                }
            }
        }
    }

    /// <summary>
    /// Receive PvP Rank account list.
    /// </summary>
    private void ackPvPRank(RequestResultCode requestResultCode, PvPTopRanking result, Action retryCallback)
    {
        // On failure, requestErrorAction receives the retry callback and the chain stops before
        // the top rank request.
        if (SessionManager.isOK(requestResultCode) == false)
        {
            // server/network error.
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            return;
        }

        // A missing result keeps the previously stored list.
        if (result != null && result.list != null)
        {
            _rankingList = result.list;
        }

        // If my rank data is incorrect, correct it.
        checkAndRefreshMyRank(_rankingList);

        // The lists are only stored; the pages show them on the next updateContents, such as a tab
        // switch.
        reqPvPTopRankList();
    }

    private void reqPvPTopRankList()
    {
        Account account = Singleton<Account>.instance;
        MonoSingleton<SessionManager>.instance.getPvPTopRank(account.id, account.activeAvatar.id, accPvPTopRankList);
    }

    private void accPvPTopRankList(RequestResultCode requestResultCode, PvPTopRanking result, Action retryCallback)
    {
        if (SessionManager.isOK(requestResultCode) == false)
        {
            // server/network error.
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            return;
        }

        // A missing result keeps the previous higher ranking list.
        if (result == null || result.list == null)
            return;

        _higherRankingList = result.list;
    }
	#endregion



	private void reqGetPvPReward()
	{
		// The old version claims the league reward and the new version claims the ranking reward,
		// each with its own reply handler.
		if (PropertyTable.limitContentPvPNewVersion > MonoSingleton<GameManager>.instance.getLimitedContentsVersion(LimitedContentsType.PvP))
		{
			MonoSingleton<SessionManager> .instance.getPvPLeagueReward(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id,
				ackGetPvPReward);
			return;
		}

		MonoSingleton<SessionManager> .instance.getPvPRankingReward(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id,
			ackGetPvPRankReward);
	}

	/// <summary>
	/// Pvps the league reward callback.
	/// </summary>
	/// <param name="requestResultCode">Request result code.</param>
	/// <param name="result">League reward.</param>
	private void ackGetPvPReward(RequestResultCode requestResultCode, PvPReward result, System.Action retryCallback)
	{
		// Applies the returned cash, sub cash and gold locally and clears the pending-reward flag.
		// It then redraws the player's info, restarts the countdown and shows the reward popup.
		if (SessionManager.isOK(requestResultCode) == true)
		{
			// pvp league reward.
			MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Cash, result.cash);
			MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.SubCash, result.subCash);
			MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, result.gold);

			var myInfo = Singleton<Account>.instance.pvpRankInfo;
			myInfo.hasReward = 0;

            guiLinkMatch.guiMyInfo.updateContents();

            startUpdatParticipationCount();

			showRewardPopup(result);
		}
		else
		{
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
		}
	}

	/// <summary>
	/// Pvps the ranking reward callback.
	/// </summary>
	/// <param name="requestResultCode">Request result code.</param>
	/// <param name="result">Rank reward.</param>
	private void ackGetPvPRankReward(RequestResultCode requestResultCode, PvPRankReward result, System.Action retryCallback)
	{
		// Unlike the league reward, no currency is pushed here; the flag is cleared, the info
		// redrawn and the popup shown.
		if (SessionManager.isOK(requestResultCode) == true)
		{
			var myInfo = Singleton<Account>.instance.pvpRankInfo;
			myInfo.hasReward = 0;
			guiLinkMatch.guiMyInfo.updateContents();

			startUpdatParticipationCount();

			showRewardPopup(result);
		}
		else
		{
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
		}
	}




	/// <summary>
	/// Request buy ticket.
	/// </summary> 
	private void reqPvPTicketBuy(bool payCash, Action callback = null)
	{
		var account = Singleton<Account> .instance;

		// On success, the chosen currency's cost is deducted locally and one ticket is added, the
		// countdown restarts, and then the callback runs. On failure the callback never runs.
		MonoSingleton<SessionManager>.instance.requestPvPTicketBuy(account.id, account.activeAvatar.id, payCash, (rcc, result, retryCallback) =>
		{
			if (SessionManager.isOK(rcc))
			{
				ConsumableItemType.Value purchaseType;

				uint purchaseCost;

				if (payCash)
				{
					purchaseType = ConsumableItemType.Value.Cash;
					purchaseCost = PropertyTable.pvpCashCost;
				}
				else
				{
					purchaseType = ConsumableItemType.Value.SubCash;
					purchaseCost = PropertyTable.pvpSubCashCost;
				}
				MonoSingleton<ContentManager>.instance.pushGameConfigToUse(purchaseType, purchaseCost);

				account.pvpRankInfo.setTicket(account.pvpRankInfo.ticket + 1);
				startUpdatParticipationCount();

				if (callback != null)
					callback();
			}
			else
				MonoSingleton<SessionManager>.instance.requestErrorAction(rcc, retryCallback);
		});
	}


    /// <summary>
    /// Request a PvP match.
    /// </summary>
	private void reqPvPMatch_v1()
	{
        // The progress box opens before the pet warning, so cancel and timeout are available while
        // the request is pending.
        showMatchingProgressBox(true);

		bool isAutoSkill = guiLinkMatch.autoSkillToggle.value;
        sbyte petPartyNo = 1;

        // The toggle value is saved as the PvP preference and passed to MultiPlayManager before
        // the request; the pet party number is fixed at 1.
        setAutoSkill(AutoValueType.PvP, isAutoSkill);
        MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.setAutoSkill(isAutoSkill);

		var account = Singleton<Account>.instance;
        SupporterManager supporterManager = Singleton<SupporterManager>.instance;

        // The start request is sent only from the pet active-point warning callback. If the send
        // fails, errorWebSocket closes the box and reconnects.
        MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, () =>
        {
            if (false == MonoSingleton<MatchingManager>.instance.requestPvPStartMatch(account.id, account.activeAvatar.id, (int)supporterManager.selectedNormalPartyType, isAutoSkill, petPartyNo))
            {
                errorWebSocket();
            }
        });
	}

    /// <summary>
    /// Cancel PvP Matching.
    /// </summary>
    private void reqCancelMatch()
    {
        Account account = Singleton<Account>.instance;

        // The progress box closes even when sending the cancel fails; that failure also triggers a
        // reconnect.
        if (MonoSingleton<MatchingManager>.instance.requestPvPCancelMatch(account.id, account.activeAvatar.id) == false)
        {
            errorWebSocket();
        }

        showMatchingProgressBox(false);
    }

    /// <summary>
    /// Pvp연결 중 타이머 타임 오버일 경우
    /// </summary>
    private void reqTimeOutCancelMatch()
    {
        // Cancels like the button does, then tells the player the match ended by timeout.
        reqCancelMatch();
        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_pvp_canceled_matching_by_time_out"));
    }

    /// <summary>
    /// PvP 시스템 에러.
    /// </summary>
    private void ackError(ErrorResult error)
    {
        string message;

        // A null error shows a generic internal message; otherwise MatchingManager shows the
        // message for the error code. The progress box stays open here.
        if (error == null)
        {
            message = L10n.getText("txt_msg_pvp_error_internal");
        }
        else
        {
            MatchingManager.showMatchingErrorMessage(error.asErrorDataCode);
            return;
        }

        MonoSingleton<CommonMessageBox>.instance.showOk(message);
    }

    /// <summary>
    /// 매칭 결과 처리.
    /// </summary>
    /// <param name="result">매칭 결과.</param>
    private void ackPvPMatch(MultiPlayRoomInfo result)
    {
        // The box is closed first, so a failed match also removes it.
        showMatchingProgressBox(false);

        if (result.isFailed == true)
        {
            MatchingManager.showMatchingErrorMessage(result.asErrorDataCode);
            return;
        }

        // 매칭 패킷이 포함하는 유저 보가 정보 파싱.
        List<PetInfo> petList = null;
        // setInGamePet runs only when the packet includes a pet list, even an empty one. Entries
        // with petId 0 or slot -1 are skipped.
        if( null != result.pets )
        {
            petList = new List<PetInfo>();
            int count = result.pets.Count;
            PetInfo pet = null;

            for (int i = 0; i < count; ++i)
            {
                pet = new PetInfo(result.pets[i]);

                if (pet.petId == 0)
                {
                    continue;
                }

                if (pet.slot == -1)
                {
                    continue;
                }

                petList.Add(pet);
            }

            Singleton<Account>.instance.setInGamePet(petList);
        }

        // Joins the assigned room as a dual multiplayer stage using the address, port, room id and
        // secret from the match result, then schedules the PvP ticket notification.
        MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.login(result.address, result.port, result.roomId, result.secret, StageType.Value.MultiPlayDual);

        MonoSingleton<NotificationService>.instance.scheduleLocalNotification(NotificationType.PvPTicket);
    }
    #endregion

    private void reqRankUserInfo(ulong avatarId)
    {
		// Does nothing without a DialogMenuManager, and offline it only shows a message. A failed
		// request is just logged, with no retry.
		if(MonoSingleton<DialogMenuManager>.hasInstance() == false)
			return;

        if (MonoSingleton<GameManager>.instance.isOnline == false)
        {
            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"));
            return;
        }

        MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId, delegate(RequestResultCode requestResultCode, OtherUserInfo userInfo, Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode) == false)
            {
                MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                return;
            }
            
            MonoSingleton<DialogMenuManager>.instance.openUserInfo(userInfo);
        });
    }

	/// <summary>
	/// 매칭 시간 초과.
	/// <br>매칭 에러 처리.</br>
	/// </summary>
	private void ackTimerOver()
	{
		// A server-side matching timeout only closes the progress box, without the message the
		// local timeout shows.
		showMatchingProgressBox(false);
	}

	/// <summary>
	/// Wss 에러.
	/// <br>매칭 에러. 재접속.</br>
	/// </summary>
	private void errorWebSocket()
	{
		// Reconnecting also reassigns all three matching handlers.
		showMatchingProgressBox(false);

		connect();
	}

    /// <summary>
    /// 보상 수령 요청.
    /// </summary>
    void tryReceiveReward()
    {
        if(MonoSingleton<GameManager>.instance.isOnline)
        {
            reqGetPvPReward();
        }
    }

    /// <summary>
    /// Reply callback for the rank request made in openDialogMenu.
    /// </summary>
    void showCalledByOpenDialogMenu()
    {
		// Unity's overloaded == makes this true when the dialog was destroyed before the reply
		// arrived.
		if (this == null)
			return;

        changeTab(PvPTabType.Match);

		// This is the inverse of the tutorial check in openDialogMenu, so online and offline opens
		// apply the same popup rule.
		if (MonoSingleton<TutorialManager>.hasInstance() == false || Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.arena) == true)
			tryToShowLeagueResult();

		reqPvPRank();
    }
}
}
