/*
 * Builds a lookup of event payment group templates keyed by event group code; when the row array
 * is null the table stays empty.
 */
using UnityEngine;
using Rs2;
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
	public class EventPaymentTable : DataTableByDataCode<EventPaymentTable, EventPaymentTemplate>
	{
		public EventPaymentTable(Schemas.event_payment_group_table table)
			: base(table.event_payment_group_template?.Length ?? 0)
		{
			if (table.event_payment_group_template == null)
				return;

			foreach (var entry in table.event_payment_group_template)
			{
				add(entry.event_group_code, new EventPaymentTemplate(entry));
			}
		}
	}
}
