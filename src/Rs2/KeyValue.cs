/*
 * Immutable pair of strings: both readonly fields are set once by the constructor, and nulls are
 * accepted unchecked.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
    public struct KeyValue
    {
        public readonly string key;
        public readonly string value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyValue(string k, string v)
        {
            key = k;
            value = v;
        }
    }
}
