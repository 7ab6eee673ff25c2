/*
 * Holds the player's items in one list and, separately, a list of item ids flagged as new. Server
 * records enter through createItem, and AddManaShard/AddManaShards turn created-item records into
 * that same form. createItem routes each record by code type: equipment is built from its template
 * with prefixes and options, consumables either stack by code, become a new entry or are pushed to
 * the content manager, and prefix items go to the account's prefix inventory. An item's isNew flag
 * is set from the key list only when updateNewItems runs, and removing an item also drops its key.
 * Lookups are linear scans that return the first match, and price and capacity helpers derive
 * their values from level, grade and account expansions.
 */
namespace Rs2 {
  public class Inventory {
    /// <summary>
    /// Entries may be EquipmentItem or other InventoryItem kinds; callers tell them apart by code
    /// type or by runtime type.
    /// </summary>
    private System.Collections.Generic.List<InventoryItem> _items = new System.Collections.Generic.List<InventoryItem>();
    /// <summary>
    /// Ids with no duplicates and no zero, kept that way by addNewID; the list is independent of
    /// _items, so a key can exist for an id whose item is not stored here.
    /// </summary>
    private System.Collections.Generic.List<ulong> _newItemKeys = new System.Collections.Generic.List<ulong>();
    public bool hasNewItem { [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return (_newItemKeys.Count > 0); } }
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void init() {
      _items.Clear();
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void addNewID(ulong itemId) {
      int i;
      for (i = 0; i < _newItemKeys.Count;) {
        if (_newItemKeys[i] == itemId) return;
        i++;
      }

      if (itemId > 0ul) _newItemKeys.Add(itemId);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void updateNewItems() {
      int i;
      int j = 0;
      for (; j < _newItemKeys.Count;) {
        for (i = 0; i < _items.Count;) {
          if (_items[i].itemId == _newItemKeys[j]) {
            _items[i].isNew = true;
            break;
          }

          i++;
        }

        j++;
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isNewItemKey(ulong id) {
      for (int i = 0; i < _newItemKeys.Count;) {
        if (_newItemKeys[i] == id) return true;
        i++;
      }

      return false;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool hasItem(ulong id) {
      int i;
      for (i = 0; i < _items.Count;) {
        if (_items[i].itemId == id) return true;
        i++;
      }

      return false;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void removeNewItemKeys() {
      _newItemKeys.Clear();
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void addItem(InventoryItem item, bool isNew = false) {
      // The isNew flag is written before the duplicate check, so an item that is rejected below
      // still has its flag changed.
      if (item == null) return;
      item.isNew = isNew;
      // The code type is taken from the incoming item, not from the entry. A consumable matches
      // any entry with the same code, so a second potion with a different id is not added. Any
      // other item matches only by id.
      int index = _items.FindIndex(delegate (InventoryItem entry) {
        CodeType.Value codeType = DataCode.getCodeType(item.itemCode);
        if (codeType == CodeType.Value.ConsumableItem) return entry.itemCode == item.itemCode;
        return entry.itemId == item.itemId;
      });

      // An existing match is kept unchanged; the incoming item is not merged into it or
      // substituted for it.
      if (index < 0) _items.Add(item);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void createItem(Rs2.Protocol.ItemInfo itemInfo, bool notNew = false) {
      if (itemInfo == null) return;
      // Consumables are never recorded as new. Prefix items are recorded here even though they are
      // stored elsewhere.
      if (!notNew && DataCode.getCodeType(itemInfo.itemDataCode) != CodeType.Value.ConsumableItem) addNewID(itemInfo.itemId);
      // Id zero stops here, after the key step, which ignores zero anyway.
      if (itemInfo.itemId == 0ul) return;
      CodeType.Value codeType = DataCode.getCodeType(itemInfo.itemDataCode);
      // Code types other than the three listed are dropped without storing anything.
      switch (codeType) {
        case CodeType.Value.PrefixItem:
          Singleton<Account>.instance.prefixInventory.addNewId(itemInfo.itemId);
          break;
        case CodeType.Value.Equipment:
          addEquipmentItem(itemInfo);
          break;
        case CodeType.Value.ConsumableItem:
          addConsumableItem(itemInfo);
          break;
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void removeItem(InventoryItem item) {
      // Goes by id, so for a consumable the entry removed is the first one with that item's id.
      removeItem(item.itemId);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void removeItem(ulong itemId) {
      // Only the first entry with the id is removed, and its new key is cleared only when an entry
      // was found.
      int index = _items.FindIndex((InventoryItem entry) => entry.itemId == itemId);
      if (index >= 0) {
        _items.RemoveAt(index);
        removeNewItemKey(itemId);
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void removeEquipmentsByGrade(System.Collections.Generic.List<ItemGrade.Value> targetList) {
      System.Collections.Generic.List<InventoryItem> keptItems = new System.Collections.Generic.List<InventoryItem>();
      int count = _items.Count;
      for (int i = 0; i < count;) {
        if (DataCode.getCodeType(_items[i].itemCode) == CodeType.Value.Equipment) {
          // The cast assumes every entry whose code type is Equipment was stored as an
          // EquipmentItem, as addEquipmentItem does.
          EquipmentItem equipmentItem = (EquipmentItem)_items[i];
          if (!targetList.Contains(equipmentItem.grade)) keptItems.Add(_items[i]);
        } else keptItems.Add(_items[i]);

        i++;
      }

      _items.Clear();
      _items = keptItems;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool use(DataCode.Value itemCode, int count = 1) {
      // Acts on the first entry with the code; false when none exists or item.use refuses.
      InventoryItem item = getItem(itemCode);
      if (item == null) return false;
      if (item.use(count)) {
        // A stack used down to zero or below is removed by id, which also clears its new key.
        if (item.amount <= 0) removeItem(item);
        return true;
      }

      return false;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool decreaseAmount(DataCode.Value itemCode, int count = 1) {
      InventoryItem item = getItem(itemCode);
      if (item == null) return false;
      // Same flow as use, through item.decreaseAmount instead of item.use.
      if (item.decreaseAmount(count)) {
        if (item.amount <= 0) removeItem(item);
        return true;
      }

      return false;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public InventoryItem getItem(DataCode.Value itemCode) {
      int count = _items.Count;
      for (int i = 0; i < count;) {
        InventoryItem inventoryItem = _items[i];
        if (inventoryItem.itemCode == itemCode) return inventoryItem;
        i++;
      }

      return null;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int getItemAmount(DataCode.Value itemCode) {
      InventoryItem item = getItem(itemCode);
      if (item != null) return item.amount;
      return 0;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int getConsumeItemAmount(DataCode.Value itemCode) {
      int amount = 0;
      int i;
      for (i = 0; i < _items.Count;) {
        InventoryItem inventoryItem = _items[i];
        if (inventoryItem.itemCode == itemCode) amount += inventoryItem.amount;
        i++;
      }

      return amount;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int getEquipmentsAmount() {
      int count = 0;
      int i = 0;
      for (; i < _items.Count;) {
        InventoryItem item = _items[i];
        // Counts by runtime type, whereas getItemCount counts every code type except consumables.
        if (item is EquipmentItem) count++;
        i++;
      }

      return count;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public InventoryItem getItemByItemId(ulong id) {
      int i;
      for (i = 0; i < _items.Count;) {
        InventoryItem inventoryItem = _items[i];
        if (inventoryItem.itemId == id) return inventoryItem;
        i++;
      }

      return null;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public InventoryItem getItemByIndex(int index) {
      // Null only for an empty list; an out-of-range index on a non-empty list throws
      // ArgumentOutOfRangeException.
      if (_items.Count == 0) return null;
      return _items[index];
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public InventoryItem getItemByCode(DataCode.Value code) {
      int i;
      for (i = 0; i < _items.Count;) {
        if (_items[i].itemCode == code) return _items[i];
        i++;
      }

      return null;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public InventoryItem[] getItems() {
      // Returns a copy, so callers cannot change the stored list through it.
      return _items.ToArray();
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int getItemCount() {
      int count = 0;
      int i = 0;
      for (; i < _items.Count;) {
        if (DataCode.getCodeType(_items[i].itemCode) != CodeType.Value.ConsumableItem) count++;
        i++;
      }

      return count;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public InventoryItem[] findAll(ItemGrade.Value grade) {
      System.Collections.Generic.List<InventoryItem> found = new System.Collections.Generic.List<InventoryItem>();
      int i;
      for (i = 0; i < _items.Count;) {
        if (_items[i] is EquipmentItem && (_items[i] as EquipmentItem).grade == grade) found.Add(_items[i]);
        i++;
      }

      return found.ToArray();
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AddManaShard(Rs2.Protocol.AddedItemInfo createdItem) {
      // Both the sound and the add are skipped for id zero. The record goes through createItem
      // with notNew false, so a non-consumable code is recorded as new.
      if (createdItem.itemId == 0ul) return;
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Decomposition_001");
      Rs2.Protocol.ItemInfo itemInfo = new Rs2.Protocol.ItemInfo();
      itemInfo.itemId = createdItem.itemId;
      itemInfo.itemDataCode = createdItem.itemCode;
      itemInfo.itemCount = createdItem.itemCount;
      createItem(itemInfo);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AddManaShards(System.Collections.Generic.List<Rs2.Protocol.AddedItemInfo> createdItems) {
      // Plays the sound once up front, even when the list is empty or every id is zero.
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Decomposition_001");
      for (int i = 0; i < createdItems.Count; i++) {
        // Zero ids are skipped. Each record gets a fresh ItemInfo, so fields other than id, code
        // and count keep their defaults.
        if (createdItems[i].itemId == 0ul) continue;
        Rs2.Protocol.ItemInfo itemInfo = new Rs2.Protocol.ItemInfo();
        itemInfo.itemId = createdItems[i].itemId;
        itemInfo.itemDataCode = createdItems[i].itemCode;
        itemInfo.itemCount = createdItems[i].itemCount;
        createItem(itemInfo);
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setAmount(Rs2.Protocol.ItemInfo itemInfo) {
      int i = 0;
      int count = _items.Count;
      for (; i < count;) {
        InventoryItem inventoryItem = _items[i];
        // Only the first entry with a matching code is updated; the method does nothing when no
        // entry matches.
        if (inventoryItem.itemCode != itemInfo.itemDataCode) {
          i++;
          continue;
        }

        inventoryItem.setAmount(itemInfo.itemCount);
        break;
      }
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public uint getSellGoldAmount(int level, ItemGrade.Value grade) {
      float gradeRate;
      switch (grade) {
        case ItemGrade.Value.Normal:
          gradeRate = 1f;
          break;
        case ItemGrade.Value.Masterpiece:
          gradeRate = 1.2f;
          break;
        case ItemGrade.Value.Artifact:
          gradeRate = 1.5f;
          break;
        case ItemGrade.Value.Legend:
          gradeRate = 3f;
          break;
        case ItemGrade.Value.Mythic:
          gradeRate = 6f;
          break;
        default:
          gradeRate = 0f;
          break;
      }

      return (uint)Stats.toInteger(10f * level * gradeRate);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public uint getDisassembleAmount(int level, ItemGrade.Value grade) {
      float gradeRate;
      switch (grade) {
        case ItemGrade.Value.Normal:
          gradeRate = 0.1f;
          break;
        case ItemGrade.Value.Masterpiece:
          gradeRate = 0.5f;
          break;
        case ItemGrade.Value.Artifact:
          gradeRate = 1f;
          break;
        case ItemGrade.Value.Legend:
          gradeRate = 5f;
          break;
        case ItemGrade.Value.Mythic:
          gradeRate = 10f;
          break;
        default:
          gradeRate = 0f;
          break;
      }

      return (uint)Stats.toInteger(level * gradeRate);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void removeNewItemKey(ulong id) {
      int index = -1;
      int i;
      for (i = 0; i < _newItemKeys.Count;) {
        if (_newItemKeys[i] == id) {
          index = i;
          break;
        }

        i++;
      }

      if (index != -1) _newItemKeys.RemoveAt(index);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void addConsumableItem(Rs2.Protocol.ItemInfo itemInfo) {
      DataCode.Value itemDataCode = itemInfo.itemDataCode;
      ulong itemId = itemInfo.itemId;
      int itemCount = itemInfo.itemCount;
      ConsumableItemType.Value type = ConsumableItemCode.getType(itemDataCode);
      // Types 14 to 31 leave with nothing stored or pushed, and skip the shoes refresh below.
      if (14 <= (byte)type && 32 > (byte)type) return;
      // Fetched before the branches, but only the creation branch uses it.
      ConsumableItemTemplate template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemDataCode);
      InventoryItem storedItem = getItem(itemDataCode);
      // Stacks onto the stored item whenever the code already exists, whatever its id; only a code
      // not yet held falls to the branch below.
      if (storedItem != null) {
        storedItem.increaseAmount(itemCount);
      } else if (type == ConsumableItemType.Value.CP || type == ConsumableItemType.Value.EXP || type == ConsumableItemType.Value.HP || type == ConsumableItemType.Value.ManaShard || type == ConsumableItemType.Value.Shoes || type == ConsumableItemType.Value.ElementEssence) {
        // The cap applies only when an entry is created, so 1,000 over a cap of 999 is stored as
        // 999. Stacking onto an existing entry above is not capped here.
        if (itemCount >= (long)PropertyTable.maxConsumableAmount) itemCount = (int)PropertyTable.maxConsumableAmount;
        ConsumableItem item = new ConsumableItem(itemId, template, itemCount);
        addItem(item);
      } else {
        MonoSingleton<ContentManager>.instance.pushGameConfig(type, (uint)itemCount);
      }

      // Runs after either stacking or creation, so the count shown is refreshed for both.
      if (type == ConsumableItemType.Value.Shoes) MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updateCandyCount();
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void addEquipmentItem(Rs2.Protocol.ItemInfo itemInfo) {
      EquipTemplate template = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemInfo.itemDataCode);
      EquipmentItem equipmentItem = new EquipmentItem(itemInfo.itemId, template, itemInfo.level, itemInfo.lockState, itemInfo.getRarity(), itemInfo.revisionPoint);
      equipmentItem.enchant = (int)itemInfo.enchant;
      equipmentItem.levelup_count = itemInfo.levelup_count;
      // Prefix codes of zero mean an empty slot; codes one and two go to slots 0 and 1.
      if (itemInfo.prefixCode1 != 0u) equipmentItem.prefixSlot.attachPrefix(0, new Prefix(itemInfo.prefixCode1, itemInfo.blessed1));
      if (itemInfo.prefixCode2 != 0u) equipmentItem.prefixSlot.attachPrefix(1, new Prefix(itemInfo.prefixCode2, itemInfo.blessed2));
      equipmentItem.setOptions(itemInfo);
      // Added with isNew false; new-ness comes from the key already recorded by createItem and is
      // applied by updateNewItems.
      addItem(equipmentItem);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int getEquipSlotCount() {
      // Base count plus expansions times step, so a base of 100 with 3 expansions of 10 each gives
      // 130 slots.
      return (int)(PropertyTable.inventoryEquipMaxCount + Singleton<Account>.instance.equipExpansionItemCount * PropertyTable.equipExpandAmount);
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool isFull() {
      // Consumables take no slot, but every non-consumable code type does, not only equipment.
      int itemCount = getItemCount();
      int equipSlotCount = getEquipSlotCount();
      // Full when the count has reached the slot count, not only when it goes past it.
      if (itemCount >= equipSlotCount) return true;
      return false;
    }

    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool islockedEquipment(ulong itemId) {
      // False for an unknown id or a non-equipment item; true only when lockState is exactly 1.
      InventoryItem item = getItemByItemId(itemId);
      if (item == null) return false;
      CodeType.Value codeType = DataCode.getCodeType(item.itemCode);
      if (codeType != CodeType.Value.Equipment) return false;
      return ((EquipmentItem)item).lockState == 1;
    }
  }
}
