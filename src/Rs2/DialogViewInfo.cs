using System;
using Rs2.Protocol;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
	/// <summary>
	/// Shows another player's avatar and up to three helper slots; opening a slot's detail view
	/// hides the main contents until the view is closed.
	/// </summary>
	public class DialogViewInfo : DialogBase
	{
		// Unity linker.
		[SerializeField]
		GUIDialogViewInfo guiLinker;

		// Members.
		OtherUserInfo					userInfo = null;

		// 서포터 정보.
		System.Collections.Generic.Dictionary<NormalPartySlot, Supporter> dicSupporters = new System.Collections.Generic.Dictionary<NormalPartySlot, Supporter>();

		// Object.
		DialogSupporterDetail			supporterDetail = null;

		// Static 유저 정보.
		public static AvatarBase		avatarBase
		{
			get;
			private set;
		}

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			init( L10n.getText("txt_ui_user_info"), gameObject );

			setAttachSupporterDetail();

			updateContents();
		}

		public override void onDeactivateDialogMenu()
		{
			// Cleared on close so the static avatar does not outlive the dialog.
			avatarBase = null;

			base.onDeactivateDialogMenu();
		}

		public void open( OtherUserInfo info )
		{
			if( info == null ) return;

			userInfo = info;

			updateContents();
		}

		/// <summary>
		/// 정보 갱신.
		/// </summary>
		private void updateContents()
		{
			uiUpdate();

			// The UI is refreshed even when no user is set, so an empty dialog still draws.
			if( userInfo == null ) return;

			// 플레이어 등록.
			CodeType.Value playerType = DataCode.getCodeType(userInfo.avatarInfo.playerDataCode);
			// Only player data codes build an avatar; any other type leaves the helper slots as
			// they were.
			if( CodeType.Value.Player != playerType ) return;

			Avatar avatarInfo = new Avatar(userInfo);
			avatarBase = avatarInfo;

			if( guiLinker.characterInfo.apply( avatarBase, false, false ) )
			{
				gameObject.SetActive( true );
			}

			dicSupporters.Clear();

			// 서포터 등록.
			if( userInfo.supporterList.Count > 0 )
			{
				if( userInfo.supporterList[0] != null )
				{
					dicSupporters.Add(NormalPartySlot.Main, new Supporter(userInfo.supporterList[0]));
				}
				if( userInfo.supporterList.Count > 1 && userInfo.supporterList[1] != null )
				{
					dicSupporters.Add(NormalPartySlot.Sub, new Supporter(userInfo.supporterList[1]));
				}
			}

			for( int i = 0; i < 3; ++ i )
			{
				// Slots without a helper are hidden, which always includes slot 3 since only two
				// are registered.
				if( dicSupporters.ContainsKey( (NormalPartySlot)((byte)i) ) == false )
				{
					guiLinker.dlgSupporters[i].gameObject.SetActive(false);
					continue;
				}

				guiLinker.dlgSupporters[i].regist( (NormalPartySlot)((byte)i), dicSupporters[(NormalPartySlot)((byte)i)].dataCode );
				guiLinker.dlgSupporters[i].update( dicSupporters[(NormalPartySlot)((byte)i)], true );
			}
		}

		/// <summary>
		/// 서포터 상세보기 창 웬도우 인스턴스. ( 각 슬롯에 상세보기 버튼 이벤트 부착 )
		/// </summary>
		private void setAttachSupporterDetail()
		{
			// Runs once per dialog instance, so handlers are not attached twice and only one
			// detail view is created.
			if( null != supporterDetail ) return;

			for( int i = 0; i < guiLinker.dlgSupporters.Length; ++ i)
			{
				guiLinker.dlgSupporters[i].openDetailView += openDetailView;
			}

			Transform parent = gameObject.transform;

			GameObject spGo = Unity.instantiate( guiLinker.prefSupporterDetail, parent );
			supporterDetail = spGo.GetComponent<DialogSupporterDetail>();
			supporterDetail.closeEvent += revertConetents;
			spGo.SetActive( false );
		}

		/// <summary>
		/// 상세보기 활성화.
		/// </summary>
		private void turnOffContents()
		{
			setContents( false );
		}

		/// <summary>
		/// 상세보기 비활성화. ( 초기상태로 원복 )
		/// </summary>
		private void revertConetents()
		{
			setContents( true );
			updateContents();
		}

		private void setContents( bool state )
		{
			for( int i = 0; i < guiLinker.dialogContents.Length; ++ i )
			{
				guiLinker.dialogContents[i].SetActive( state );
			}
		}

		/// <summary>
		/// 서포터 상세보기.
		/// </summary>
		/// <param name="slot"></param>
		public void openDetailView( NormalPartySlot slot )
		{
			if( false == dicSupporters.ContainsKey( slot ) ) return;
			// A helper with data code zero has nothing to show, so the view stays closed.
			if( (int)dicSupporters[slot].dataCode == 0 ) return;

			supporterDetail.open( dicSupporters[slot] );
			// Main contents are hidden while the detail view is open; closing it runs
			// revertConetents, which restores and redraws them.
			turnOffContents();
		}
	}
}
