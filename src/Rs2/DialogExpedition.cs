/*
 * Shows the account's expeditions as a list of ExpeditionItem rows and handles the reward popups
 * that those rows trigger. Activation and every refresh go through doUpdateExpeditionInfo, which
 * asks the server for expedition data when online and then rebuilds the list through
 * updateContents. Each row built by addItem has its events wired back to this dialog, so a row can
 * trigger a refresh, a completion reward or an event reward. Reward handlers open a summon or item
 * box popup. Event rewards re-request expedition info straight away, while completion rewards
 * delay the reward dialog and quest and achievement counting until the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2 {

public class DialogExpedition : DialogBase
{
	public delegate void dClickRegisterExpedition();

	/// <summary>
	/// Raised by gevRegisterExpedition only while fewer than 10 expeditions are registered.
	/// </summary>
	public dClickRegisterExpedition eventClicked	= null;

	public DialogExpeditionReward dialogExpeditionReward = null;
	public GUIExpedition guiLinker;

	public GridController gridController = null;

	UIScrollView scrollView = null;

	// 무료소환 킷
	GameObject _summonSupporterObject = null;
	DialogSummonSupporter _dialogSummonSupporter = null;
	GameObject _itemboxGotchaObject = null;
	DialogItemboxGotcha _dialogItemboxGotcha = null;

	/// <summary>
	/// Holds the rows built by the last updateItems call; setEnableExpeditionItemsGUI walks this
	/// list.
	/// </summary>
	List<ExpeditionItem> expeditionItems = new List<ExpeditionItem>();

	void Start ()
	{
		// Refreshes the list whenever the reward dialog reports an update.
		dialogExpeditionReward.eventUpdateExpedition += doUpdateExpeditionInfo;
		scrollView = gridController.GetComponentInParent< UIScrollView >();
	}

	public override void onActivateDialogMenu()
	{
		base.onActivateDialogMenu();

		init(L10n.getText( "txt_ui_title_expedition" ), gameObject);
		doUpdateExpeditionInfo();

		Account.instance.expeditionFlag = false;
	}

	public override void onDeactivateDialogMenu()
	{
		base.onDeactivateDialogMenu();

		expeditionItems.Clear();
		gridController.removeAllItem();
	}

	void updateContents()
	{
		uiUpdate();

		updateItems();

		// The 10 here is the same cap that gevRegisterExpedition enforces.
		guiLinker.conditionText.text = string.Format( "{0} {1} / {2}"
					, L10n.getText( "txt_ui_progress" )
					, Account.instance.expeditions.Count
					, 10);
	}

	/// <summary>
	/// Progress is (total − remaining) / total, so the result is the same as checking server time ≥
	/// end time. Example: start 0, end 100 ticks, now 100 gives remaining 0 and progress 1, so it
	/// is complete. Now 150 gives remaining −50 and progress 1.5, also complete.
	/// </summary>
	bool isCompleteExpedition(ExpeditionInfo info)
	{
		DateTime endTime = info.endTime.ToLocalTime();
		DateTime serverTimeUtc = TimeManager.serverTimeUTC;
		TimeSpan remainedTimeSpan = endTime - serverTimeUtc.ToLocalTime();

		long elapsedTime = endTime.Ticks - info.startTime.ToLocalTime().Ticks;
		float progress = (float)(elapsedTime - remainedTimeSpan.Ticks) / (float)elapsedTime;

		return 1.0f <= progress;
	}

	/// <summary>
	/// Completed expeditions sort first, then earlier end time first. A finished run ending at 200
	/// goes ahead of an unfinished one ending at 50, and two unfinished runs ending at 50 and 80
	/// stay in that order.
	/// </summary>
	int compareExpeditionInfo(ExpeditionInfo lInfo, ExpeditionInfo rInfo)
	{
		bool lInfoIsCompleted = isCompleteExpedition(lInfo);
		bool rInfoIsCompleted = isCompleteExpedition(rInfo);

		if(lInfoIsCompleted && !rInfoIsCompleted)
			return -1;
		else if(!lInfoIsCompleted && rInfoIsCompleted)
			return 1;

		if(lInfo.endTime < rInfo.endTime)
			return -1;
		else if(lInfo.endTime > rInfo.endTime)
			return 1;

		return 0;
	}

	void updateItems()
	{
		expeditionItems.Clear();
		gridController.removeAllItem();

		List<ExpeditionInfo> source = Account.instance.expeditions;
		if(null == source)
			return;

		if(0 >= source.Count)
			return;

		// Sorts Account.instance.expeditions in place, so the shared list keeps this order
		// afterwards.
		source.Sort(compareExpeditionInfo);

		int count = source.Count;

		for( int i = 0; i < count; ++i )
		{
			ExpeditionItem itemUI = addItem(source[i]);
			if(null != itemUI)
				expeditionItems.Add(itemUI);
		}

		// The grid is laid out before the scroll view resets, and any saved scroll amount is
		// applied only after that reset.
		gridController.reposition();

		if(null != scrollView)
			scrollView.ResetPosition();

		SaveScrollAmount ssa = scrollView.GetComponent<SaveScrollAmount>();
		if(null != ssa)
		{
			ssa.applySavedScrollAmount(true);
		}

		// Rows are left disabled by addItem's flow until this coroutine turns them on.
		StartCoroutine(setEnableExpeditionItemsGUI(0.2f));
	}
	
	/// <summary>
	/// Turns on one row every delay seconds. With 3 rows and 0.2 s, the last row appears about 0.4
	/// s after the first.
	/// </summary>
	IEnumerator setEnableExpeditionItemsGUI(float delay)
	{
		for(int i = 0; i < expeditionItems.Count; ++i)
		{
			expeditionItems[i].enableGUI = true;

			yield return new WaitForSeconds(delay);
		}
	}

	ExpeditionItem addItem(ExpeditionInfo data)
	{
		GameObject go = gridController.addItem(false);
		ExpeditionItem item = go.GetComponent< ExpeditionItem >();

		item.set(data);
		// Routes every row event to this dialog's handlers.
		item.eventUpdateExpedition += doUpdateExpeditionInfo;

		item.eventCompleteReward += doCompleteReward;
		item.eventEventReward += doEventReward;

		return item;
	}

	void showSummonSupporter( DataCode.Value itemDataCode )
	{
		_dialogSummonSupporter = GUIObject.activate< DialogSummonSupporter >(ref _summonSupporterObject, "SummonSupporter", transform);
		_dialogSummonSupporter.update( itemDataCode, false, false, false );
		// Event-reward path: the list refreshes as soon as the popup opens, with no close
		// callback.
		Account.instance.reqExpeditionInfo( updateContents );
	}

	void showSummonSupporter( ItemInfo itemInfo, System.Action actionWhenPopupClose )
	{
		_dialogSummonSupporter = GUIObject.activate< DialogSummonSupporter >(ref _summonSupporterObject, "SummonSupporter", transform);
		_dialogSummonSupporter.update( itemInfo.itemDataCode, false, false, false );
		// Completion path: actionWhenPopupClose runs when the popup closes.
		_dialogSummonSupporter.setExpeditionRewardPopup( actionWhenPopupClose );
	}

	void showItemboxGotcha( DataCode.Value itemDataCode, uint itemCount, ulong itemId )
	{
		_dialogItemboxGotcha = GUIObject.activate< DialogItemboxGotcha >(ref _itemboxGotchaObject, "ItemBoxGotcha_N", transform);

		// itemCount is cast from uint to int for ItemInfo.
		ItemInfo itemInfo = new ItemInfo(itemDataCode, (int)itemCount);
		itemInfo.itemId = itemId;

		_dialogItemboxGotcha.update( itemInfo, true );

		Account.instance.reqExpeditionInfo(updateContents);
	}

	void showItemboxGotcha( ItemInfo itemInfo, System.Action actionWhenPopupClose )
	{
		_dialogItemboxGotcha = GUIObject.activate< DialogItemboxGotcha >(ref _itemboxGotchaObject, "ItemBoxGotcha_N", transform);
		_dialogItemboxGotcha.gameInfoUI = getDialogUI();
		_dialogItemboxGotcha.update( itemInfo, false );
		_dialogItemboxGotcha.setExpeditionRewardPopup( actionWhenPopupClose );
	}

	void doUpdateExpeditionInfo()
	{
		// When offline, the list is rebuilt from the local account data without a request.
		if(!GameManager.instance.isOnline)
		{
			updateContents();
			return;
		}

		Account.instance.reqExpeditionInfo(updateContents);
	}

	// 탐험완료 보상.
	void doCompleteReward( ExpeditionClearInfo completeInfo )
	{
		Account account = Account.instance;

		// The avatar and supporter tied to the finished expedition go back to normal state,
		// whether the run succeeded or failed.
		Avatar avatar = account.findAvatarFromID( completeInfo.avatarId );
		if( avatar != null )
		{
			avatar.setState( Avatar.State.CONDITION_NORMAL );
		}

		Supporter supporter = account.findSupporterOfSameNpcGroup( completeInfo.npcDataCode );
		if( supporter != null )
		{
			supporter.setState( Supporter.State.CONDITION_NORMAL );
		}

		// Only success == 1 counts as a win; any other value shows the failure box, and the list
		// refreshes when it is closed with Ok.
		if( completeInfo.success == 1 )
		{
			// ＮＰＣ 획득
			if( DataCode.getCodeType( completeInfo.itemDataCode ) == CodeType.Value.Npc )
			{
				showSummonSupporter( completeInfo.item, () => {
					dialogExpeditionReward.show( completeInfo );
					account.questMgr.addCount( QuestTargetType.ClearExpeditionCount, 1 );
					account.achieveMgr.applyClearExpedition();
				} );
			}
			// 보물획득
			else
			{
				showItemboxGotcha( completeInfo.item, () => {
					dialogExpeditionReward.show( completeInfo );
					account.questMgr.addCount( QuestTargetType.ClearExpeditionCount, 1 );
					account.achieveMgr.applyClearExpedition();
				} );
			}
		}
		else
		{
			MonoSingleton<CommonMessageBox>.instance.showExpeditionFailure( L10n.getText( "txt_msg_expedition_failure" ), ( MessageBoxAction actionType ) => {
				if( actionType == MessageBoxAction.Ok )
					doUpdateExpeditionInfo();
			}, 0 );
		}
	}

	// 이벤트완료 보상.
	void doEventReward( ExpeditionEventClearInfo eventClearInfo )
	{
		// Gold box events show the gold data code with eventClearInfo.gold and item id 0. Item
		// events pass the item's own count and id. Any event type not listed does nothing.
		switch( eventClearInfo.eventType )
		{
		case ExpeditionEventType.Supporter:
			showSummonSupporter(eventClearInfo.itemDataCode);
			break;
		case ExpeditionEventType.Goldbox1:
		case ExpeditionEventType.Goldbox2:
		case ExpeditionEventType.Goldbox3:
			showItemboxGotcha(PropertyTable.getDataCode("code.gold"), eventClearInfo.gold, 0);
			break;
		case ExpeditionEventType.Prefix:
		case ExpeditionEventType.Temple1:
		case ExpeditionEventType.Temple2:
		case ExpeditionEventType.Essence:
		case ExpeditionEventType.Material:
			showItemboxGotcha(eventClearInfo.itemDataCode, (uint)eventClearInfo.item.itemCount, eventClearInfo.item.itemId);
			break;
		default:
			break;
		}
	}

	public void gevRegisterExpedition()
	{
		int expeditionCount = Account.instance.expeditions.Count;
		// Stops at 10 registered expeditions and shows a message instead of raising eventClicked.
		if(expeditionCount >= 10)
		{
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_full_registable_expedition_count"), null);
			return;
		}

		eventClicked();
	}

	public void gevHelpTutorial_Expedition() { base.openHelpPage( TutorialCategory.expedition, 0 ); }
}

} // namespace Rs2 {
