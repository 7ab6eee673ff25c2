/*
 * Lists every sprite of the guild mark atlas as a selectable grid item, tracks the chosen sprite
 * name and reports it through eventSelectedMark. initialize rebuilds the list with the current
 * mark passed to each item, item clicks update the selection, and the change button passes the
 * choice on only when the player is allowed to change it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
      [Serializable]
      public class GUIGuildSelectMarkBase : MonoBehaviour
      {
		public delegate void dSelectedMark(string markName);
		public dSelectedMark eventSelectedMark;

		//-----------------------------
		// GUIComponent
		//-----------------------------
		[SerializeField] public GridController gridCtrl;
		[SerializeField] public UIScrollView scrollView;
		[SerializeField] public UIButton changeMarkButton;
		
		//-----------------------------
		// Variables
		//-----------------------------
		public string selectedMarkName { get; private set; }
		List<DialogGuildMarkListItem> markItems = new List<DialogGuildMarkListItem>();

		public void initialize(string markName)
		{
			selectedMarkName = markName;
			
			removeAllMarkItem();
			
			DialogGuildMarkListItem item;
			GameObject tempGuiItem;
			UIAtlas tempAtlas;
			int spriteSize;
			
			// The first item is created on its own because its sprite's atlas supplies the sprite
			// count for the rest, so at least one item exists even if the atlas has no sprites.
			tempGuiItem = gridCtrl.addItem(false);
			item = tempGuiItem.GetComponent<DialogGuildMarkListItem>();
			item.setInitValue(0, selectedMarkName);
			item.eventIsSelected += markSelected;
			markItems.Add(item);
			
			tempAtlas = item.markSprite.atlas;
			spriteSize = tempAtlas.GetListOfSprites().size;
			// Item i is stored at markItems[i], which markSelected relies on to match
			// selectedIndex to a position.
			for (int i = 1; i < spriteSize; i++)
			{
				tempGuiItem = gridCtrl.addItem(false);
				item = tempGuiItem.GetComponent<DialogGuildMarkListItem>();
				item.setInitValue(i, selectedMarkName);
				item.eventIsSelected += markSelected;
				markItems.Add(item);
			}
			
			gridCtrl.reposition();
			scrollView.ResetPosition();
		}
		
		public void markSelected(string spriteName, int selectedIndex)
		{
			selectedMarkName = spriteName;
			for (int i = 0; i < markItems.Count; i++)
			{
				markItems[i].setSelection(selectedIndex == i);
			}
		}
		
		void removeAllMarkItem()
		{
			for (int i = 0; i < markItems.Count; i++)
				markItems[i].eventIsSelected -= markSelected;
			
			markItems.Clear();
			gridCtrl.removeAllItem();
		}

		//
		// Events from GUI.
		//
		public void gevClose()
		{
			eventSelectedMark(string.Empty);
		}
		
		public void gevChangedGuildMark()
		{
			var account = Singleton<Account>.instance;
			
			// Only a guild member who is not a manager is stopped here; players outside a guild
			// and managers reach the event.
			if (account.isGuildJoined() && account.isGuildManager == false)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_manager_only"), null);
				return;
			}
			
			eventSelectedMark.Invoke(selectedMarkName);
		}
      }
}
