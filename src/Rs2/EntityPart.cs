/*
 * Numbers an entity's body-part slots and checks a value by range, from the first slot up to
 * Boundary.
 */
using System.Runtime.CompilerServices;
using static Rs2.EntityPart.Value;

namespace Rs2 {
    public static class EntityPart {

        public enum Value {
            RightHand   = 0,

            LeftHand    = 1,

            Mouse       = 2,

            Shove       = 3,

            Tail        = 4,

            EffectPosition = 5,
            
            EntityPivot = 6,
                    
            Overhead50 = 7,
                    
            Head        = 8,
                    
            Spine1      = 9,
                    
            BothHand    = 11,
                    
            RightFoot   = 20,
                    
            LeftFoot    = 21,
                    
            ThisPivot   = 100,

            /// <summary>
            /// Boundary is the exclusive upper limit used by isValid, so it fails its own check.
            /// </summary>
            Boundary    = 101,
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(Value value) {
            // Compares underlying integers, so undeclared gaps such as 10 or 50 pass, while -1 and
            // 101 fail.
            return RightHand <= value && value < Boundary;
        }
    }
}
