/*
 * Reports failed assertions by passing their message to every handler subscribed to the static
 * eventAssert; calls to Test and Throw exist in compiled code only when LANROTO_USE_ASSERT is
 * defined.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Lanroto
{
    public static class Assert
    {
        /// <summary>
        /// Without LANROTO_USE_ASSERT, calls are removed at compile time, so argument expressions
        /// are not evaluated either.
        /// </summary>
        [Conditional("LANROTO_USE_ASSERT")]
        public static void Test(bool comparison, string message)
        {
            // A false comparison with no subscriber does nothing, and a true one never reaches the
            // handlers.
            if (!comparison && _assertDelegate != null)
            {
                _assertDelegate(message);
            }
        }

        [Conditional("LANROTO_USE_ASSERT")]
        public static void Throw(string message)
        {
        }

        public delegate void AssertDelegate(string message);
        public static event AssertDelegate eventAssert
        {
            add {
                AssertDelegate a = _assertDelegate, b;
                do
                {
                    b = a;
                    // CompareExchange writes the combined delegate only if the field still holds
                    // the value read; otherwise it returns the newer value and the loop retries,
                    // so concurrent subscriptions are not lost.
                    a = System.Threading.Interlocked.CompareExchange(ref _assertDelegate, (AssertDelegate)System.Delegate.Combine(b, value), a);
                } while (a != b);
            }
            remove {
                AssertDelegate a = _assertDelegate, b;
                do
                {
                    b = a;
                    a = System.Threading.Interlocked.CompareExchange(ref _assertDelegate, (AssertDelegate)System.Delegate.Remove(b, value), a);
                } while (a != b);
            }
        }

        static AssertDelegate _assertDelegate;
    }
}
