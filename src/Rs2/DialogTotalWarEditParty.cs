/*
 * Lets the player edit three total-war parties that are shown as pages in a horizontally centered
 * scroll view, with supporters dragged from a shared list onto team views. Activation caches the
 * supporter manager. open then stores the chosen party, wires the center and avatar-info
 * callbacks, and snaps the view to that party's page. Each change of the centered page goes
 * through onCenter, which records _partyType, tells the manager which party is selected and
 * refreshes the toggles, arrows and title. The auto-set button fills the current party from role
 * queues that are rebuilt on each press.
 */
using System.Collections.Generic;


using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	public class DialogTotalWarEditParty : DialogBase
	{
		[SerializeField]
		private UIDragDropRoot			_dragDropRoot;
		[SerializeField]
		private UICenterOnChild			_currentUICenter;
		[SerializeField]
		private GameObject				_rightArrow;
		[SerializeField]
		private GameObject				_leftArrow;
		[SerializeField]
		private UIToggle[]				_toggles;
		[SerializeField]
		private TeamInfoView[]			_totalWarTeams;
		[SerializeField]
		private UILabel					_teamNameLabel;
		[SerializeField]
		private SupporterController		_supporterController;
		[SerializeField]
		private UIPanel					_scrollViewPanel;

		/// <summary>
		/// The party currently shown; its page index in _toggles and _totalWarTeams is this value
		/// minus TotalWarParty1.
		/// </summary>
		private PartyType 				_partyType		= PartyType.None;
		private SupporterManager 		_supporterManager;
		/// <summary>
		/// Candidate supporter codes per role, rebuilt by classifySupporters and drained by
		/// getTanker, getDealer and getHealer within that same call.
		/// </summary>
		private Queue<Value>			_healerQueue	= new Queue<Value>();
		private Queue<Value>			_tankerQueue	= new Queue<Value>();
		private Queue<Value>			_dealerQueue	= new Queue<Value>();

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			_dragDropRoot.enabled = true;

			init(L10n.getText("txt_ui_totalwar_editteam_title"), gameObject);

			_supporterManager = Singleton<SupporterManager>.instance;

			uiUpdate();
		}

		public override void backFromOtherDialogMenu()
		{
			base.backFromOtherDialogMenu();

			// The supporter list is rebuilt only when the account reports a new supporter;
			// otherwise only the party UI and team views are resynced with state the other dialog
			// may have changed.
			if( Singleton<Account>.instance.hasNewSupporter() )
			{
				_supporterController.setSupporterList(PartyType.TotalWarParty1);
			}

			setCurrentPartyUI();

			refreshTeamInfoView();
		}

		public override void onDeactivateDialogMenu()
		{
			// Drag items are released while the root is still enabled, so no dragged copy outlives
			// the dialog.
			releaseDropItems();

			_dragDropRoot.enabled = false;

			base.onDeactivateDialogMenu();
		}

		private void OnApplicationPause( bool pauseState )                                                                                                              
		{
			// Runs on resume, not on pause, so a drag cut off by backgrounding is undone when the
			// app returns.
			if( !pauseState )                                                                                                                                       
			{
				releaseDropItems();
			}
		}

		private void Update()
		{
			// A second finger cancels any drag in progress by releasing every dragged item.
			if( Input.touchCount > 1 )
			{
				releaseDropItems();
			}
		}

		public void open( PartyType partyType )
		{
			_supporterController.resetSortType();

			_supporterController.setSupporterList( PartyType.TotalWarParty1 );

			// The callback and _partyType must be set before updateTeamInfoView, because
			// setSelectedPartyCenter reads _partyType and calls onCenter, which also uses the
			// _supporterManager cached in onActivateDialogMenu.
			_supporterController.openUserInfo = openAvatarInfo;
			_currentUICenter.onCenter = onCenter;
			_partyType = partyType;

			updateTeamInfoView();
		}

		private void releaseDropItems()
		{
			// Items under the root are either supporter copies, which are destroyed, or team
			// members, which are sent back to their slots; with no children nothing happens.
			if( _dragDropRoot.transform.childCount > 0 )
			{
				SupporterDragDropItem[] supporterDragDropItems = _dragDropRoot.transform.GetComponentsInChildren<SupporterDragDropItem>();

				List<GameObject> gameObjectLists = new List<GameObject>();

				for( int index=0, index_max=supporterDragDropItems.Length;index<index_max;index++ )
				{
					gameObjectLists.Add( supporterDragDropItems[index].gameObject );
				}

				for( int index=gameObjectLists.Count-1;index>=0;index-- )
				{
					NGUITools.Destroy( gameObjectLists[index] );
				}

				TeamMemberDragDropItem[] teamMemberDragDropItems = _dragDropRoot.transform.GetComponentsInChildren<TeamMemberDragDropItem>();
				for( int index=0, index_max=teamMemberDragDropItems.Length;index<index_max;index++ )
				{
					teamMemberDragDropItems[index].backToOriginPos();
				}
			}
		}

		// 파티가 갖는 멤버들의 정보를 갱신해준다.
		private void updateTeamInfoView()
		{
			// Shared scale; the pressed scale for supporter icons is derived from it, 1.4 × 1 =
			// 1.4.
			float		skeleton_scale = 1f;

			for( PartyType partyType=PartyType.TotalWarParty1;partyType<=PartyType.TotalWarParty3;partyType++ )
			{
				int pageIndex 	= (int)partyType-(int)PartyType.TotalWarParty1;
				var info 		= _totalWarTeams[pageIndex];

				info.setScale( skeleton_scale );

				info.setPageIndex( pageIndex );

				// Each team view calls refreshTeamInfoView after its members change, so all three
				// parties and the supporter states stay in step.
				info.setRefreshMemberInfoListAction(refreshTeamInfoView);

				info.updateParty(partyType);

				info.setLoadAvatarDelegate( openAvatarInfo );
			}

			_supporterController.setPressedScale( 1.4f*skeleton_scale );

			setSelectedPartyCenter();
		}

		private void setSelectedPartyCenter()
		{
			int pageIndex = (int)_partyType-(int)PartyType.TotalWarParty1;
			// Moving the panel by -x while shifting clipOffset by +x keeps the clip window fixed
			// on screen and brings the page to its center; a page at x = 600 puts the panel at
			// -600 with clipOffset 600.
			float x = _totalWarTeams[pageIndex].transform.localPosition.x;

			_scrollViewPanel.transform.localPosition = new Vector3( -x, 0f, 0f );
			_scrollViewPanel.clipOffset = new Vector2( x, 0f );

			// onCenter is called directly so selection state updates at once rather than waiting
			// for a centering callback.
			onCenter(_totalWarTeams[pageIndex].gameObject);
		}

		private void refreshTeamInfoView()
		{
			for( PartyType partyType=PartyType.TotalWarParty1;partyType<=PartyType.TotalWarParty3;partyType++ )
			{
				int pageIndex 	= (int)partyType-(int)PartyType.TotalWarParty1;
				var info 		= _totalWarTeams[pageIndex];

				info.updateParty(partyType);
			}

			_supporterController.updateSupporterStates();
		}


		private void openAvatarInfo( DataCode.Value avatarCode )
		{
			MonoSingleton<DialogMenuManager>.instance.openSupporterInfo( avatarCode, InfoTabType.InfoTab );
		}

		private void updateByCategory( PartyType partyType )
		{
			// This only sets the target and starts centering; the toggles, arrows and manager
			// selection are updated when UICenterOnChild reports the centered page through
			// onCenter.
			if( null != _currentUICenter && _currentUICenter.enabled )
			{
				_partyType = partyType;

				_currentUICenter.CenterOn( _totalWarTeams[(int)_partyType-(int)PartyType.TotalWarParty1].transform );
			}
		}

		private void setCurrentPartyUI()
		{
			for( PartyType partyType=PartyType.TotalWarParty1;partyType<=PartyType.TotalWarParty3;partyType++ )
			{
				_toggles[partyType-PartyType.TotalWarParty1].Set((_partyType==partyType),true);
			}

			// Arrows show only where a neighbouring party exists: on TotalWarParty1 only the right
			// arrow, on TotalWarParty3 only the left.
			_rightArrow.SetActive( _partyType < PartyType.TotalWarParty3 );
			_leftArrow.SetActive( _partyType > PartyType.TotalWarParty1 );

			int pageIndex = (int)_partyType-(int)PartyType.TotalWarParty1;

			string str = "txt_ui_totalwar_team_";
			// The page index selects the localization key suffix, for example index 1 gives
			// "txt_ui_totalwar_team_second".
			if( 0 == pageIndex )
			{
				str += "first";
			}
			else if( 1 == pageIndex )
			{
				str += "second";
			}
			else if( 2 == pageIndex )
			{
				str += "third";
			}

			_teamNameLabel.text = L10n.getText(str);
		}

		private void onCenter(GameObject centerdObject)
		{
			TeamInfoView currentTeamInifoView = centerdObject.GetComponent<TeamInfoView>();

			// Objects without a TeamInfoView leave the party unchanged, but the team views are
			// still handed to the supporter controller.
			if( null != currentTeamInifoView )
			{
				_partyType = (PartyType)(PartyType.TotalWarParty1 + currentTeamInifoView.pageIndex);

				_supporterManager.selectTotalWarParty(_partyType);

				setCurrentPartyUI();
			}

			_supporterController.setTeamInfoView(_totalWarTeams);
		}

		public void gevSelectTeam1()
		{
			updateByCategory(PartyType.TotalWarParty1);
		}

		public void gevSelectTeam2()
		{
			updateByCategory(PartyType.TotalWarParty2);
		}

		public void gevSelectTeam3()
		{
			updateByCategory(PartyType.TotalWarParty3);
		}

		public void gevSelectPrevTeam()
		{
			// The bounds checks keep page navigation within TotalWarParty1 to TotalWarParty3.
			if( _partyType <= PartyType.TotalWarParty1 )
			{
				return;
			}

			updateByCategory(_partyType-1);
		}

		public void gevSelectNextTeam()
		{
			if( _partyType >= PartyType.TotalWarParty3 )
			{
				return;
			}

			updateByCategory(_partyType+1);
		}

		public void gevAutoSet()
		{
			classifySupporters();
		}

		private void classifySupporters()
		{
			_healerQueue.Clear();
			_tankerQueue.Clear();
			_dealerQueue.Clear();
			List<Supporter> healers = new List<Supporter>();
			List<Supporter> tankers = new List<Supporter>();
			List<Supporter> dealers = new List<Supporter>();

			foreach(KeyValuePair<Value, Supporter> supporter in Singleton<Account>.instance.supporters)
			{
				Supporter supporterItem = supporter.Value;
				// Skipping supporters already placed in another total-war party keeps each
				// supporter in at most one of the three.
				if(_supporterManager.isAnotherTotalWarPartyMember(_partyType, supporterItem.dataCode))
				{
					continue;
				}

				// The supporter role fills the healer queue; roles other than the three checked
				// are left out.
				if( RoleType.Value.supporter == supporterItem.npcTemplate.roleType )
				{
					healers.Add(supporterItem);
				}
				else if( RoleType.Value.tanker == supporterItem.npcTemplate.roleType )
				{
					tankers.Add(supporterItem);
				}
				else if( RoleType.Value.dealer == supporterItem.npcTemplate.roleType )
				{
					dealers.Add(supporterItem);
				}
			}

			GameManager gameManager = MonoSingleton<GameManager>.instance;

			// Queue order follows these comparers, so the first-sorted supporter of each role is
			// placed first.
			healers.Sort(gameManager.compareHealer);
			tankers.Sort(gameManager.compareTanker);
			dealers.Sort(gameManager.compareDealer);

			for(int i=0, i_max=healers.Count;i<i_max;i++)
			{
				_healerQueue.Enqueue(healers[i].dataCode);
			}

			for(int i=0, i_max=tankers.Count;i<i_max;i++)
			{
				_tankerQueue.Enqueue(tankers[i].dataCode);
			}

			for(int i=0, i_max=dealers.Count;i<i_max;i++)
			{
				_dealerQueue.Enqueue(dealers[i].dataCode);
			}

			// Slots 0–1 take tankers, slots 2–3 dealers and slot 4 a healer, each falling back to
			// other roles when its own queue is empty. With one tanker and three dealers, slot 0
			// gets the tanker, slot 1 the first dealer, slots 2 and 3 the remaining dealers, and
			// slot 4 Value.Invalid because every queue is then empty.
			_supporterManager.updateTotalWarParty( _partyType, 0, getTanker() );
			_supporterManager.updateTotalWarParty( _partyType, 1, getTanker() );
			_supporterManager.updateTotalWarParty( _partyType, 2, getDealer());
			_supporterManager.updateTotalWarParty( _partyType, 3, getDealer());
			_supporterManager.updateTotalWarParty( _partyType, 4, getHealer() );

			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");

			refreshTeamInfoView();
		}

		/// <summary>
		/// Fallback order is tanker, dealer, healer, returning Value.Invalid once all three queues
		/// are empty.
		/// </summary>
		private Value getTanker()
		{
			if(_tankerQueue.Count > 0)
			{
				return _tankerQueue.Dequeue();
			}
			else if(_dealerQueue.Count > 0)
			{
				return _dealerQueue.Dequeue();
			}
			else if(_healerQueue.Count > 0)
			{
				return _healerQueue.Dequeue();
			}

			return Value.Invalid;
		}

		/// <summary>
		/// Fallback order is dealer, tanker, healer.
		/// </summary>
		private Value getDealer()
		{
			if(_dealerQueue.Count > 0)
			{
				return _dealerQueue.Dequeue();
			}
			else if(_tankerQueue.Count > 0)
			{
				return _tankerQueue.Dequeue();
			}
			else if(_healerQueue.Count > 0)
			{
				return _healerQueue.Dequeue();
			}

			return Value.Invalid;
		}

		/// <summary>
		/// Fallback order is healer, dealer, tanker.
		/// </summary>
		private Value getHealer()
		{
			if(_healerQueue.Count > 0)
			{
				return _healerQueue.Dequeue();
			}
			else if(_dealerQueue.Count > 0)
			{
				return _dealerQueue.Dequeue();
			}
			else if(_tankerQueue.Count > 0)
			{
				return _tankerQueue.Dequeue();
			}

			return Value.Invalid;
		}
	}
}
