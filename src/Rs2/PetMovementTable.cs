/*
 * Loads pet movement settings keyed by pet group code, so one template serves every pet in that
 * group.
 */
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class PetMovementTable : DataTableByDataCode<PetMovementTable, PetMovementTemplate>
    {
        public PetMovementTable(Schemas.pet_movement_table table)
            : base(table.pet_movement_template?.Length ?? 0)
        {
            // A null array leaves the table empty.
            if (table.pet_movement_template == null)
                return;

            foreach (var entry in table.pet_movement_template)
            {
                add((uint)entry.pet_group_code, new PetMovementTemplate(entry));
            }
        }
    }
}
