/*
 * Registers item myth option rows under their equip option code and links rows that share a group
 * id. getTemplateGroup collects every row of a code's group by scanning the whole map.
 * getNextTemplateGroup returns the entry that follows the given code in that list, or null at the
 * end of the list or for an unknown code.
 */
namespace Rs2 {
	using System.Collections.Generic;
	using Schemas;
	using Rs2;

	public class MythOptionTemplate : BaseDataTemplate<item_myth_option_t> {
		public MythOptionTemplate( item_myth_option_t entry )
			: base( entry ) {
		}

        public uint equipCategory { get { return entry.equip_category; } }
        public uint groupId { get { return entry.group_id; } }
        public uint optionCode { get { return entry.info_equip_option_code; } }
        public uint additionRate { get { return entry.addition_rate; } }

        public uint additionMaterial1 { get { return entry.addition_material1; } }
        public uint additionMaterial2 { get { return entry.addition_material2; } }
        public uint materialAmount1 { get { return entry.material_amount1; } }
        public uint materialAmount2 { get { return entry.material_amount2; } }
        public uint goldCost { get { return entry.gold_cost; } }
		
	} // end of class MythOptionTemplate

	[Beebyte.Obfuscator.Skip]
	public class MythOptionTable : DataTableByDataCode<MythOptionTable, MythOptionTemplate> {
		public MythOptionTable(Schemas.item_myth_option_table table)
			: base(table.item_myth_option_template?.Length ?? 0) {
			if (table.item_myth_option_template == null)
				return;

			foreach (var entry in table.item_myth_option_template) {
				add(entry.info_equip_option_code, new MythOptionTemplate(entry));
			}
		}

        public List<MythOptionTemplate> getTemplateGroup(DataCode.Value optioncode)
        {
            List<MythOptionTemplate> sameGroupList = new List<MythOptionTemplate>();
            // An unknown code returns null rather than an empty list, so callers must check for
            // null.
            MythOptionTemplate template = getTemplate(optioncode);

            if (template == null) {
                return null;
            }

            // Scanning _map visits every row. The list therefore follows the dictionary's
            // enumeration order, which this code never sorts by option code or rate.
            Dictionary<DataCode.Value, MythOptionTemplate>.Enumerator iter = _map.GetEnumerator();

            while (iter.MoveNext()) {
                MythOptionTemplate item = iter.Current.Value;

                if (item.groupId == template.groupId) {
                    sameGroupList.Add(item);
                }
            }

            return sameGroupList;
        }

        public MythOptionTemplate getNextTemplateGroup(DataCode.Value optioncode)
        {
            MythOptionTemplate curTemplate = getTemplate(optioncode);
            if (curTemplate == null) {
                return null;
            }

            List<MythOptionTemplate> sameGroupList = getTemplateGroup(optioncode);

            for (int i = 0; i < sameGroupList.Count; ++i) {

                // The option code is compared as a uint. With group order A, B, C, passing B
                // returns C and passing C returns null.
                if (sameGroupList[i].optionCode == (uint)optioncode) {
                    if (i + 1 < sameGroupList.Count) {
                        return sameGroupList[i + 1];
                    } else {
                        return null;
                    }
                }
            }

            // Reached only if the code is not found in its own group's list.
            return null;
        }
	} // end of class MythOptionTable
}
