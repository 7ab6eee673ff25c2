/*
 * Builds the pet table, adding each row under its pet code, and looks up a pet by its NPC code.
 */
using UnityEngine;
using Beebyte.Obfuscator;

namespace Rs2 
{
    [Skip]
	public class PetTable : DataTableByDataCode<PetTable, PetTemplate>
	{
		public PetTable(Schemas.pet_table table)
			: base(table.pet_template?.Length ?? 0)
		{
			if (table.pet_template == null)
				return;

			foreach (var entry in table.pet_template)
			{
				add(entry.pet_code, new PetTemplate(entry));
			}
		}

        /// <summary>
        /// Scans the pets in order and returns the first whose NPC code matches, or null when none
        /// does, so callers must check for null.
        /// </summary>
        public PetTemplate getTemplateByNpcCode( DataCode.Value npcCode)
        {
            foreach( var pet in templates)
            {
                if (pet.npcCode == npcCode)
                {
                    return pet;
                }
            }
            return null;
        }
	}
}
