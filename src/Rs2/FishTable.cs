namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class FishTable : DataTableByDataCode<FishTable, FishTemplate> {}
}
