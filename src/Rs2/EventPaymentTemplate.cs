/*
 * Wraps one event payment group row, exposing its group code and the non-zero entries of its five
 * payment code slots. It also holds a BaseStats value that can only be set from inside the class.
 */
using Rs2;
using Schemas;
using System.Collections.Generic;
using System.Diagnostics;


using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;


namespace Rs2
{
    public class EventPaymentTemplate : BaseDataTemplate<Schemas.event_payment_group_t>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventPaymentTemplate(Schemas.event_payment_group_t entry) : base(entry) { }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BaseStats _baseStats;
        public BaseStats baseStats
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _baseStats; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _baseStats = value; }
        }
        public DataCode.Value groupCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.event_group_code; }
        }

        /// <summary>
        /// Collects slots 1 to 5 in order and skips any slot equal to 0, so positions are not kept.
        /// For example, slots 5, 0, 7, 0, 0 give [5, 7]. Each call returns a new list, which is
        /// empty when every slot is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<DataCode.Value> getPaymentCode()
        {
            var paymentCode = new List<DataCode.Value>();

            if (entry.event_payment_code1 != 0)
            {
                paymentCode.Add((DataCode.Value)entry.event_payment_code1);
            }
            if (entry.event_payment_code2 != 0)
            {
                paymentCode.Add((DataCode.Value)entry.event_payment_code2);
            }
            if (entry.event_payment_code3 != 0)
            {
                paymentCode.Add((DataCode.Value)entry.event_payment_code3);
            }
            if (entry.event_payment_code4 != 0)
            {
                paymentCode.Add((DataCode.Value)entry.event_payment_code4);
            }
            if (entry.event_payment_code5 != 0)
            {
                paymentCode.Add((DataCode.Value)entry.event_payment_code5);
            }

            return paymentCode;
        }
    }
}
