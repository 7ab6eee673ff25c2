/*
 * Wraps each consumable_item_t row and resolves its effect columns immediately in the constructor,
 * with no second pass like the one buffs use. ConsumableItemTable builds one template per row,
 * keyed by consumable_item_code. The item type from ConsumableItemCode.getType picks the path.
 * Types with no effect script store effect_code_1 as a number in groupIndex. Other types parse
 * effect_code_1, and some types also parse columns 2 and 3, passing null as the element-type list.
 */
using System.Collections.Generic;
using Schemas;

namespace Rs2 {
	//----------------------------------------------------
	// class : ConsumableItemTemplate
	//----------------------------------------------------
	public class ConsumableItemTemplate : BaseDataTemplate<consumable_item_t> {
		private List<string> _effectScripts;
		private List<BuffTemplate> _buffs;
		/// <summary>
		/// Set only for item types with no effect script. It stays 0 for every other type and when
		/// parsing fails.
		/// </summary>
		public int groupIndex;   // 포션 그룹 인덱스

		public ConsumableItemTemplate(consumable_item_t entry)
			: base(entry) {
			_effectScripts = new List<string>();
			_buffs = new List<BuffTemplate>();

			initialize();
		}

		//=======[ getters & setters ]=====================================================

		public DataCode.Value consumableItemCode { get { return (DataCode.Value)entry.consumable_item_code; } }
		/// <summary>
		/// Computed again from the code on each read.
		/// </summary>
		public ConsumableItemType.Value itemType { get { return ConsumableItemCode.getType(consumableItemCode); } }
		public List<string> effectScripts { get { return _effectScripts; } }
		public List<BuffTemplate> buffs { get { return _buffs; } }
		public string atlasName { get { return entry.atlas_name; } }
		public bool isPotion {
			get {
				// True only for the two potion codes that PropertyTable defines.
				return consumableItemCode == PropertyTable.hpPotionCode ||
					consumableItemCode == PropertyTable.cpPotionCode;
			}
		}


		//=======[ private functions ]=====================================================

		//--------------------------------------------- initialize --------
		private void initialize() {
			ConsumableItemType.Value itemType = ConsumableItemCode.getType((DataCode.Value)entry.consumable_item_code);

			if(!ConsumableItemType.haveNoEffectScript(itemType)) {
				// effect code 1
				DataTableUtil.initEffect(entry.effect_code_1, _buffs, _effectScripts, null);

				// Columns 2 and 3 are read only for types that request it. Their contents are
				// ignored for all other types.
				if(ConsumableItemType.needInitSecondeffectScript(itemType)) { 
					// effect code 2 which pass through the effect code 1 processer
					DataTableUtil.initEffect(entry.effect_code_2, _buffs, _effectScripts, null);

					// effect code 3
					DataTableUtil.initEffect(entry.effect_code_3, _buffs, _effectScripts, null);
				}
			}
			else {
				// script type code
				int.TryParse(entry.effect_code_1, out groupIndex);
			}

			checkInvariant();
		}
		//. initialize()
		
		//--------------------------------------------- checkInvariant --------
		public void checkInvariant() {
			// 없음.
		}
		//. checkInvariant()

	}
	//. class ConsumableItemTemplate


	//----------------------------------------------------
	// class : ConsumableItemTable
	//----------------------------------------------------
	[Beebyte.Obfuscator.Skip]
	public class ConsumableItemTable : DataTableByDataCode<ConsumableItemTable, ConsumableItemTemplate> {
		public ConsumableItemTable(Schemas.consumable_item_table table)
			: base(table.consumable_item_template?.Length ?? 0) {
			if (table.consumable_item_template == null)
				return;

			foreach (var entry in table.consumable_item_template) {
				// Each row is registered under its consumable item code.
				add(entry.consumable_item_code, new ConsumableItemTemplate(entry));
			}
		}
	}
	//. class ConsumableItemTable
}
