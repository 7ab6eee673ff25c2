/*
 * Wraps one schema property_t entry and exposes its key and value as read-only strings.
 */
namespace Rs2
{
    /// <summary>
    /// The entry is handed to the base class, and both getters read that stored entry directly.
    /// </summary>
    public class PropertyTemplate : BaseDataTemplate<Schemas.property_t>
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PropertyTemplate(Schemas.property_t entry) : base(entry)
        {
        }

        public string key
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return entry.key;
            }
        }

        public string value
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return entry.value;
            }
        }
    }
}
