using UnityEngine;
using Rs2;
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    /// <summary>
    /// Event payment groups looked up by data code.
    /// </summary>
    [Skip]
	public class EventPaymentTable : DataTableByDataCode<EventPaymentTable, EventPaymentTemplate>
	{
	}
}
