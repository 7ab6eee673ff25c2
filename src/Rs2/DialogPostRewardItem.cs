/*
 * Fills one reward row from a data code and a count. NPC codes show a card icon texture; other
 * codes show an item sprite with its grade. A quest reward of the cash point code can swap its
 * label for a daily-retention message when the computed total reaches the maximum.
 */
using UnityEngine;

namespace Rs2 {
	public class DialogPostRewardItem : MonoBehaviour
	{
		public GUIPostRewardItem guiLinker;
		
		public void setData(DataCode.Value value , int count, bool isQuestReward = false )
		{
			updateContents( value, count, isQuestReward );
		}
		
		void updateContents(DataCode.Value value , int count, bool isQuestReward)
		{
			// Decides which icon widgets are visible; only one kind of icon is visible per row.
			bool isSupporter = DataCode.getCodeType( value ) == CodeType.Value.Npc;
			
			if( isSupporter == true )
			{
				NpcTemplate template = NpcTable.instance.getTemplate(value);
				
				Texture tex = MonoSingleton<ResourceManager>.instance.loadCardIconTexture( template.iconName );
				guiLinker.supporterIcon.mainTexture = tex;
			}
			else
			{
				guiLinker.itemIcon.atlas = ContentHelper.Item.getAtlas( value );
				guiLinker.itemIcon.spriteName = ContentHelper.Item.getIconName( value );
				guiLinker.itemGrade.spriteName = ContentHelper.Item.getGradeSpriteName( value );
			}
			
			guiLinker.supporterIcon.gameObject.SetActive( isSupporter );
			guiLinker.itemIcon.gameObject.SetActive( !isSupporter );
			guiLinker.itemGrade.gameObject.SetActive( !isSupporter );
			
			if( isQuestReward == true && PropertyTable.cashPointCode == value )
			{
				uint cashPoint = Account.instance.cashPoint;
				// Adds two points per elapsed server hour, counting the current hour. For example,
				// cashPoint 10 at hour 5 gives 10 + 6×2 = 22, which is then compared against
				// countMaxCashPoint.
				int currentCash = (int)cashPoint + (TimeManager.serverTime.Hour + 1) * 2;
				if( currentCash >= PropertyTable.countMaxCashPoint)
				{
					setQuestRewardCashPointLabeling( value, count );
				}
				else
				{
					setRewardLabeling( value, count );
				}
			}
			else
			{
				setRewardLabeling( value, count );
			}
		}
		
		void setQuestRewardCashPointLabeling( DataCode.Value value , int count )
		{
			guiLinker.itemCount.text = ContentHelper.Item.getItemCount( value , count );
			guiLinker.itemName.text =  L10n.getText( "txt_msg_over_daily_retention" );
		}
		
		void setRewardLabeling( DataCode.Value value , int count )
		{
			string itemCount = ContentHelper.Item.getItemCount( value , count );
			// Shows "Name x Count" when the count text is not empty, and otherwise just the name;
			// the count label gets the same text either way.
			if ( false == string.IsNullOrEmpty( itemCount ) )
				guiLinker.itemName.text = string.Format( "{0} x {1}" , ContentHelper.Item.getItemName( value ) , itemCount );
			else
				guiLinker.itemName.text = ContentHelper.Item.getItemName( value );			
			
			guiLinker.itemCount.text = itemCount;
		}
	}
}
