/*
 * Tooltip that shows a monster's portrait, element icon, level, name and role, placed under a
 * given transform at an offset. The scene overload takes the NPC code and level from the scene,
 * falling back to the boss, and then calls the code overload. That overload fills the widgets,
 * reparents the tooltip and shifts it left if it would pass the right screen edge.
 */
using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	public class MonsterInfoTooltip : MonoBehaviour
	{
		[SerializeField]
		GUIMonsterDetailInfo guiLinker;
		
		Camera uiRootCamera;
		
		
		/// <summary>
		/// Sets the and show.
		/// </summary>
		/// <param name='sceneTemplate'>
		/// Scene template.
		/// </param>
		/// <param name='monsterIndex'>
		/// Monster index.
		/// </param>
		/// <param name='targetParent'>
		/// Target parent.
		/// </param>
		/// <param name='offset'>
		/// Offset.
		/// </param>
		public void setAndShow(SceneTemplate sceneTemplate, int monsterIndex, Transform targetParent, Vector3 offset )
		{
			if(null==sceneTemplate ){
				return;
			}
			if(null==targetParent){
				return;
			}
			
			DataCode.Value NPC_TEMPLATE = sceneTemplate.getAppereanceNpcCode(monsterIndex);
			uint level = sceneTemplate.levelNormalMonster;
			
			// An index with no appearance NPC switches to the boss code and the boss level.
			if(NPC_TEMPLATE==Value.NONE){
				NPC_TEMPLATE = sceneTemplate.bossNpcCode;
				level = sceneTemplate.levelBossMonster;
			}
			
			setAndShow( NPC_TEMPLATE,  level, targetParent, offset);
		}
		
		public void setAndShow(Value mCode, uint level, Transform targetParent, Vector3 offset)
		{
			if(mCode==Value.NONE){
				return;
			}
			
			NpcTemplate npcTemplate = BaseDataTable<NpcTable, NpcTemplate, Value>.instance.getTemplate(mCode);
			if(npcTemplate == null){
				return;
			}
			
			guiLinker.monster.setInfo( npcTemplate);
			
			guiLinker.attributeIcon.spriteName = Elements.getIconName ( npcTemplate.elementType );
			
			guiLinker.level.text = string.Format("Lv{0}", level);
			
			guiLinker.name.text = L10n.getDataCodeName(mCode);
			
			guiLinker.type.text =  string.Format("{0} {1}", ContentHelper.Npc.getSubRoleTypeName(npcTemplate.subRoleType), ContentHelper.Npc.getRoleTypeName(npcTemplate.roleType)); 
			
			Transform myTransform = gameObject.transform;
			myTransform.parent = targetParent;
			
			myTransform.localPosition = offset;
			
			myTransform.localScale =  Vector.one3;
			
			
			// The UI camera is found once among the parents and then cached. Without a camera, no
			// edge correction happens.
			if(null==uiRootCamera){
				UICamera uiRoot =  (UICamera)NGUITools.FindInParents<UICamera>(this.gameObject);
				if(null!=uiRoot){
					uiRootCamera = uiRoot.GetComponent<Camera>();
				}
			}
			
			if(null!=uiRootCamera){
				
				
				Vector3 pos = myTransform.position;
				
				Vector3 localPosition = myTransform.localPosition;
				
				Vector3 screenPoint = uiRootCamera.WorldToScreenPoint( pos );
				// The right edge is taken as the centre's screen x plus half the background width.
				float tooltipRightSide = screenPoint.x + guiLinker.spriteBG.width/2f;
				
				if(  tooltipRightSide >= Screen.width ){
					// For example, with a screen width of 1280 and a right side of 1300, the
					// tooltip moves left by 25 (20 of overflow plus 5 of padding).
					localPosition.x -= tooltipRightSide - Screen.width+5;// screen width code contain white space;so we need additional padding :( 
				}
				
				myTransform.localPosition = localPosition;
				
			}
			
			setShow(true);
		}
		
		public void setShow( bool value  ){
			this.gameObject.SetActive( value);
		}
		
		
	}
}
