/*
 * Builds an event-shop lookup from the schema's template array: each entry is keyed by its shop
 * item code in the base table and also kept in a flat list in source order. The two query methods
 * scan that list by shop group code, one returning the matching templates and one the distinct
 * payment codes used in that group. A null template array leaves both the map and the list empty,
 * so queries then return empty lists.
 */
using System;
using System.Collections.Generic;

namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class EventShopTable : DataTableByDataCode<EventShopTable, EventShopTemplate> {
        //templats
        //이벤트타입별 템플릿 리스트
        private List<EventShopTemplate> eventShopTemplates = null;

        public EventShopTable(Schemas.event_shop_table table)
            : base(table.event_shop_template?.Length ?? 0) {
            // The list is created before the null check so the query methods never see a null
            // list.
            eventShopTemplates = new List<EventShopTemplate>();

            if (table.event_shop_template == null)
                return;

            foreach (var entry in table.event_shop_template) {
                var template = new EventShopTemplate(entry);
                add(entry.event_shopitem_code, template);
                eventShopTemplates.Add(template);
            }
        }

        //이벤트 상점의 그룹별 리스트 반환
        public List<EventShopTemplate> getEventGroupTemplate(DataCode.Value groupcode) {
            // Linear scan over all templates; a group code with no entries yields an empty list,
            // not null.
            List<EventShopTemplate> list = new List<EventShopTemplate>();

            for (int i = 0; i < eventShopTemplates.Count; i++) {
                if (eventShopTemplates[i].shopGroupCode == groupcode) {
                    list.Add(eventShopTemplates[i]);
                }
            }

            return list;
        }

        // event shop 의 payment type list 를 얻는다.
        public List<DataCode.Value> getEventShopPaymentList(DataCode.Value groupcode) {
            // Each payment code appears once, in the order it is first met; for example payment
            // codes A, B, A in one group give [A, B].
            List<DataCode.Value> list_payment = new List<DataCode.Value>();

            for (int i = 0; i < eventShopTemplates.Count; i++) {
                if (eventShopTemplates[i].shopGroupCode == groupcode && list_payment.Contains(eventShopTemplates[i].paymentCode) == false) {
                    list_payment.Add(eventShopTemplates[i].paymentCode);
                }
            }

            return list_payment;
        }
    }
}
