/*
 * Loads relationship rows keyed by relationship code and joins them with activation state. getList
 * turns every row into a RelationshipInfo flagged by whether its code is in a given set.
 * setReceivedList turns a server reply into such a set and hands it to the account's relationship
 * manager.
 */
using System;
using System.Collections.Generic;

namespace Rs2
{
    public class RelationshipTable : DataTableByDataCode<RelationshipTable, RelationshipTemplate>
    {
        public RelationshipTable(Schemas.relationship_table table)
            : base(table.relationship_template?.Length ?? 0)
        {
            if (table.relationship_template == null)
                return;

            foreach (var entry in table.relationship_template)
            {
                add(entry.relationship_code, new RelationshipTemplate(entry));
            }
        }

        /// <summary>
        /// Adds one entry per template to outList. Dictionary.Add throws if outList already holds
        /// any of these codes, so outList must start empty or without them.
        /// </summary>
        public void getList(HashSet<DataCode.Value> activatedList, Dictionary<DataCode.Value, RelationshipInfo> outList)
        {
            using (Dictionary<DataCode.Value, RelationshipTemplate>.Enumerator enu = _map.GetEnumerator())
            {
                while(enu.MoveNext())
                {
                    var pair = enu.Current;
                    bool activated = activatedList.Contains(pair.Key);

                    RelationshipInfo info = new RelationshipInfo(pair.Value.entry, activated);
                    outList.Add(pair.Key, info);
                }
            }
        }

        /// <summary>
        /// Takes the relationships the server reports as activated: the account's relationships
        /// are rebuilt from this table with those codes marked active. A reply without a list
        /// leaves none active.
        /// </summary>
        public void setReceivedList(Protocol.RelationshipList relationshipList)
        {
            // A set drops repeated codes from the reply, so a code sent twice counts once.
            HashSet<DataCode.Value> activatedList = new HashSet<DataCode.Value>();
            if (relationshipList.list != null)
            {
                for (int i = 0; i < relationshipList.list.Count; ++i)
                {
                    activatedList.Add((DataCode.Value)relationshipList.list[i].relationshipCode);
                }
            }

            Singleton<Account>.instance.relationshipMgr.initRelationships(activatedList);
        }
    }
}
