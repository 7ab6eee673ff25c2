using UnityEngine;
using System;
using Rs2;
using Rs2.Protocol;
#if UNITY_5_3_OR_NEWER && !UNITY_EDITOR
using UnityEngine.Purchasing;
#endif

namespace Rs2
{
	public class SupporterSkillLevelUpPopup : MonoBehaviour
	{
		[SerializeField] UISprite		skillIcon;
		[SerializeField] UILabel		title;
		[SerializeField] UILabel		level;
		[SerializeField] UILabel		activation;
		[SerializeField] UILabel		type;
		[SerializeField] UILabel		effectRange;
		[SerializeField] UILabel		coolTime;
		[SerializeField] UILabel		consumeCP;
		[SerializeField] UILabel		earnCP;
		[SerializeField] UILabel		desc;
		
		[SerializeField] UISprite		essenceIcon;
		[SerializeField] UILabel		essenceName;
		[SerializeField] UILabel		retainUsingCounts;
		[SerializeField] UILabel		targetUseCounts;

		Supporter				_supporter				= null;
		NpcTemplate				_npcTemplate			= null;
		SkillGroupTemplate		_activeSkillGroupTemplate;		// default skillDataCode
		int						_targetActiveSkillLevel	= 0;
		int						_defaultActiveSkillLevel= 0;
		int						_defaultElementEssenceCount = 0;
		DialogEquipment			_dialogEquipment		= null;
	

		public int targetActiveSkillLevel
		{
			get { return _targetActiveSkillLevel; }
		}
		public Supporter supporter
		{
			get { return _supporter; }
		}


		public void setTargetAvatar( DataCode.Value supporterCode )
		{
			_supporter				= Singleton< Account >.instance.getSupporter( supporterCode );
			_npcTemplate			= BaseDataTable< NpcTable, NpcTemplate, DataCode.Value >.instance.getTemplate( _supporter.dataCode );

			if( null != _supporter.activeSkill )
			{
				_defaultActiveSkillLevel = _supporter.activeSkill.level;
			}
			else
			{
				_defaultActiveSkillLevel = 1;
			}

			_targetActiveSkillLevel = _defaultActiveSkillLevel;

			updateContents( );	
		}

		public void setDialogEquipment( DialogEquipment dialogEquipment )
		{
			_dialogEquipment = dialogEquipment;
		}


		string getChangedColorString( int defaultValue, int currValue )
		{
			if( defaultValue != currValue )
			{
				return string.Format( "[49EE30]{0}[-]", currValue );
			}
			else
			{
				return string.Format( "[FFFFFF]{0}[-]", currValue );
			}
		}

		void updateContents( )
		{
			DataCode.Value	defaultDataCode					= _npcTemplate.getSupportersActiveSkill( );
			_activeSkillGroupTemplate						= BaseDataTable< SkillGroupTable, SkillGroupTemplate, DataCode.Value >.instance.getTemplate( defaultDataCode );
			SkillTemplate	defaultSkillTemplate			= BaseDataTable< SkillTable, SkillTemplate, DataCode.Value >.instance.getTemplate( SkillCode.make( _activeSkillGroupTemplate.skillGroupCode , _defaultActiveSkillLevel) );

			Color			strColor						= _targetActiveSkillLevel - _defaultActiveSkillLevel > 0 ? Colors.itemUpper : Colors.normalColor;
			string			str								= L10n.parseSubDescText( _activeSkillGroupTemplate.skillGroupCode, _targetActiveSkillLevel, strColor, _supporter.currentLevel );
			string[]		strs							= ContentHelper.Etc.divideString( str, "\n" );
			strs											= ContentHelper.Etc.changeNormalColor( strs, Colors.skillSubDescNormal );

			int				strLines						= strs.Length;
						
			KeyValue		sprite							= _activeSkillGroupTemplate.getSkillIconInfo( );

			ElementType		elementType						= _npcTemplate.elementType;


			DataCode.Value	essenceCode						= ConsumableItemCode.getDataCode( 5, (int)elementType );
			int				retainCounts					= Singleton< Account >.instance.inventory.getConsumeItemAmount( essenceCode );
			int				requestCounts					= SupporterSkillTable.getRequestEssence( _defaultActiveSkillLevel, _targetActiveSkillLevel );
				
			Gui.setSprite( skillIcon, sprite );

			string[]		descLines						= new string[1];
			for( int i = 0; i < strLines; ++i )
			{
				descLines[0] += strs[i];
				if( i >= ( strLines - 1 ) )
					continue;
				descLines[0] += "\n";
			}
			
			title.text				= L10n.getDataCodeName( _activeSkillGroupTemplate.skillGroupCode );
			level.text				= getChangedColorString( _defaultActiveSkillLevel, _targetActiveSkillLevel );
			consumeCP.text			= defaultSkillTemplate.entry.cp_use.ToString( );
			earnCP.text				= defaultSkillTemplate.entry.cp_get.ToString( );
			activation.text			= ContentHelper.Skill.getCategoryName( SkillCategory.Value.Active );
			type.text				= ContentHelper.Skill.getRoleTypeName( defaultSkillTemplate.skillRoleType );
			effectRange.text		= defaultSkillTemplate.entry.effective_distance.ToString( );
			coolTime.text			= defaultSkillTemplate.entry.cooldown_time.ToString( );
			desc.text				= descLines[0];
				
			essenceIcon.spriteName	= ContentHelper.Essence.getEssenceIconName( elementType );
			essenceName.text		= L10n.getDataCodeName( essenceCode );

			retainUsingCounts.text	= string.Format("{0} / {1:N0}", L10n.toIntString( retainCounts ), ( retainCounts < requestCounts ? string.Format("[FF0000]{0}[-]", L10n.toIntString( requestCounts ) ) : L10n.toIntString( requestCounts ) ));
			targetUseCounts.text	= string.Format( "Lv{0}", _targetActiveSkillLevel );
		}

		void updateResult( Rs2.Protocol.SupporterSkillLevelupResult result )
		{
			_supporter.setActiveSkillLevel( result.level );

			DataCode.Value		essenceDataCode					= ConsumableItemCode.getDataCode( 5, (int)_npcTemplate.elementType );

			Account account						= Singleton< Account >.instance;
			account.inventory.decreaseAmount( essenceDataCode, result.consumptionCount );

			setTargetAvatar( supporter.dataCode );

			AlertMessage.showBottomMessage( string.Format( L10n.getText("txt_alert_msg_supporter_skill_level_up") , L10n.getDataCodeName( _activeSkillGroupTemplate.skillGroupCode ) , _targetActiveSkillLevel ) , Color.green );
		}

		void ackSupporterSkillLevelUp( RequestResultCode result, Rs2.Protocol.SupporterSkillLevelupResult value, System.Action retryCallback )
		{
			if( SessionManager.isOK( result ) )
			{
				updateResult( value );
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction( result, retryCallback );
			}
		}

		void reqSupporterSkillLevelUp( )
		{
			MonoSingleton< SessionManager >.instance.supporterSkillLevelUp( Singleton< Account >.instance.id,  (uint)_supporter.dataCode, _defaultActiveSkillLevel, _targetActiveSkillLevel, ackSupporterSkillLevelUp );
		}

		public void gevSubtraction( )
		{
			while( true )
			{
				_targetActiveSkillLevel--;
				if( _defaultActiveSkillLevel > _targetActiveSkillLevel )
				{
					_targetActiveSkillLevel = _defaultActiveSkillLevel;
					break;
				}
				break;
			}
			updateContents( );
		}

		public void gevAddition( )
		{
			while( true )
			{
				_targetActiveSkillLevel++;

				if( BaseDataTable< SupporterSkillTable, SupporterSkillTemplate, string >.instance.templateCount < _targetActiveSkillLevel )
				{
					_targetActiveSkillLevel = BaseDataTable< SupporterSkillTable, SupporterSkillTemplate, string >.instance.templateCount;
					break;
				}
				break;
			}
			updateContents( );
		}

		public void gevApplyLevelUp( )
		{
			if( _defaultActiveSkillLevel >= _targetActiveSkillLevel )
				return;

			ElementType				elementType				= _npcTemplate.elementType;
			DataCode.Value			essenceDataCode			= ConsumableItemCode.getDataCode( 5, (int)elementType );
			
			int						requestEssence			= SupporterSkillTable.getRequestEssence( _defaultActiveSkillLevel, _targetActiveSkillLevel );
			int						retainEssence			= Singleton< Account >.instance.inventory.getConsumeItemAmount( essenceDataCode );
			if( retainEssence < requestEssence )
			{
				MonoSingleton<CommonMessageBox>.instance.showOk( string.Format( L10n.getText("txt_warning_essence_not_enough_type"), L10n.getDataCodeName( essenceDataCode ), ContentHelper.Etc.getElementName(elementType) ), null);

				return;
			}

			PaymentMethod method = (PaymentMethod)(elementType + 90);

			MonoSingleton<CommonPayBox>.instance.purchaseTextOnly (
				method,
				(uint)requestEssence,
				L10n.getText("txt_ui_skill_level_up"),
				string.Format(L10n.getText("txt_msg_skill_level_up"), L10n.getDataCodeName(_activeSkillGroupTemplate.skillGroupCode) , L10n.getText("txt_ui_skill_level_up") , _defaultActiveSkillLevel , _targetActiveSkillLevel ),
				onPayBoxAction
			);
		}

		public void gevClose( )
		{
			_dialogEquipment.reloadAvatar( _supporter.dataCode );

			gameObject.SetActive( false );
		}
		void onPayBoxAction( PaymentMessageBoxAction actionType )
		{
			if( actionType == PaymentMessageBoxAction.PurchaseOk )
			{
				reqSupporterSkillLevelUp( );
			}
		}
	}
}
