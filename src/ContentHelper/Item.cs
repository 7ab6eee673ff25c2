/*
 * Builds display text, sprite names and atlases for items identified by a DataCode, checks whether
 * adding an amount of a currency or consumable would pass its cap, and merges received items into
 * the local account. Most methods classify the code with DataCode.getCodeType and then look up the
 * matching BaseDataTable singleton for that type, so those tables must be loaded before any call.
 * Names and prefixes are wrapped in grade colors through Colors.makeColorNGUIText. The
 * checkMaxAmount methods ask isMaxAmountProperty and then either show a warning built by
 * getMaxAmountPropertyWarning or run the callback, never both. Cap checks read live totals from
 * Account.instance at call time.
 */
namespace ContentHelper
{
    using System.Collections.Generic;
    using UnityEngine;
    using Rs2;
    using Protocol = Rs2.Protocol;
    /// <summary>
    /// Holds no state of its own; every result comes from the data tables, L10n and
    /// Account.instance at the moment of the call.
    /// </summary>
    public static class Item
    {
        /// <summary>
        /// Returns an empty string for code types outside the cases below and for equipment codes
        /// missing from EquipTable. Consumables and NPCs get the plain localized name, prefix items
        /// are colored by PrefixCode.getGradeColor, and equipment is colored by the grade stored in
        /// its table template.
        /// </summary>
        public static string getItemName(DataCode.Value itemCode)
        {
            var col = "";
            var type = DataCode.getCodeType(itemCode);
            switch (type)
            {
                case CodeType.Value.ConsumableItem:
                case CodeType.Value.Npc:
                    col = L10n.getDataCodeName(itemCode);
                    break;
                case CodeType.Value.PrefixItem:
                    col = Colors.makeColorNGUIText(L10n.getDataCodeName(itemCode), PrefixCode.getGradeColor(itemCode));
                    break;
                case CodeType.Value.Equipment:
                    var equipItem = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    // A missing equipment template leaves col as the empty string rather than
                    // falling back to an uncolored name.
                    if (equipItem == null)
                    {
                        break;
                    }

                    var itemGrade = equipItem.itemGrade;
                    // An out-of-range grade from the table is replaced with ItemGrade.defaultValue
                    // so Colors.getGradeColor always receives a valid grade.
                    if (!ItemGrade.isValid(itemGrade))
                    {
                        itemGrade = ItemGrade.defaultValue;
                    }

                    col = Colors.makeColorNGUIText(L10n.getDataCodeName(itemCode),
                        Colors.getGradeColor(itemGrade));
                    break;
            }

            return col;
        }

        /// <summary>
        /// Colors by the grade held on this item instance, not the grade in the equipment table. A
        /// null item yields an empty string.
        /// </summary>
        public static string getEquipmentItemName(EquipmentItem item)
        {
            var col = "";
            if (item == null) return col;
            var itemGrade = item.grade;
            if (!ItemGrade.isValid(itemGrade))
            {
                itemGrade = ItemGrade.defaultValue;
            }

            return Colors.makeColorNGUIText(L10n.getDataCodeName(item.itemCode), Colors.getGradeColor(itemGrade));
        }

        /// <summary>
        /// An enchant of 0 yields an empty string; otherwise the text carries a trailing space so
        /// it can sit directly before a name, e.g. enchant 3 gives "+3 ".
        /// </summary>
        public static string getEnchantLevel(EquipmentItem item)
        {
            var enchant = "";
            if (item.enchant != 0)
            {
                enchant = string.Format("+{0} ", item.enchant);
            }

            return enchant;
        }

        /// <summary>
        /// Same formatting as the EquipmentItem overload, reading the enchant value from a protocol
        /// ItemInfo.
        /// </summary>
        public static string getEnchantLevel(Protocol.ItemInfo iteminfo)
        {
            var enchant = "";
            if (iteminfo.enchant != 0)
            {
                enchant = string.Format("+{0} ", iteminfo.enchant);
            }

            return enchant;
        }

        /// <summary>
        /// Only slot 0 decides whether anything is returned, so a filled slot 1 with an empty slot
        /// 0 still gives an empty string. The getPrefix overload with true is chosen only when slot
        /// 1 is also filled.
        /// </summary>
        public static string getFirstPrefix(ItemPrefixSlot itemPrefixSlot)
        {
            var prefix = "";
            if (itemPrefixSlot.isPrefixSlotIsFilled(0))
            {
                var prefixCode = (DataCode.Value)itemPrefixSlot.prefix[0].prefixCode;
                if (itemPrefixSlot.isPrefixSlotIsFilled(1))
                    prefix = PrefixCode.getPrefix(prefixCode, true);
                else
                    prefix = PrefixCode.getPrefix(prefixCode);

                // The color comes from the first prefix's own grade, independent of the second
                // slot.
                prefix = Colors.makeColorNGUIText(prefix, PrefixCode.getGradeColor(prefixCode));
            }

            return prefix;
        }

        /// <summary>
        /// Protocol counterpart of the slot overload: a prefix code of 0 means the slot is empty,
        /// and prefixCode2 being nonzero selects the getPrefix call with true.
        /// </summary>
        public static string getFirstPrefix(Protocol.ItemInfo itemInfo)
        {
            var prefix = "";
            if (itemInfo.prefixCode1 != 0)
            {
                var prefixCode = (DataCode.Value)itemInfo.prefixCode1;
                if (itemInfo.prefixCode2 != 0)
                    prefix = PrefixCode.getPrefix(prefixCode, true);
                else
                    prefix = PrefixCode.getPrefix(prefixCode);

                prefix = Colors.makeColorNGUIText(prefix, PrefixCode.getGradeColor(prefixCode));
            }

            return prefix;
        }

        /// <summary>
        /// If either sprite is null the method returns before touching the other, so both must be
        /// supplied. The ref parameters are only read, never reassigned.
        /// </summary>
        public static void setPrefixIcon(ref UISprite prefixIcon1, ref UISprite prefixIcon2, Protocol.ItemInfo itemInfo)
        {
            if (null == prefixIcon1 || null == prefixIcon2)
            {
                return;
            }

            // Each icon is shown only for a nonzero prefix code and hidden otherwise, so a reused
            // sprite from an earlier item cannot keep a stale bead.
            if (itemInfo.prefixCode1 != 0)
            {
                prefixIcon1.spriteName = PrefixCode.getGradeBeadIcon((DataCode.Value)itemInfo.prefixCode1);
                prefixIcon1.gameObject.SetActive(true);
            }
            else
            {
                prefixIcon1.gameObject.SetActive(false);
            }

            if (itemInfo.prefixCode2 != 0)
            {
                prefixIcon2.spriteName = PrefixCode.getGradeBeadIcon((DataCode.Value)itemInfo.prefixCode2);
                prefixIcon2.gameObject.SetActive(true);
            }
            else
            {
                prefixIcon2.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unlike getFirstPrefix, the second slot always uses the plain getPrefix overload. An
        /// empty slot 1 yields an empty string.
        /// </summary>
        public static string getSecondPrefix(ItemPrefixSlot itemPrefixSlot)
        {
            var prefix = "";
            if (itemPrefixSlot.isPrefixSlotIsFilled(1))
            {
                var prefixCode = (DataCode.Value)itemPrefixSlot.prefix[1].prefixCode;
                prefix = PrefixCode.getPrefix(prefixCode);
                prefix = Colors.makeColorNGUIText(prefix, PrefixCode.getGradeColor(prefixCode));
            }

            return prefix;
        }

        /// <summary>
        /// Protocol counterpart: a prefixCode2 of 0 yields an empty string; otherwise the name is
        /// colored by its own grade.
        /// </summary>
        public static string getSecondPrefix(Protocol.ItemInfo itemInfo)
        {
            var prefix = "";
            if (itemInfo.prefixCode2 != 0)
            {
                var prefixCode = (DataCode.Value)itemInfo.prefixCode2;
                prefix = PrefixCode.getPrefix(prefixCode);
                prefix = Colors.makeColorNGUIText(prefix, PrefixCode.getGradeColor(prefixCode));
            }

            return prefix;
        }

        /// <summary>
        /// Returns null for code types without a case and for consumable or equipment codes missing
        /// from their tables. Consumables and equipment read atlas_name from the template entry,
        /// while costume, prefix, season bundle and fish templates expose atlasName directly.
        /// </summary>
        public static UIAtlas getAtlas(DataCode.Value itemCode)
        {
            var type = DataCode.getCodeType(itemCode);

            switch (type)
            {
                case CodeType.Value.ConsumableItem:
                    var cosItem = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance
                        .getTemplate(itemCode);
                    if (cosItem != null)
                    {
                        return ResourceManager.instance.loadAtlas(cosItem.entry.atlas_name);
                    }

                    break;
                case CodeType.Value.Equipment:
                    var equip = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    if (equip != null)
                    {
                        return ResourceManager.instance.loadAtlas(equip.entry.atlas_name);
                    }

                    break;
                case CodeType.Value.Pet:
                    var pet = BaseDataTable<PetTable, PetTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    // Pets hold no atlas of their own: the pet template's npcCode is looked up in
                    // NpcTable and that NPC's atlas is loaded.
                    var npc = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(pet.npcCode);
                    return ResourceManager.instance.loadAtlas(npc.entry.atlas_name);
                case CodeType.Value.Costume:
                    var costume = BaseDataTable<CostumeTable, CostumeTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return ResourceManager.instance.loadAtlas(costume.atlasName);
                case CodeType.Value.PrefixItem:
                    var prefix = BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return ResourceManager.instance.loadAtlas(prefix.atlasName);
                case CodeType.Value.SeasonBundle:
                    var sb = BaseDataTable<SeasonbundleTable, SeasonBundleTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return ResourceManager.instance.loadAtlas(sb.atlasName);
                case CodeType.Value.Fish:
                    var fish =  BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return ResourceManager.instance.loadAtlas(fish.atlasName);
                default:
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Fallbacks differ by path: a missing consumable returns string.Empty here, a missing
        /// equipment template breaks out to the string.Empty at the end, and an unlisted code type
        /// returns the literal "empty".
        /// </summary>
        public static string getIconName(DataCode.Value itemCode)
        {
            var type = DataCode.getCodeType(itemCode);

            switch (type)
            {
                case CodeType.Value.ConsumableItem:
                    var cosItem = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance
                        .getTemplate(itemCode);
                    if (cosItem != null)
                    {
                        return cosItem.entry.icon_name;
                    }

                    return string.Empty;
                case CodeType.Value.Equipment:
                    var equip = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    if (null != equip)
                    {
                        return equip.entry.icon_name;
                    }

                    break;
                case CodeType.Value.Pet:
                    var pet = BaseDataTable<PetTable, PetTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    // As in getAtlas, a pet's icon comes from its NPC template, using
                    // portrait_name rather than icon_name.
                    var npc = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(pet.npcCode);
                    return npc.entry.portrait_name;
                case CodeType.Value.Costume:
                    var costume = BaseDataTable<CostumeTable, CostumeTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return costume.iconName;
                case CodeType.Value.PrefixItem:
                    var prefix = BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return prefix.spriteName;
                case CodeType.Value.SeasonBundle:
                    var sb = BaseDataTable<SeasonbundleTable, SeasonBundleTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return sb.iconName;
                case CodeType.Value.Fish:
                    var fish =  BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    return fish.iconName;
                // This returns the text "empty", not an empty string, so callers cannot treat both
                // fallbacks alike.
                default:
                    return "empty";
            }

            return string.Empty;
        }

        /// <summary>
        /// Skills, stalls and consumables are always Normal, as is any unlisted type and any
        /// equipment code missing from EquipTable. Prefix items convert their PrefixCode index
        /// straight into a grade, and equipment returns the table grade; neither result is passed
        /// through ItemGrade.isValid here.
        /// </summary>
        public static ItemGrade.Value getItemGrade(Protocol.ItemInfo itemInfo)
        {
            var type = DataCode.getCodeType(itemInfo.itemDataCode);

            switch (type)
            {
                case CodeType.Value.Skill:
                case CodeType.Value.Stall:
                case CodeType.Value.ConsumableItem:
                    return ItemGrade.Value.Normal;
                case CodeType.Value.PrefixItem:
                    return (ItemGrade.Value)PrefixCode.getIndex(itemInfo.itemDataCode);
                case CodeType.Value.Equipment:
                    var equip = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemInfo.itemDataCode);
                    if (null != equip)
                    {
                        return equip.itemGrade;
                    }

                    break;
                default:
                    break;
            }

            return ItemGrade.Value.Normal;
        }

        /// <summary>
        /// Builds "C_ItemGrade0" plus the grade number, e.g. grade 2 gives "C_ItemGrade02".
        /// Consumables and season bundles always get grade 1, costumes choose between two dedicated
        /// sprites, missing fish or equipment templates give string.Empty, and unlisted types give
        /// "empty".
        /// </summary>
        public static string getGradeSpriteName(DataCode.Value itemCode)
        {
            var type = DataCode.getCodeType(itemCode);
            var itemGrade = ItemGrade.Value.Normal;

            switch (type)
            {
                case CodeType.Value.ConsumableItem:
                case CodeType.Value.SeasonBundle:
                    return "C_ItemGrade01";
                case CodeType.Value.PrefixItem:
                    // The prefix index is appended as is, without the validity check that the
                    // fish, pet and equipment paths pass through below.
                    return "C_ItemGrade0" + PrefixCode.getIndex(itemCode);
                case CodeType.Value.Fish:
                    var item = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    if (item == null)
                    {
                        return string.Empty;
                    }

                    // Fish and pet grades are stored as numbers in their tables and cast to
                    // ItemGrade.Value; validation happens after the switch.
                    itemGrade = (ItemGrade.Value)item.grade;
                    break;
                case CodeType.Value.Pet:
                    var pet = BaseDataTable<PetTable, PetTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    itemGrade = (ItemGrade.Value)pet.petGrade;
                    break;
                case CodeType.Value.Costume:
                    var costume = BaseDataTable<CostumeTable, CostumeTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    // A costume grade code of exactly 2 picks "Cos_Grade_R"; every other value
                    // picks "Cos_Grade_N".
                    return (CostumeCode.getCostumeGradeCode(costume.costumeCode) == 2) ? "Cos_Grade_R" : "Cos_Grade_N";
                case CodeType.Value.Equipment:
                    var equip = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    if (null == equip)
                    {
                        return string.Empty;
                    }

                    itemGrade = equip.itemGrade;
                    break;
                default:
                    return "empty";
            }

            // Only the fish, pet and equipment cases reach this point, because every other case
            // has already returned.
            if (!ItemGrade.isValid(itemGrade))
            {
                itemGrade = ItemGrade.defaultValue;
            }

            return "C_ItemGrade0" + ((int)itemGrade).ToString();
        }

        /// <summary>
        /// Uses the instance grade with no ItemGrade.isValid fallback, unlike getEquipmentItemName.
        /// A null item gives string.Empty.
        /// </summary>
        public static string getEquipmentGradeSpriteName(EquipmentItem item)
        {
            if (item == null) return string.Empty;
            var itemGrade = item.grade;

            return "C_ItemGrade0" + (int)itemGrade;
        }

        /// <summary>
        /// Only consumables produce count text, formatted by L10n.toIntString; every other code
        /// type gets an empty string whatever the count.
        /// </summary>
        public static string getItemCount(DataCode.Value itemCode, int count)
        {
            var type = DataCode.getCodeType(itemCode);
            switch (type)
            {
                case CodeType.Value.ConsumableItem:
                    return L10n.toIntString(count);
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Stops at the first entry over its cap, shows the warning for that key alone and skips
        /// the callback. If several entries are over, Dictionary enumeration order decides which
        /// one is reported. An empty dictionary runs the callback at once.
        /// </summary>
        public static void checkMaxAmountProperties(Dictionary<ConsumableItemType.Value, uint> properties, System.Action callback)
        {
            foreach(var kvp in properties)
            {
                if (Item.isMaxAmountProperty(kvp.Key, kvp.Value))
                {
                    CommonMessageBox.instance.showOk(Item.getMaxAmountPropertyWarning(kvp.Key));
                    return;
                }
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Same flow keyed by item code. A code whose consumable type is 0 counts as over the cap,
        /// so it blocks the callback and shows the not-consumable message.
        /// </summary>
        public static void checkMaxAmountProperties(Dictionary<DataCode.Value, uint> properties, System.Action callback)
        {
            foreach (var kvp in properties)
            {
                if (Item.isMaxAmountProperty(kvp.Key, kvp.Value))
                {
                    CommonMessageBox.instance.showOk(Item.getMaxAmountPropertyWarning(kvp.Key));
                    return;
                }
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Shows the warning or runs the callback, never both; a null callback makes a passing
        /// check do nothing.
        /// </summary>
        public static void checkMaxAmountProperty(ConsumableItemType.Value type, uint addToWant, System.Action callback)
        {
            if (isMaxAmountProperty(type, addToWant))
            {
                CommonMessageBox.instance.showOk(Item.getMaxAmountPropertyWarning(type));
            }
            else
            {
                if (callback != null)
                    callback();
            }
        }

        /// <summary>
        /// Code-keyed single check; its warning text comes from the code overload, which names the
        /// item itself.
        /// </summary>
        public static void checkMaxAmountProperty(DataCode.Value consumableItemCode, uint addToWant, System.Action callback)
        {
            if (isMaxAmountProperty(consumableItemCode, addToWant))
            {
                CommonMessageBox.instance.showOk(Item.getMaxAmountPropertyWarning(consumableItemCode));
            }
            else
            {
                if (callback != null)
                    callback();
            }
        }

        /// <summary>
        /// Returns true when the current amount plus addToWant is greater than the cap. A
        /// consumable type of 0 is reported as full so callers refuse it. maxAmount starts at
        /// uint.MaxValue, so types with no case below can never exceed it.
        /// </summary>
        public static bool isMaxAmountProperty(DataCode.Value consumableItemCode, uint addToWant)
        {
            ConsumableItemType.Value type = ConsumableItemCode.getType(consumableItemCode);
            if (type == 0)
            {
                return true;
            }

            uint amount = 0;
            uint maxAmount = uint.MaxValue;

            switch (type)
            {
                case ConsumableItemType.Value.SubCash:
                    amount = Account.instance.subCash;
                    maxAmount = PropertyTable.countMaxSubcash;
                    break;
                case ConsumableItemType.Value.Cash:
                    amount = Account.instance.cash;
                    maxAmount = PropertyTable.countMaxCash;
                    break;
                case ConsumableItemType.Value.ManaShard:
                    // Mana shards and gold are split into subtypes by the code's index, so those
                    // cases hand off to helpers that choose the right counter and cap.
                    return isMaxAmountManaShardType(consumableItemCode, addToWant);
                case ConsumableItemType.Value.HP:
                    amount = (uint)Account.instance.inventory.getItemAmount(PropertyTable.hpPotionCode);
                    maxAmount = PropertyTable.maxConsumableAmount;
                    break;
                case ConsumableItemType.Value.CashPoint:
                    // The current balance is raised by twice the next server hour before
                    // comparing, e.g. cashPoint 100 at server hour 5 gives 100 + (5 + 1) * 2 =
                    // 112.
                    amount = Account.instance.cashPoint + (uint)((TimeManager.serverTime.Hour + 1) * 2);
                    maxAmount = PropertyTable.countMaxCashPoint;
                    break;
                case ConsumableItemType.Value.CP:
                    amount = (uint)Account.instance.inventory.getItemAmount(PropertyTable.cpPotionCode);
                    maxAmount = PropertyTable.maxConsumableAmount;
                    break;
                case ConsumableItemType.Value.Gold:
                    return isMaxAmountGoldType(consumableItemCode, addToWant);
                case ConsumableItemType.Value.RaidTicket:
                    amount = Account.instance.raidTicket;
                    maxAmount = PropertyTable.countMaxRaidTicket;
                    break;
                case ConsumableItemType.Value.AdventureCoin:
                    amount = Account.instance.adventureCoin;
                    maxAmount = PropertyTable.countMaxAdventureCoin;
                    break;
                // These types are exempt: with amount 0 and a cap of uint.MaxValue the comparison
                // is false for any addToWant.
                case ConsumableItemType.Value.EXP:
                case ConsumableItemType.Value.ElementEssence:
                case ConsumableItemType.Value.Invalid1:
                case ConsumableItemType.Value.Shoes:
                    amount = 0;
                    maxAmount = uint.MaxValue;
                    break;
                default:
                    break;
            }

            return (amount + addToWant) > maxAmount;
        }

        /// <summary>
        /// The code's index selects which shard counter to read, and all three share
        /// PropertyTable.maxConsumableAmount as the cap. An unknown index leaves the amount at 0,
        /// so only addToWant itself is measured against the cap.
        /// </summary>
        public static bool isMaxAmountManaShardType(DataCode.Value consumableItemCode, uint addToWant)
        {
            var account = Account.instance;
            uint amount = 0;
            uint maxAmount= PropertyTable.maxConsumableAmount;
            ConsumableItemType.ManaShardType shardType = (ConsumableItemType.ManaShardType)ConsumableItemCode.getIndex(consumableItemCode);

            switch (shardType)
            {
                case ConsumableItemType.ManaShardType.WeaponManaShard:
                    amount = (uint)account.weaponShardCount();
                    break;
                case ConsumableItemType.ManaShardType.ArmorManaShard:
                    amount = (uint)account.armorShardCount();
                    break;
                case ConsumableItemType.ManaShardType.AccessoryManaShard:
                    amount = (uint)account.accessoryShardCount();
                    break;
                default:
                    amount = 0;
                    break;
            }

            return (amount + addToWant) > maxAmount;
        }

        /// <summary>
        /// Gold, guild points and guild coins each have their own counter and cap. An unknown index
        /// keeps amount 0 and the maxConsumableAmount default set above.
        /// </summary>
        public static bool isMaxAmountGoldType(DataCode.Value consumableItemCode, uint addToWant)
        {
            var account = Account.instance;
            uint amount = 0;
            uint maxAmount = PropertyTable.maxConsumableAmount;
            ConsumableItemType.GoldType goldType = (ConsumableItemType.GoldType)ConsumableItemCode.getIndex(consumableItemCode);

            switch (goldType)
            {
                case ConsumableItemType.GoldType.Gold:
                    amount = account.gold;
                    maxAmount = PropertyTable.countMaxGold;
                    break;
                case ConsumableItemType.GoldType.GuildPoint:
                    amount = (uint)account.guild.guildInfo.guildPoint;
                    maxAmount = PropertyTable.countMaxGuildPoint;
                    break;
                case ConsumableItemType.GoldType.GuildCoin:
                    amount = account.guildCoin;
                    maxAmount = PropertyTable.countMaxGuildCoin;
                    break;
                default:
                    break;
            }

            return (amount + addToWant) > maxAmount;
        }

        /// <summary>
        /// Type-keyed variant whose rules differ from the code overload: ManaShard, EXP and any
        /// type without a case keep the uint.MaxValue cap and so are never full; Gold reads only
        /// account gold; AdventureCoin is exempt here though capped in the code overload.
        /// </summary>
        public static bool isMaxAmountProperty(ConsumableItemType.Value type, uint addToWant)
        {
            uint amount = 0;
            uint maxAmount = uint.MaxValue;
            var account = Account.instance;

            switch (type)
            {
                case ConsumableItemType.Value.SubCash:
                    amount = account.subCash;
                    maxAmount = PropertyTable.countMaxSubcash;
                    break;
                case ConsumableItemType.Value.Cash:
                    amount = account.cash;
                    maxAmount = PropertyTable.countMaxCash;
                    break;
                case ConsumableItemType.Value.ManaShard:
                    break;
                case ConsumableItemType.Value.HP:
                    amount = (uint)account.inventory.getItemAmount(PropertyTable.hpPotionCode);
                    maxAmount = PropertyTable.maxConsumableAmount;
                    break;
                case ConsumableItemType.Value.CashPoint:
                    amount = account.cashPoint + (uint)((TimeManager.serverTime.Hour + 1) * 2);
                    maxAmount = PropertyTable.countMaxCashPoint;
                    break;
                case ConsumableItemType.Value.EXP:
                    break;
                case ConsumableItemType.Value.Shoes:
                    // For fatigue the requested amount is ignored, so the check asks only whether
                    // the current amount is already above the stack limit, e.g. amount 30 with
                    // max_stack_count 30 gives false, while 31 gives true.
                    addToWant = 0;
                    amount = (uint)account.inventory.getItemAmount(PropertyTable.fatigueCode);
                    // The cap comes from the fatigue item's max_stack_count in ConsumableItemTable
                    // rather than from PropertyTable.
                    maxAmount = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.fatigueCode).entry.max_stack_count;
                    break;
                case ConsumableItemType.Value.CP:
                    amount = (uint)account.inventory.getItemAmount(PropertyTable.cpPotionCode);
                    maxAmount = PropertyTable.maxConsumableAmount;
                    break;
                case ConsumableItemType.Value.Gold:
                    amount = account.gold;
                    maxAmount = PropertyTable.countMaxGold;
                    break;
                case ConsumableItemType.Value.RaidTicket:
                    amount = account.raidTicket;
                    maxAmount = PropertyTable.countMaxRaidTicket;
                    break;
                case ConsumableItemType.Value.ElementEssence:
                case ConsumableItemType.Value.Invalid1:
                case ConsumableItemType.Value.ItemCoupon:
                case ConsumableItemType.Value.ItemCoupon10:
                case ConsumableItemType.Value.ItemPackage:
                case ConsumableItemType.Value.Boost:
                case ConsumableItemType.Value.CarrotField:
                case ConsumableItemType.Value.TotalwarTicket:
                case ConsumableItemType.Value.AdventureCoin:
                    amount = 0;
                    maxAmount = uint.MaxValue;
                    break;
            }

            return (amount + addToWant) > maxAmount;
        }

        /// <summary>
        /// A consumable type of 0 returns the not-consumable message, matching isMaxAmountProperty
        /// reporting such codes as full. Otherwise the item's localized name is placed into the
        /// full-property template.
        /// </summary>
        public static string getMaxAmountPropertyWarning(DataCode.Value consumableItemCode)
        {
            ConsumableItemType.Value type = ConsumableItemCode.getType(consumableItemCode);
            if (type == 0)
            {
                return L10n.getText("txt_msg_not_consumable_itemtype");
            }

            string name = L10n.getDataCodeName(consumableItemCode);

            return string.Format(L10n.getText("txt_msg_full_property"), name);
        }

        /// <summary>
        /// Types without a case, such as ManaShard or AdventureCoin, leave name empty, so the
        /// template is formatted with an empty string.
        /// </summary>
        public static string getMaxAmountPropertyWarning(ConsumableItemType.Value type)
        {
            var name = string.Empty;

            switch (type)
            {
                case ConsumableItemType.Value.HP:
                    name = L10n.getDataCodeName(PropertyTable.hpPotionCode);
                    break;
                case ConsumableItemType.Value.CP:
                    name = L10n.getDataCodeName(PropertyTable.cpPotionCode);
                    break;
                case ConsumableItemType.Value.SubCash:
                    name = L10n.getText("txt_ui_subcash");
                    break;
                case ConsumableItemType.Value.Cash:
                    name = L10n.getText("txt_ui_cash");
                    break;
                case ConsumableItemType.Value.CashPoint:
                    name = L10n.getText("txt_ui_cash_points");
                    break;
                case ConsumableItemType.Value.Gold:
                    name = L10n.getText("txt_ui_gold");
                    break;
                case ConsumableItemType.Value.RaidTicket:
                    name = L10n.getText("txt_ui_raid_ticket");
                    break;
                case ConsumableItemType.Value.Shoes:
                    name = L10n.getText("txt_ui_fatigue");
                    break;
            }

            return string.Format(L10n.getText("txt_msg_full_property"), name);
        }

        /// <summary>
        /// Applies a received item to local account state according to its code type. Gold-type
        /// consumables go to their counters, other consumables stack in the inventory, prefix items
        /// only mark the prefix inventory dirty, equipment is rebuilt from ItemInfo, and any other
        /// type is ignored.
        /// </summary>
        public static void addItemInfo(Protocol.ItemInfo itemInfo)
        {
            Account account = Account.instance;
            InventoryItem inventoryItem = null;

            var itemCode = itemInfo.itemDataCode;
            var type = DataCode.getCodeType(itemCode);

            switch (type)
            {
                case CodeType.Value.ConsumableItem:
                    if (ConsumableItemCode.getType(itemCode) == ConsumableItemType.Value.Gold)
                    {
                        var goldType = (ConsumableItemType.GoldType)ConsumableItemCode.getIndex(itemCode);
                        if(goldType == ConsumableItemType.GoldType.Gold)
                        {
                            // Plain gold is handed to ContentManager only when that singleton
                            // exists; without it this gold amount is not applied here.
                            if (MonoSingleton<ContentManager>.hasInstance())
                                MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, (uint)itemInfo.itemCount);
                        }
                        else if(goldType == ConsumableItemType.GoldType.GuildPoint)
                        {
                            account.guild.guildInfo.increaseGuildPoint((uint)itemInfo.itemCount);
                        }
                        else if(goldType == ConsumableItemType.GoldType.GuildCoin)
                        {
                            account.increaseGuildCoin((uint)itemInfo.itemCount);
                        }
                    }
                    else
                    {
                        // Consumables that already exist in the inventory have their amount
                        // raised; otherwise a new ConsumableItem is built from the table template
                        // and added with false as the second argument.
                        var cosItem =
                            BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(
                                itemCode);

                        inventoryItem = account.inventory.getItem(itemCode);
                        if (null == inventoryItem)
                        {
                            inventoryItem = new ConsumableItem(itemInfo.itemId, cosItem, itemInfo.itemCount);
                            account.inventory.addItem(inventoryItem, false);
                        }
                        else
                        {
                            inventoryItem.increaseAmount(itemInfo.itemCount);
                        }
                    }

                    break;
                case CodeType.Value.PrefixItem:
                    account.prefixInventory.dirty();

                    break;
                case CodeType.Value.Equipment:
                    var equipItem =
                        BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                    // An equipment code missing from EquipTable is skipped with no inventory
                    // change.
                    if (equipItem == null)
                    {
                        break;
                    }

                    EquipmentItem item = new EquipmentItem(itemInfo.itemId, equipItem, itemInfo.level,
                        itemInfo.lockState, itemInfo.getRarity(),
                        itemInfo.revisionPoint, false);
                    // Prefix slots 0 and 1 are attached only for nonzero codes, each with its own
                    // blessed flag, so an empty slot stays empty.
                    if (itemInfo.prefixCode1 != 0)
                    {
                        item.prefixSlot.attachPrefix(0,
                            new Prefix(itemInfo.prefixCode1, itemInfo.blessed1));
                    }

                    if (itemInfo.prefixCode2 != 0)
                    {
                        item.prefixSlot.attachPrefix(1,
                            new Prefix(itemInfo.prefixCode2, itemInfo.blessed2));
                    }

                    // setOptions reads the whole ItemInfo, but only when optionCode1 is nonzero.
                    if (itemInfo.optionCode1 != 0)
                    {
                        item.setOptions(itemInfo);
                    }

                    inventoryItem = item;
                    // With a uid of 0 the equipment is built but never stored. Otherwise its id is
                    // recorded as new before the item is added with true as the second argument.
                    if (itemInfo.uid != 0)
                    {
                        account.inventory.addNewID(inventoryItem.itemId);
                        account.inventory.addItem(inventoryItem, true);
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows "????" in the equipment grade's color, revealing the grade but not the name.
        /// Non-equipment codes and codes missing from EquipTable give string.Empty, and an invalid
        /// grade falls back to the default.
        /// </summary>
        public static string gradeColoredQuestionMarks(DataCode.Value itemCode)
        {
            var equip =
                BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
            if (equip == null)
            {
                return string.Empty;
            }

            ItemGrade.Value itemGrade = equip.itemGrade;
            if (!ItemGrade.isValid(itemGrade))
            {
                itemGrade = ItemGrade.defaultValue;
            }

            return Colors.makeColorNGUIText(questionMarks(), Colors.getGradeColor(itemGrade));
        }

        /// <summary>
        /// Always returns the same four question marks; gradeColoredQuestionMarks wraps this text
        /// in color.
        /// </summary>
        public static string questionMarks()
        {
            const string returnValue = "????";
            return returnValue;
        }
    }
}
