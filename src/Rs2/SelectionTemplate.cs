/*
 * Read-only view over one selection row: its code, its group, and a target item code and count.
 */
using System;


namespace Rs2
{
    public class SelectionTemplate : BaseDataTemplate<Schemas.selection_t>
    {
        public SelectionTemplate(Schemas.selection_t entry) : base(entry)
        {
        }
        public DataCode.Value selectionCode
        {
            get { return (DataCode.Value)entry.selection_code; }
        }
        public int groupIndex
        {
            // Cast to int because SelectionTable uses this value as its group key.
            get { return (int)entry.group_index; }
        }
        public DataCode.Value targetItemCode
        {
            get { return (DataCode.Value)entry.item_code; }
        }
        public UInt32 targetItemCount
        {
            get { return entry.item_count; }
        }

    }
}
