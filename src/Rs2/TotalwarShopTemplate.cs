/*
 * Wraps one schema row for a total war shop item. It exposes the item's own code, a target item
 * code, price, amount, slot and sell count, each read straight from the row.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
    public class TotalwarShopTemplate : BaseDataTemplate<Schemas.totalwar_shop_t>
    {
        #region Variables
        BaseStats _baseStats;
        #endregion

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TotalwarShopTemplate(Schemas.totalwar_shop_t entry)
            : base(entry)
        {
        }

        #endregion
        #region Public Properties

        public BaseStats baseStats {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _baseStats; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _baseStats = value; }
        }
        
        /// <summary>
        /// This is the same column the shop table uses as its lookup key.
        /// </summary>
        public DataCode.Value totalwarShopCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value) entry.totalwar_shopitem_code;    
               }
        }
        
        /// <summary>
        /// Read from the shopitem_target_index column and cast to a data code, so the stored index
        /// is used directly as the target item's code.
        /// </summary>
        public DataCode.Value targetItemCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value) entry.shopitem_target_index;    
               }
        }
        
        /// <summary>
        /// Price, amount, slot and sell count are returned as raw unsigned values with no range
        /// check, so a 0 in any of them reaches callers unchanged.
        /// </summary>
        public uint shopItemPrice {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.shopitem_price;    
               }
        }
        
        public uint shopItemAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.shopitem_amount;    
               }
        }
        
        public uint shopItemSlot {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.shopitem_slot;    
               }
        }
        
        public uint shopItemSellCount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.shopitem_sell_count;    
               }
        }
        #endregion
    }
}
