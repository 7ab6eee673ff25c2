/*
 * Equality comparer for TutorialCategory that uses the type's own == and GetHashCode, so
 * hash-based collections built with it compare categories the same way the type itself does.
 */
using Rs2;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    public class TutorialCategoryComparer : IEqualityComparer<TutorialCategory>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TutorialCategoryComparer()
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(TutorialCategory x, TutorialCategory y)
        {
            return (x == y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(TutorialCategory obj)
        {
            return (int)obj.GetHashCode();
        }
    }
}
