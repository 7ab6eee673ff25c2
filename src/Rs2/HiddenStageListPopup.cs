/*
 * Popup that lists the active avatar's hidden stages in a grid and marks those found in the
 * avatar's new list. Each enable rebuilds the grid. Each disable empties the new list, so items
 * show as new only until the popup is next hidden. Pressing an item closes the popup and then
 * raises changeCenter with that stage code.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	public class HiddenStageListPopup : MonoBehaviour {
		public delegate void ChangeCenter(Value hiddenStageCode);
		
		public event ChangeCenter changeCenter;
		
		[SerializeField]
		GridController gridCtrl;
		
		 void  OnEnable (){
			updateScrollItems();
		}
		
		 void  OnDisable (){
			Singleton<Account>.instance.activeAvatar.newHiddenList.Clear();
		}
		
		 void  updateScrollItems (){
			gridCtrl.removeAllItem();
			
			foreach( var cols in Singleton<Account>.instance.activeAvatar.hiddenStages) {
				addItemToScroll(cols.Value,isInNewList(cols.Key));
			}
			
			
			gridCtrl.reposition();
			
		}
		
		 void  addItemToScroll ( Rs2.Protocol.HiddenStageInfo stageInfo , bool isNew  ){
			GameObject newObject = gridCtrl.addItem(false);
			HiddenStageListItem item = newObject.GetComponent<HiddenStageListItem>();
			item.setItem (stageInfo,isNew);
			item.buttonPressed+=this.itemButtonPressed;
		}
		
		 /// <summary>
		 /// Linear scan that compares codes with ==. An empty list yields false.
		 /// </summary>
		 bool  isInNewList ( DataCode.Value stageCode  ){
			List<DataCode.Value> newList =   Singleton<Account>.instance.activeAvatar.newHiddenList;
			for(int i=0;i<newList.Count;++i){
				if(newList[i]==stageCode){
					return true;
				}
			}
			return false;
		}
		
		 void  itemButtonPressed ( DataCode.Value hiddenStageCode  ){
            gevClose();
            // changeCenter is invoked without a null check, so a subscriber has to be attached
            // before any item is pressed.
            changeCenter(hiddenStageCode);
		}
		
		
		//=================================gui event
		
		public void  gevClose (){
			this.gameObject.SetActive(false);
		}
		
		
		
        
	}
}
