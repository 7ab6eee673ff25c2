using UnityEngine;
using Beebyte.Obfuscator;

namespace Rs2 
{
    [Skip]
	public class PetTable : DataTableByDataCode<PetTable, PetTemplate>
	{
        /// <summary>
        /// Linear scan over every pet; returns the first pet whose npcCode matches.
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
            // Null when no pet uses this NPC code; callers must check for it.
            return null;
        }
	}
}
