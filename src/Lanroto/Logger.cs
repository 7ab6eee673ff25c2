/*
 * Holds a static error event, subscribed through the same lock-free CompareExchange loop as
 * Assert, and level-named logging methods whose bodies are empty and whose calls exist only when
 * LANROTO_USE_LOGGER is defined.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Lanroto
{
    public class Logger
    {
        public delegate void ErrorDelegate(string message);
        public static event ErrorDelegate eventError
        {
            add {
                ErrorDelegate a = _errorDelegate, b;
                do
                {
                    b = a;
                    // Retries until no other thread replaced _errorDelegate between the read and
                    // the exchange; Delegate.Combine with a null b yields value alone.
                    a = System.Threading.Interlocked.CompareExchange(ref _errorDelegate, (ErrorDelegate)System.Delegate.Combine(b, value), a);
                } while (a != b);
            }
            remove {
                ErrorDelegate a = _errorDelegate, b;
                do
                {
                    b = a;
                    // Delegate.Remove drops the last matching invocation entry; removing a handler
                    // that was never added leaves the delegate unchanged.
                    a = System.Threading.Interlocked.CompareExchange(ref _errorDelegate, (ErrorDelegate)System.Delegate.Remove(b, value), a);
                } while (a != b);
            }
        }

        /// <summary>
        /// Null while no handler is subscribed.
        /// </summary>
        static ErrorDelegate _errorDelegate;

        /// <summary>
        /// These calls and their argument expressions are stripped from builds that lack
        /// LANROTO_USE_LOGGER.
        /// </summary>
        [Conditional("LANROTO_USE_LOGGER")]
        static public void release()
        { }

        [Conditional("LANROTO_USE_LOGGER")]
        static public void debug(object message)
        { }

        [Conditional("LANROTO_USE_LOGGER")]
        static public void info(object message)
        { }

        [Conditional("LANROTO_USE_LOGGER")]
        static public void warning(object message)
        { }

        [Conditional("LANROTO_USE_LOGGER")]
        static public void error(object message)
        { }

        [Conditional("LANROTO_USE_LOGGER")]
        static public void critical(object message)
        { }

        /// <summary>
        /// message is optional, so a call may pass only the exception.
        /// </summary>
        [Conditional("LANROTO_USE_LOGGER")]
        static public void except(Exception ex, object message = null)
        { }
    }

}
