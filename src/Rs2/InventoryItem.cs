/*
 * Holds the count of one inventory item, keyed by itemId. The count changes only through these
 * methods and is capped at PropertyTable.maxConsumableAmount when raised or set. By default use
 * spends through decreaseAmount, so an override can keep the same count check.
 */
namespace Rs2 {
    public abstract class InventoryItem {
        public ulong itemId;
        public abstract DataCode.Value itemCode { get; }

        public int amount { get; private set; }
        public bool isNew { get; set; }

        public virtual bool use(int count=1) { return decreaseAmount(count); }

        /// <summary>
        /// Refuses the whole spend rather than going below zero: with amount 2, decreaseAmount(3)
        /// returns false and leaves 2.
        /// </summary>
        public bool decreaseAmount(int count=1) {
            if(amount < count) { return false; }
            amount -= count;
            return true;
        }

        public void increaseAmount(int count) {
            // Clamps to the cap: if the cap were 99, amount 95 plus 10 gives 99, not 105.
            if(PropertyTable.maxConsumableAmount <= (amount + count)) {
                amount = (int)PropertyTable.maxConsumableAmount;
            }
            else {
                amount += count;
            }
        }

        public void setAmount(int count) {
            if(PropertyTable.maxConsumableAmount <= count) {
                amount = (int)PropertyTable.maxConsumableAmount;
            }
            else {
                amount = count;
            }
        }

        // 개수 제한 보정 및 초과 여부 리턴
        public bool checkAmountOver() {
            // Strict comparison: an amount equal to the cap returns false and is kept unchanged.
            if(PropertyTable.maxConsumableAmount < amount) {
                amount = (int)PropertyTable.maxConsumableAmount;
                return true;
            }

            return false;
        }
    }
}
