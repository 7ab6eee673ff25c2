/*
 * Unity popup for feeding supporter cards of one origin grade into that grade's compose stack, and
 * for summoning with stones once the stack is full. open fixes the grade, clears the selection and
 * rebuilds both grids. Selected cards live in _selectSupporter as card components in the select
 * grid, and the owned grid shows each supporter's count minus its selected amount. Each rebuild of
 * the owned grid recomputes the virtual stack, the essence and gold totals and the button mode
 * from that selection. composeRegisterPopup reports chosen amounts back through registSupporter,
 * and gevCompose sends the request and applies its result locally.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
	public class ComposePopup :	UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Number of essence rows shown and checked, elements 0 to 6; _needEssenceAmount has eight
		/// slots but only these seven are displayed or compared.
		/// </summary>
		const int essenceTypeCount = 7;

		[UnityEngine.SerializeField]
		GUIComposePopup guiLinker;
		
		[UnityEngine.SerializeField]
		GridController haveSupporterGrid;

		[UnityEngine.SerializeField]
		UIScrollView haveSupporterScrollview;

		[UnityEngine.SerializeField]
		GridController selectSupporterGrid;

		[UnityEngine.SerializeField]
		UIScrollView selectSupporterScrollview;

		[UnityEngine.SerializeField]
		ComposeRegisterPopup composeRegisterPopup;

		public System.Action updateCallBack;

		void Awake()
		{
			// Wiring runs in Awake so the close button and the register popup's callbacks reach
			// this instance before open is first called.
			GetComponent<GUIDepthObject>().closeEvent = gevClose;
			composeRegisterPopup.regist = registSupporter;
			composeRegisterPopup.revertEvolved = revertEvolvedUpdateList;
		}

		ItemGrade.Value _currentComposeGrade;
		/// <summary>
		/// Clears the old selection first so the owned counts built below are not reduced by cards
		/// picked during an earlier opening. The title shows the name and colour of the grade one
		/// step above the composed one.
		/// </summary>
		public void open( ItemGrade.Value grade )
		{
			_selectSupporter.Clear();

			_currentComposeGrade = grade;
			gameObject.SetActive( true );

			guiLinker.cardIcon.spriteName = ContentHelper.Compose.getCardIconName( grade );

			string gradeName = ItemGrade.getText( grade + 1 ).makeColorNGUIText( Colors.getGradeColor( grade + 1 ) );
			guiLinker.title.text = string.Format( L10n.getText( "txt_ui_compose_supportergrade" ), gradeName );

			updateSortArrowUI();
			updateHaveSupporterList();
			updateSelectSupporterList();
			updateStack();
		}
		RoleType.Value _currentSortTab;
		/// <summary>
		/// Selecting the active tab again does nothing; RoleType.Value.Invalid means no role
		/// filter.
		/// </summary>
		void changeSortTab( RoleType.Value sortTab )
		{
			if( _currentSortTab == sortTab )
				return;

			_currentSortTab = sortTab;

			updateHaveSupporterList();
		}
		
		/// <summary>
		/// Sum of currentAmount over all selected cards: the stack the current selection would add.
		/// updateVirtualStack rebuilds it.
		/// </summary>
		int _virtualStack;

		bool _ascendingSort;

		/// <summary>
		/// Essence needed per element, indexed by (int)ElementType. updateMaterial zeroes and
		/// refills it.
		/// </summary>
		int[] _needEssenceAmount = new int[8];

		int _needGold;

		/// <summary>
		/// Rebuilds the owned grid from the account. Supporters whose origin grade differs from the
		/// composed grade are skipped, and so are those outside the active role tab.
		/// </summary>
		void updateHaveSupporterList()
		{
			haveSupporterGrid.removeAllItem();
			
			Account account = Singleton<Account>.instance;

			var allSupporter = account.supporterValues;
			for( int i=0; i<account.supporterCount; ++i )
			{
				Supporter supporter = allSupporter[i];
				if( supporter.npcTemplate.npcOriginGrade != _currentComposeGrade )
					continue;

				if( _currentSortTab != RoleType.Value.Invalid && supporter.npcTemplate.roleType != _currentSortTab )
					continue;

				GameObject supporterObject = haveSupporterGrid.addItem( false );
				ComposeCardItem supporterCard = supporterObject.GetComponent<ComposeCardItem>();

				// Subtracting the selected amount keeps a card from being counted both here and in
				// the select grid.
				int selectSupporterCount = selectSupporterAmount( supporter.supporterId );
				int cardCount = supporter.cardCount - selectSupporterCount;

				// Card names carry a zero-padded count for ordering. With count 3, ascending gives
				// "0003" and descending gives 32767-3 = "32764", so larger counts get smaller
				// names.
				if( _ascendingSort )
					supporterCard.name = cardCount.ToString( "D4" );
				else
					supporterCard.name = ( short.MaxValue - cardCount ).ToString( "D4" );

				supporterCard.setAvatarCard( supporter, cardCount );
				supporterCard.callback = selectSupporter;
			}
			haveSupporterGrid.reposition();
			haveSupporterScrollview.ResetPosition();
			
			// Totals are recomputed after every rebuild, since all three steps read
			// _selectSupporter.
			updateVirtualStack();
			updateMaterial();
			updateButtonState();
		}

		List<ComposeCardItem> _selectSupporter = new List<ComposeCardItem>();

		/// <summary>
		/// Recreates the selected cards in the select grid and swaps _selectSupporter for the new
		/// components, so later lookups and removals act on cards that are in the grid. This grid
		/// always orders cards by amount, largest first.
		/// </summary>
		void updateSelectSupporterList()
		{
			selectSupporterGrid.removeAllItem();

			List<ComposeCardItem> newSelectSupporter = new List<ComposeCardItem>();

			for( int i=0; i<_selectSupporter.Count; ++i )
			{
				ComposeCardItem selectSupporter = _selectSupporter[i];

				GameObject supporterObject = selectSupporterGrid.addItem( false );
				ComposeCardItem supporterCard = supporterObject.GetComponent<ComposeCardItem>();

				supporterCard.setAvatarCard( selectSupporter.supporter, selectSupporter.currentAmount );
				supporterCard.name = ( short.MaxValue - selectSupporter.currentAmount ).ToString( "D4" );

				supporterCard.callback = removeSupporter;
				newSelectSupporter.Add( supporterCard );
			}
			_selectSupporter.Clear();
			_selectSupporter = newSelectSupporter;

			selectSupporterGrid.reposition();
			selectSupporterScrollview.ResetPosition();
		}

		/// <summary>
		/// Shows the stored stack plus the virtual stack against the grade maximum. For example,
		/// stored 4, virtual 3 and max 10 give "7/10" and a bar at 0.7. When the total is 0 the bar
		/// stays at 0.
		/// </summary>
		void updateStack()
		{
			int currentStack = Singleton<Account>.instance.getComposeStack( _currentComposeGrade );
			int maxStackCount = ContentHelper.Compose.getGradeMaxStack( _currentComposeGrade );
			int totalStack = currentStack + _virtualStack;

			float progress = 0.0f;

			if( totalStack > 0 )
				progress = (float)totalStack /(float)maxStackCount;

			guiLinker.stackLabel.text = string.Format( "{0}/{1}", totalStack, maxStackCount );
			guiLinker.stackProgress.value = progress;
		}

		/// <summary>
		/// Totals cost per selected card. Two cards of the same element with amounts 2 and 3 and a
		/// needEssence of 5 need 25 essence of that element. Each row shows "needed/owned".
		/// </summary>
		void updateMaterial()
		{
			Account account = Singleton<Account>.instance;

			SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate( _currentComposeGrade );
			_needGold = 0;

			for( int i=0; i<_needEssenceAmount.Length; ++i )
			{
				_needEssenceAmount[i] = 0;
			}

			for( int i=0; i<_selectSupporter.Count; ++i )
			{
				ElementType element = _selectSupporter[i].supporter.npcTemplate.elementType;
				_needEssenceAmount[(int)element] += _selectSupporter[i].currentAmount * template.needEssence;
				_needGold += _selectSupporter[i].currentAmount * template.needGold;
			}

			for( int i=0; i<essenceTypeCount; ++i )
			{
				DataCode.Value essenceDataCode = ConsumableItemCode.getDataCode( (int)ConsumableItemType.Value.ElementEssence, i );
				guiLinker.essenceInfo[i].icon.spriteName = ContentHelper.Essence.getEssenceIconName( (ElementType)i );
				guiLinker.essenceInfo[i].amount.text = string.Format( "{0}/{1}", L10n.toIntString( _needEssenceAmount[i] ), L10n.toIntString( account.inventory.getConsumeItemAmount( essenceDataCode ) ) );
			}
			
			int needSummonStone = 0;
			// Stones are shown as needed only when the stored stack has reached the maximum; the
			// pending selection is not counted.
			if( account.getComposeStack( _currentComposeGrade ) >= ContentHelper.Compose.getGradeMaxStack( _currentComposeGrade ) )
				needSummonStone = template.needStone;

			DataCode.Value summonStoneDataCode = ConsumableItemCode.getDataCode( (int)ConsumableItemType.Value.ElementEssence, 201 );
			int currentSummonStone = account.inventory.getItemAmount( summonStoneDataCode );

			guiLinker.summonStone.amount.text = string.Format( "{0}/{1}", L10n.toIntString( needSummonStone ), L10n.toIntString( currentSummonStone ) );
		}

		/// <summary>
		/// Button mode depends only on the stored stack: compose costs gold until the maximum is
		/// reached, and after that it summons for stones.
		/// </summary>
		void updateButtonState()
		{
			if( Singleton<Account>.instance.getComposeStack( _currentComposeGrade ) < ContentHelper.Compose.getGradeMaxStack( _currentComposeGrade ) )
			{
				updateComposeButton();
			}
			else
			{
				updateSummonButton();
			}
		}

		void updateComposeButton()
		{
			guiLinker.paymentIcon.spriteName = ContentHelper.Compose.getPaymentIcon( false );
			guiLinker.paymentAmount.text = L10n.toIntString( _needGold );
			
			guiLinker.stateLabel.text = L10n.getText( "txt_ui_compose" );
		}

		void updateSummonButton()
		{
			guiLinker.paymentIcon.spriteName = ContentHelper.Compose.getPaymentIcon( true );

			SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate( _currentComposeGrade );

			guiLinker.paymentAmount.text = L10n.toIntString( template.needStone );
			guiLinker.stateLabel.text = L10n.getText( "txt_ui_summon" );
		}

		/// <summary>
		/// Summon branch: when the stored stack is full, only the stone count is checked and the
		/// selection is ignored. Compose branch: a selection is required, and every essence row and
		/// the gold total must be covered before the request is sent.
		/// </summary>
		public void gevCompose()
		{
			SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate( _currentComposeGrade );

			if( Singleton<Account>.instance.getComposeStack( _currentComposeGrade ) >= ContentHelper.Compose.getGradeMaxStack( _currentComposeGrade ) )
			{
				DataCode.Value itemCode = ConsumableItemCode.getDataCode( (int)ConsumableItemType.Value.ElementEssence, 201 );
				int currentStone = Singleton<Account>.instance.inventory.getItemAmount( itemCode );
				if( currentStone < template.needStone )
				{
					MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText( "txt_ui_compose_not_enough_summonstone" ) );
					return;
				}

				MonoSingleton<ContentManager>.instance.reqSupporterCompose( _currentComposeGrade, delegate( DataCode.Value dataCode )
				{
					updateStack();
					updateMaterial();

					showSummonSupporter( dataCode );

					if( updateCallBack != null )
						updateCallBack();
				} );
				return;
			}

			if( _selectSupporter.Count <= 0 )
				return;

			for( int i=0; i<essenceTypeCount; ++i )
			{
				DataCode.Value essenceDataCode = ConsumableItemCode.getDataCode( (int)ConsumableItemType.Value.ElementEssence, i );

				if( _needEssenceAmount[i] > Singleton<Account>.instance.inventory.getConsumeItemAmount( essenceDataCode ) )
				{
					MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText( "txt_ui_myth_cant_material_shortage" ) );
					return;
				}

				// The gold check sits inside the essence loop; its result is the same on every
				// pass.
				if( _needGold > Singleton<Account>.instance.gold )
				{
					MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText( "txt_msg_not_enough_gold" ) );
					return;
				}
			}

			// On success the server's point value becomes the stored stack and gold is updated
			// with an effect. Card counts and essences are then reduced locally from the
			// selection. The selection is cleared before the grids are rebuilt so owned counts are
			// not reduced twice.
			MonoSingleton<ContentManager>.instance.reqCompose( _currentComposeGrade, _selectSupporter, delegate( ComposeResult value )
			{
				Singleton<Account>.instance.setComposeStack( _currentComposeGrade, value.point );
				MonoSingleton<ContentManager>.instance.setGoldwithUIEffect( (uint)value.gold );

				guiLinker.composeEffect.Play();

				playEffect( value.compose_event > 0 );

				guiLinker.bonusCount.text = string.Format( L10n.getText( "txt_ui_compose_luckeffect" ), value.compose_event );

				for( int i=0; i<_selectSupporter.Count; ++i )
				{
					_selectSupporter[i].supporter.decreaseCardCount( _selectSupporter[i].currentAmount );

					DataCode.Value essenceDataCode = ConsumableItemCode.getDataCode( (int)ConsumableItemType.Value.ElementEssence, (int)_selectSupporter[i].supporter.npcTemplate.elementType );
					int needEssence = template.needEssence * _selectSupporter[i].currentAmount;

					Singleton<Account>.instance.inventory.decreaseAmount( essenceDataCode, needEssence );
				}
				_selectSupporter.Clear();

				updateHaveSupporterList();
				updateSelectSupporterList();

				if( updateCallBack != null )
					updateCallBack();
			} );
		}

		/// <summary>
		/// Closing is ignored while the compose animation plays.
		/// </summary>
		public void gevClose()
		{
			if( !guiLinker.composeEffect.isPlaying )
				gameObject.SetActive( false );
		}

		public void gevSortNone()
		{
			changeSortTab( RoleType.Value.Invalid );
		}

		public void gevSortTanker()
		{
			changeSortTab( RoleType.Value.tanker );
		}

		public void gevSortDealer()
		{
			changeSortTab( RoleType.Value.dealer );
		}

		public void gevSortSupporter()
		{
			changeSortTab( RoleType.Value.supporter );
		}

		/// <summary>
		/// Toggles the owned grid between ascending and descending card count.
		/// </summary>
		public void gevSortCardAmount()
		{
			_ascendingSort = !_ascendingSort;

			updateSortArrowUI();
			updateHaveSupporterList();
		}

		/// <summary>
		/// Automatic selection considers every supporter of the composed grade, ignoring the role
		/// tab, with the most cards tried first. For each supporter it tries amounts from its full
		/// card count down to 1 and registers the first that keeps the total stack within the
		/// maximum and the gold within the account's. Essence after adding must also stay strictly
		/// below the owned amount. For example, stored 6 and max 10 give 4 as the largest amount
		/// that fits. registSupporter refreshes the totals, so each later supporter is checked
		/// against the earlier picks.
		/// </summary>
		public void gevAutoSelect()
		{
			Account account = Singleton<Account>.instance;
			List<Supporter> allSupporter = new List<Supporter>();

			for( int i=0; i<account.supporterValues.Count; ++i )
			{
				if( account.supporterValues[i].npcTemplate.npcOriginGrade != _currentComposeGrade )
					continue;

				allSupporter.Add( account.supporterValues[i] );
			}

			allSupporter.Sort( sortSupporter );

			SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate( _currentComposeGrade );

			for( int i=0; i<allSupporter.Count; ++i )
			{
				for( int supporterStack = allSupporter[i].cardCount; supporterStack > 0; --supporterStack )
				{
					int totalStack = account.getComposeStack( _currentComposeGrade ) + _virtualStack + supporterStack;
					if( totalStack > ContentHelper.Compose.getGradeMaxStack( _currentComposeGrade ) )
						continue;

					if( _needGold + ( supporterStack * template.needGold ) > account.gold )
						continue;

					int element = (int)allSupporter[i].npcTemplate.elementType;
					DataCode.Value _needEssenceDataCode = ConsumableItemCode.getDataCode( (int)ConsumableItemType.Value.ElementEssence, element );

					if( _needEssenceAmount[element] + ( supporterStack * template.needEssence ) < account.inventory.getConsumeItemAmount( _needEssenceDataCode ) )
					{
						registSupporter( allSupporter[i], supporterStack );
						break;
					}
				}
			}
		}

		/// <summary>
		/// Sorts by card count, largest first, then by supporterId, largest first; returns 0 only
		/// when both are equal.
		/// </summary>
		int sortSupporter( Supporter lhs, Supporter rhs )
		{
			if( lhs.cardCount > rhs.cardCount )
				return -1;
			if( lhs.cardCount < rhs.cardCount )
				return 1;
			if( lhs.supporterId > rhs.supporterId )
				return -1;
			if( lhs.supporterId < rhs.supporterId )
				return 1;
			return 0;
		}

		void updateSortArrowUI()
		{
			guiLinker.sortArrow.flip = _ascendingSort ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
		}
		
		/// <summary>
		/// The bonus effect is shown only when the compose result reports a bonus event; both
		/// tweens restart from the beginning.
		/// </summary>
		void playEffect( bool play )
		{
			guiLinker.bonusEffect.SetActive( play );

			if( play )
			{
				guiLinker.bonusEffectPostion.ResetToBeginning();
				guiLinker.bonusEffectPostion.PlayForward();
				guiLinker.bonusEffectAlpha.ResetToBeginning();
				guiLinker.bonusEffectAlpha.PlayForward();
			}
		}

		/// <summary>
		/// Opens the register popup with the stack, essence and gold totals minus this supporter's
		/// current selection, so the popup can recompute them from scratch. With virtual 5 and this
		/// card already at 2, it passes the stored stack plus 3 and a prefilled amount of 2. If no
		/// NPC template matches the dataCode, the stored stack is taken as 0.
		/// </summary>
		void selectSupporter( Supporter supporter )
		{
			int haveSupporter = 0;

			NpcTemplate npc = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate( supporter.dataCode );
			if( npc != null )
				haveSupporter = Singleton<Account>.instance.getComposeStack( npc.npcOriginGrade );

			SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>.instance.getTemplate( _currentComposeGrade );

			ElementType element = supporter.npcTemplate.elementType;

			int virtualStack = _virtualStack;
			int needEssence = _needEssenceAmount[(int)element];
			int needGold = _needGold;

			int registAmount = 0;
			ComposeCardItem targetCard = findSelectSupporter( supporter.supporterId );
			if( targetCard != null )
			{
				virtualStack -= targetCard.currentAmount;
				needEssence -= targetCard.currentAmount * template.needEssence;
				needGold -= targetCard.currentAmount * template.needGold;
				registAmount = targetCard.currentAmount;
			}

			composeRegisterPopup.open( supporter.dataCode, haveSupporter + virtualStack, needEssence, needGold, registAmount );
		}

		/// <summary>
		/// Does nothing when the supporter is not selected. Otherwise the owned grid is rebuilt
		/// after the select grid, and that rebuild refreshes all totals.
		/// </summary>
		void removeSupporter( Supporter supporter )
		{
			ComposeCardItem removeSupporter = findSelectSupporter( supporter.supporterId );
			if( removeSupporter != null )
			{
				_selectSupporter.Remove( removeSupporter );
				updateSelectSupporterList();
				updateHaveSupporterList();
			}
		}

		/// <summary>
		/// Sets, rather than adds to, the selected amount for this supporter, creating its card
		/// when absent. An amount of 0 or less takes the card out again through removeSupporter.
		/// </summary>
		void registSupporter( Supporter supporter, int amount )
		{
			var card = findSelectSupporter( supporter.supporterId );
			if( card == null )
			{
				GameObject supporterObject = selectSupporterGrid.addItem( false );
				ComposeCardItem supporterCard = supporterObject.GetComponent<ComposeCardItem>();

				supporterCard.setAvatarCard( supporter, amount );
				supporterCard.name = ( short.MaxValue - amount ).ToString( "D4" );
				supporterCard.callback = removeSupporter;
				_selectSupporter.Add( supporterCard );
			}
			else
			{
				card.setAvatarCard( supporter, amount );
				card.name = ( short.MaxValue - amount ).ToString( "D4" );
			}

			if( amount <= 0 )
				removeSupporter( supporter );
			
			selectSupporterGrid.reposition();
			selectSupporterScrollview.ResetPosition();

			updateHaveSupporterList();
		}

		/// <summary>
		/// Linear search that returns the first card whose supporterGroup equals the argument, or
		/// null. Callers pass a supporterId.
		/// </summary>
		private ComposeCardItem findSelectSupporter( int groupCode )
		{
			for( int i=0; i<_selectSupporter.Count; ++i )
			{
				if( _selectSupporter[i].supporterGroup == groupCode )
					return _selectSupporter[i];
			}
			return null;
		}

		int selectSupporterAmount( int groupCode )
		{
			ComposeCardItem item = findSelectSupporter( groupCode );

			if( item != null )
				return item.currentAmount;

			return 0;
		}

		/// <summary>
		/// Sums the selected amounts and then refreshes the stack label and bar, which read
		/// _virtualStack.
		/// </summary>
		void updateVirtualStack()
		{
			int viturlaStack = 0;
			for( int i=0; i<_selectSupporter.Count; ++i )
			{
				int count = _selectSupporter[i].currentAmount;

				viturlaStack += count;
			}
			_virtualStack = viturlaStack;

			updateStack();
		}

		/// <summary>
		/// The object field is passed by ref, letting GUIObject.activate store the object it uses.
		/// The dialog then shows the summoned supporter's code.
		/// </summary>
		void showSummonSupporter( DataCode.Value supporterCode )
		{
			_dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>( ref _summonSupporterObject, "SummonSupporter", transform );
			_dialogSummonSupporter.update( supporterCode, false, false, false );
		}

		GameObject _summonSupporterObject;
		DialogSummonSupporter _dialogSummonSupporter;

		/// <summary>
		/// Register popup callback: drops the supporter from the selection and rebuilds the owned
		/// grid.
		/// </summary>
		void revertEvolvedUpdateList( Supporter supporter )
		{
			removeSupporter( supporter );
			updateHaveSupporterList();
		}

		/// <summary>
		/// Inspector-bound widgets. essenceInfo is indexed by element 0 to 6, and the bonus widgets
		/// are used by playEffect.
		/// </summary>
		[System.Serializable]
		public struct GUIComposePopup
		{
			public UILabel title;
			public UIProgressBar stackProgress;
			public UILabel stackLabel;

			public UISprite cardIcon;
			public UISprite sortArrow;

			public UISprite paymentIcon;
			public UILabel paymentAmount;
			public UILabel stateLabel;

			public GUIMaterialInfo[] essenceInfo;
			public GUIMaterialInfo summonStone;

			public Animation composeEffect;

			//연출
			public GameObject bonusEffect;
			public TweenPosition bonusEffectPostion;
			public TweenAlpha bonusEffectAlpha;

			public UILabel bonusCount;
		}

		/// <summary>
		/// One material row: an icon and a "needed/owned" label.
		/// </summary>
		[System.Serializable]
		public struct GUIMaterialInfo
		{
			public UISprite icon;
			public UILabel amount;
		}
	}
}
