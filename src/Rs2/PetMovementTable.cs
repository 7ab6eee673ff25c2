using Beebyte.Obfuscator;

namespace Rs2
{
    /// <summary>
    /// Pet movement rows looked up by data code through the base table alone.
    /// </summary>
    [Skip]
    public class PetMovementTable : DataTableByDataCode<PetMovementTable, PetMovementTemplate>
    {
    }
}
