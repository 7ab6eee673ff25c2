/*
 * Shows a total war opponent's three parties and the player's ticket state, then drives the start
 * of a match. gevGoTotalWar checks that the player's party is full and saves it to the server if
 * it changed. goToTotalWar then spends either a charge or, after a purchase prompt, a ticket, and
 * startTotalWar sends the request; onStartTotalWarResult launches the map on success. The opponent
 * shown and fought is read from SupporterManager.targetTotalWarInfo, not from the index passed to
 * setChallenger. Awake must run before setChallenger, since it sizes the icon arrays from
 * _teamStand.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;

namespace Rs2{
public class TotalWarChallengerPopup : MonoBehaviour {
	const DataCode.Value totalWarMapCode = (DataCode.Value)852623633;

	[SerializeField]UILabel _challengerName;
	[SerializeField]Transform[] _teamStand;
	[SerializeField]UILabel _totalWarChargeCount;
	[SerializeField]UILabel _totalWarTicketCount;
	Account _account;

	GameObject[] _teamIconObjects;
	TotalWarTeamIcon[] _teamIcons;

	SupporterManager _supporterManager;

	void Awake(){
		int length;
		GUIDepthObject gDObj;
		
		gDObj = gameObject.GetComponent<GUIDepthObject>();
		gDObj.closeEvent = gevClose;
		
		_account = Singleton<Account>.instance;

		// There is one icon per stand, and setTotalWarGroup indexes these arrays with 0 to 2, so
		// _teamStand needs at least three entries.
		length = _teamStand.Length;
		_teamIconObjects = new GameObject[length];
		_teamIcons = new TotalWarTeamIcon[length];
		
		_supporterManager = Singleton<SupporterManager>.instance;
	}

	public void setTotalWarLobby(DialogTotalWarLobby lobby){
	}

	public void setChallenger(int index){
		_totalWarTicketCount.text = _account.totalwarTicket.ToString();
		// Shows the charge count against a fixed 10; for example, a count of 3 gives "3/10".
		_totalWarChargeCount.text = string.Format("{0}/{1}", _account.totalwarTicketChargeCount, 10);

		setTeamIcons(index);
	}

	void setTeamIcons(int index){
		int ii;
		int length;
		
		for(ii = 0, length = _teamStand.Length; ii < length; ii++){
			// Each stand gets a TotalWarTeamIcon, and its object is stored by ref in the matching
			// _teamIconObjects slot.
			_teamIcons[ii] =  GUIObject.activate<TotalWarTeamIcon>(ref _teamIconObjects[ii] , "TotalWarTeamIcon" , _teamStand[ii]);
		}
		
		setTotalWarGroup(_supporterManager.targetTotalWarInfo);
	}
	
	void setTotalWarGroup(TotalWarUserInfo totalWarInfo){
		PartyType partyType;
		int partyGroupIndex;
		List<BaseSupporterInfo> partyTeams;

		_challengerName.text = totalWarInfo.nickname;

		for(partyType = PartyType.TotalWarParty1; partyType <= PartyType.TotalWarParty3; partyType++){
			// Maps the party enum onto 0 to 2: TotalWarParty1 gives 0 and TotalWarParty3 gives 2,
			// and that number picks both the member list and the icon.
			partyGroupIndex = partyType - PartyType.TotalWarParty1;

			switch(partyGroupIndex){
			case 0:
				partyTeams = totalWarInfo.teamMembers1;
				break;
			case 1:
				partyTeams = totalWarInfo.teamMembers2;
				break;
			case 2:
				partyTeams = totalWarInfo.teamMembers3;
				break;
			default:
				partyTeams = null;
				break;
			}

			_teamIcons[partyGroupIndex].setOtherUserAvatars(partyType, partyTeams);
		}
	}

	void goToTotalWar(){
		// A charge is tried first. Only when none are left is a ticket offered, and with neither a
		// message is shown and nothing starts.
		if( _account.hasEnoughTotalWarChargeCount() ){
			startTotalWar();
			return;
		}else if( _account.hasEnoughTotalWarTicket() ){
			MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(
				PaymentMethod.TotalTicket,
				1u,
				L10n.getText("txt_ui_totalwar_use_ticket"), 
				L10n.getText("txt_msg_totalwar_use_ticket"), 
				onUseTicketAction);

			return;
		}

		MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_totalwar_empty_ticket"));
	}
	
	void startTotalWar(){
		MonoSingleton<SessionManager>.instance.startTotalwar(Singleton<Account>.instance.id, _supporterManager.targetTotalWarInfo.accountId, onStartTotalWarResult);
	}
	
	public void gevGoTotalWar(){
		if( !_supporterManager.isTotalWarPartyFull() ){
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_totalwar_check_member_count"), onCheckMemberCountAction);
			return;
		}
		
		// An unchanged party goes straight on. A changed one reaches goToTotalWar only through the
		// save callback.
		if(_supporterManager.isTotalWarPartyChanged()){
			_supporterManager.reqSaveTotalWarParty(onSaveTotalWarParty);
		}else{
			goToTotalWar();
		}
	}

	public void gevClose(){
		gameObject.SetActive(false);
	}

	void onUseTicketAction(PaymentMessageBoxAction action){
		if( action == PaymentMessageBoxAction.PurchaseOk ){
			startTotalWar();
		}
	}

	void onStartTotalWarResult(RequestResultCode requestResultCode, PublicResult value, System.Action retryCallback){
		if( SessionManager.isOK(requestResultCode) ){
			// On success, the local party is set as the fighting group, a ticket is used and the
			// use time is stored in local time, all before the map loads.
			_supporterManager.setLocalTotalWarGroupToFight();
			_account.useTotalWarTicket();
			_account.totalwarTicketUseTime = TimeManager.serverTimeUTC.ToLocalTime();

			MonoSingleton<GameManager>.instance.playGame(totalWarMapCode, false, TeamType.none);
		}else{
			// Failures go to the shared error handler together with the retry callback.
			MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
		}
	}
	
	void onCheckMemberCountAction(MessageBoxAction action){
		if( action == MessageBoxAction.Ok ){
			gevClose();
			// The popup closes first, then the party editor opens with the result of
			// getTotalWarPartyIsNotFull.
			MonoSingleton<DialogMenuManager>.instance.openTotalWarEditParty(_supporterManager.getTotalWarPartyIsNotFull());
		}
	}

	void onSaveTotalWarParty(){
		goToTotalWar ();
	}
}
}
