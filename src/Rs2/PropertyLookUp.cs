namespace Rs2
{
    /// <summary>
    /// Reads property values for a content area (PetKey, ...). All areas share the one property
    /// table and its key space, so the area names whose setting is read but does not change which
    /// row a key finds.
    /// </summary>
    public class PropertyLookUp : MonoSingleton<PropertyLookUp>
    {
        public const string PetKey = "pet";

        public string getValue(string key, string areaKey)
        {
            return PropertyTable.getValue(key);
        }
    }
}
