// Stand-in for the Unity player: what the prefab files (not here) of the inventory, equipment, skill,
// job change, costume and avatar info screens hold, as the code shows it.
using System;
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name (by
    /// the names DialogMenuManager and the screens load them with).</summary>
    private static void RegisterInventoryPrefabs()
    {
        Engine.RegisterPrefab("DialogInventory", "Rs2.DialogEquipment");
        Engine.RegisterPrefab(Rs2.GUIObject.teamMemberBaseObject, "Rs2.TeamMemberInfo", "UIWidget");
        Engine.RegisterPrefab(Rs2.GUIObject.teamMemberDragDropItem, "Rs2.TeamMemberDragDropItem", "UIWidget", "UIButton");
        // The items of grids: the slot and what the grid's owner gets from it.
        Engine.RegisterPrefab(typeof(Rs2.NormalItemSlot).Name, "Rs2.NormalItemSlot", "Rs2.GridItemClick");
        Engine.RegisterPrefab(typeof(Rs2.PrefixItemSlot).Name, "Rs2.PrefixItemSlot", "Rs2.GridItemClick");
        // The prefix bag's blank places under its scrolls.
        Engine.RegisterPrefab(PrefixPlace, "UIWidget");
        Engine.RegisterPrefab(typeof(Rs2.PrefixRankUpField).Name, "Rs2.PrefixRankUpField", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab(Rs2.GUIObject.avatarCardMini, "Rs2.AvatarCard");
        Engine.RegisterPrefab(Rs2.GUIObject.prefixController, "Rs2.PrefixController");
        Engine.RegisterPrefab(Rs2.GUIObject.prefixCatalog, "Rs2.PrefixController", "UIPanel");
        Engine.RegisterPrefab(Rs2.GUIObject.itemEnhance, "Rs2.ItemEnhance", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab(Rs2.GUIObject.costumeEnhance, "Rs2.CostumeEnhance");
        Engine.RegisterPrefab(Rs2.GUIObject.sellDisassmbleTooltip, "Rs2.SellDisassembleTootip");
        Engine.RegisterPrefab(Rs2.GUIObject.expPotionPopup, "Rs2.DialogExpPotion", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab(Rs2.GUIObject.mythUpgradePopup, "Rs2.DialogMythUpgradePopup");
        Engine.RegisterPrefab(Rs2.GUIObject.mythOptionPopup, "Rs2.DialogMythOptionPopup");
        Engine.RegisterPrefab(Rs2.GUIObject.equipLevelupPopup, "Rs2.DialogEquipItemLevelupCouponPopup");
        Engine.RegisterPrefab(Rs2.GUIObject.autoSkillSettingPopup, "Rs2.DialogAutoSkillSetting");
        Engine.RegisterPrefab("Dialog_Costume_New", "Rs2.DialogCostume");
        Engine.RegisterPrefab(typeof(Rs2.CostumeGridItemSlot).Name, "Rs2.CostumeGridItemSlot");
        Engine.RegisterPrefab("DialogSkill", "Rs2.DialogSkillEdit");
        Engine.RegisterPrefab("DialogJobChange", "Rs2.DialogJobChange");
        // A costume's model: its skinned mesh, put on the character in place of its own.
        Engine.RegisterPrefab("costumes/", "Rs2.Costume", "UnityEngine.SkinnedMeshRenderer");
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetInventoryFileValues(Component c)
    {
        if (c is Rs2.DialogEquipment)
        {
            // The info, bag and prefix tabs (updateByCategory sets the first three) and their new-marks;
            // the tabs' screens are the GUI prefabs carrying their components.
            SetMember(c, "infoTabs", Children<UIToggle>(c, "infoTab", 3));
            SetMember(c, "tabNewIcons", ChildObjects(c, "tabNewIcon", 2));
            SetMember(c, "prefabCharacterStatusViewBundleName", typeof(Rs2.CharacterStatusView).Name);
            SetMember(c, "prefabInventoryControllerBundleName", typeof(Rs2.InventoryController).Name);
            SetMember(c, "prefabPrefixRankUpBundleName", typeof(Rs2.PrefixRankUp).Name);
            SetMember(c, "prefabPrefixRankUpFieldBundleName", typeof(Rs2.PrefixRankUpField).Name);
            SetMember(c, "prefabSupporterListControllerBundleName", typeof(Rs2.SupporterController).Name);
            // The team view shows the avatar and the two members of a normal party.
            Component team = (Component)GetMember(c, "teamInfoView");
            SetMember(team, "membersTransform", Children<Transform>(team, "member", 3));
            // The character's slots and the tooltips are the dialog's own.
            Component slots = (Component)GetMember(c, "characterSlot");
            Component tooltips = (Component)GetMember(c, "tooltipController");
            SetReference(slots, "tooltip", tooltips);
            SetReference(tooltips, "characterSlot", slots);
            return true;
        }
        if (c is Rs2.InventoryController)
        {
            // A toggle and a new-mark per InventoryTabType, a label and a count per ItemGrade (Invalid
            // is all grades); the grid's item is the slot prefab.
            object linker = GetMember(c, "guiLinker");
            int tabs = (int)Rs2.InventoryTabType.Boundary;
            int grades = (int)Rs2.ItemGrade.Value.Mythic + 1;
            SetMember(linker, "categoryTabs", Children<UIToggle>(c, "categoryTab", tabs));
            SetMember(linker, "newSymbol", ChildObjects(c, "newSymbol", tabs));
            SetMember(linker, "gradeLabels", Children<UILabel>(c, "gradeLabel", grades));
            SetMember(linker, "gradeCounts", Children<UILabel>(c, "gradeCount", grades));
            SetMember(c, "guiLinker", linker);
            SetGridItem((Rs2.GridController)GetMember(c, "_gridController"), typeof(Rs2.NormalItemSlot).Name);
            // The bundle sale and disassembly popup is the controller's own.
            SetReference(GetMember(c, "dialogBundle"), "inventoryController", c);
            return true;
        }
        if (c is Rs2.ItemEnhance)
        {
            // The effect's animation plays on the object of its event handler; the clip's event at its
            // end shows the result. The buttons take touches through their colliders.
            Component handler = (Component)GetMember(c, "animEventHandler");
            SetReference(c, "animation", PlayOnce(handler, "ItemInhance", "gavEvent"));
            Carry(((Component)GetMember(c, "enhanceBtn")).gameObject, typeof(BoxCollider));
            Carry(((Component)GetMember(c, "maxEnhanceBtn")).gameObject, typeof(BoxCollider));
            return true;
        }
        if (c is Rs2.PrefixController)
        {
            // The scrolls' grid lists copies of the scroll slot.
            SetGridItem((Rs2.GridController)GetMember(GetMember(c, "guiLinker"), "controllerTotalPrefixList"), typeof(Rs2.PrefixItemSlot).Name);
            return true;
        }
        if (c is Rs2.PrefixRankUp)
        {
            // The scrolls' grid lists copies of the scroll slot, over a grid of the bag's places; the
            // rank up button takes touches through its collider.
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), typeof(Rs2.PrefixItemSlot).Name);
            SetGridItem((Rs2.GridController)GetMember(c, "emptyGridController"), PrefixPlace);
            Carry(((Component)GetMember(c, "openRankUpButton")).gameObject, typeof(BoxCollider));
            return true;
        }
        if (c is Rs2.PrefixRankUpField)
        {
            // Five places for the scrolls; the buttons take touches through their colliders, the
            // rank up button shows its caption. The effect plays on the object of its event handler.
            // The result popup opens over it (a part of it, which stays open), scaling up and
            // brightening.
            SetMember(c, "rankUpSlots", Children<Rs2.PrefixRankUpSlot>(c, "rankUpSlot", 5));
            GameObject rankUp = ((Component)GetMember(c, "rankUpBtn")).gameObject;
            Carry(rankUp, typeof(BoxCollider));
            Carry(Engine.NewChild(rankUp, "label"), typeof(UILabel));
            Carry(((Component)GetMember(c, "closeBtn")).gameObject, typeof(BoxCollider));
            Component handler = (Component)GetMember(c, "animationEventHandler");
            SetReference(c, "effectAnimation", PlayOnce(handler, "Prefix_EnhancementAni", "gavEvent"));
            Rs2.PrefixResult result = (Rs2.PrefixResult)GetMember(c, "prefixResult");
            Carry(result.gameObject, typeof(Rs2.GUIDepthObject), typeof(TweenScale), typeof(TweenAlpha));
            result.GetComponent<Rs2.GUIDepthObject>().doNotClosePrevObject = true;
            result.resultSlot.scaleFX = result.GetComponent<TweenScale>();
            result.resultSlot.brightFX = result.GetComponent<TweenAlpha>();
            result.gameObject.SetActive(false);
            return true;
        }
        if (c is Rs2.PrefixManager)
        {
            // The attach button takes touches through its collider; the attach and extraction
            // effects play on the object of their event handler.
            object slot = GetMember(c, "selectedSlot");
            Carry(((Component)GetMember(slot, "attachBtnBg")).gameObject, typeof(BoxCollider));
            GameObject effect = ((Component)GetMember(slot, "effectAnimation")).gameObject;
            Component handler = Carry(effect, typeof(Rs2.GuiAnimationEventHandler)).GetComponent<Rs2.GuiAnimationEventHandler>();
            PlayOnce(handler, "Prefix_EnchantAni_N", "gavEvent");
            PlayOnce(handler, "Prefix_ExtractionAni_N", "gavEvent");
            return true;
        }
        if (c is Rs2.DialogMythUpgradePopup)
        {
            // The options' grid lists copies of the option item; the shortage and confirm popups are
            // copies of the objects carrying their components; the help page is the tutorial prefab
            // carrying HelpPage.
            SetGridItem((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.MythOptionItem).Name);
            Carry((GameObject)GetMember(c, "mythShortageMaterialObject"), typeof(Rs2.ShortageMaterialPopup));
            Carry((GameObject)GetMember(c, "mythUpgradeObject"), typeof(Rs2.MythUpgradePopup));
            ((GameObject)GetMember(c, "mythShortageMaterialObject")).SetActive(false);
            ((GameObject)GetMember(c, "mythUpgradeObject")).SetActive(false);
            object help = GetMember(c, "guiHelpPage");
            SetMember(help, "prefabName", typeof(Rs2.HelpPage).Name);
            SetMember(help, "category", Rs2.Protocol.TutorialCategory.mythItem);
            SetMember(c, "guiHelpPage", help);
            return true;
        }
        if (c is Rs2.ItemTooltip && ((Array)GetMember(GetMember(c, "info"), "option")).Length == 0)
        {
            // Four option lines (the last a mythic item's myth option), where the holder set none.
            SetMember(GetMember(c, "info"), "option", Children<UILabel>(c, "option", 4));
            return true;
        }
        if (c is Rs2.DialogMythOptionPopup)
        {
            // The change tab's grid lists copies of the option item.
            SetGridItem((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.MythOptionItem).Name);
            return true;
        }
        if (c is Rs2.DialogExpPotion)
        {
            // The potions' grid lists copies of the potion item; the grow effect is an animation.
            SetGridItem((Rs2.GridController)GetMember(c, "gridPotion"), typeof(Rs2.ExpPotionItem).Name);
            GameObject grow = (GameObject)GetMember(GetMember(c, "guiLinker"), "effectGrow");
            grow.AddComponent<Animation>().clip = new AnimationClip { name = "effectGrow", length = 1f };
            return true;
        }
        if (c is Rs2.ExpPotionItem)
        {
            // The max and cancel buttons show their caption.
            object buttons = GetMember(c, "buttonLinker");
            Carry(Engine.NewChild((GameObject)GetMember(buttons, "maximumButton"), "label"), typeof(UILabel));
            Carry(Engine.NewChild((GameObject)GetMember(buttons, "cancelButton"), "label"), typeof(UILabel));
            return true;
        }
        if (c is Rs2.DialogBundle)
        {
            // A toggle per grade (Normal to Mythic) and per kind (weapons, armor, accessories, then
            // the one that takes items with prefixes too).
            object linker = GetMember(c, "guiLinker");
            SetMember(linker, "gradeButtons", Children<UIToggle>(c, "gradeButton", (int)Rs2.ItemGrade.Value.Mythic));
            SetMember(linker, "equipmentButtons", Children<UIToggle>(c, "equipmentButton", 4));
            SetMember(c, "guiLinker", linker);
            return true;
        }
        if (c is Rs2.AvatarBattlePowerIconList)
        {
            // Both grids list copies of the avatar battle power icon.
            SetGridItem((Rs2.GridController)GetMember(c, "_partyGridController"), Rs2.GUIObject.avatarBattlePowerIcon);
            SetGridItem((Rs2.GridController)GetMember(c, "_supportersGridController"), Rs2.GUIObject.avatarBattlePowerIcon);
            return true;
        }
        if (c is Rs2.DialogCostume)
        {
            // The costumes' grid lists copies of the costume slot (in a panel); two option lines and
            // two prefix slots.
            Rs2.GridController grid = (Rs2.GridController)GetMember(c, "gridController");
            SetGridItem(grid, typeof(Rs2.CostumeGridItemSlot).Name);
            Carry(grid.gameObject, typeof(UIPanel));
            object linker = GetMember(c, "guiLinker");
            SetMember(linker, "costumeOption", Children<UILabel>(c, "costumeOption", 2));
            SetMember(linker, "prefixInfo", DataObjects<Rs2.GUIPrefixInfo>(c, "prefixInfo", 2));
            SetMember(c, "guiLinker", linker);
            // The equip button's sprite is its button's.
            Carry(((Component)GetMember(linker, "equipButtonSprite")).gameObject, typeof(UIButton));
            return true;
        }
        if (c is Rs2.PlayerSkillInfoView)
        {
            // The normal and transform skill tabs, the stands of the six active skills and the combo;
            // an icon is the skill icon prefab.
            SetMember(c, "skillTypeBtns", Children<UIToggle>(c, "skillTypeBtn", 2));
            SetMember(c, "skillIconStands", Children<Transform>(c, "skillIconStand", 7));
            SetMember(c, "prefabPlayerSkillIcon", Resources.Load<GameObject>(typeof(Rs2.PlayerSkillIcon).Name));
            return true;
        }
        if (c is Rs2.DialogCompose)
        {
            // The supporter compose rows of grades 5 to 2, the seven element essences; the equipment
            // compose tab opens the dialog's own equipment compose popup, hidden until then.
            object linker = GetMember(c, "guiLinker");
            SetMember(linker, "composeInfo", DataObjects<Rs2.DialogCompose.GUIComposeInfo>(c, "composeInfo", 4));
            SetMember(linker, "essenceInfo", DataObjects<Rs2.DialogCompose.GUIMaterialInfo>(c, "essenceInfo", 7));
            SetMember(c, "guiLinker", linker);
            Component popup = (Component)GetMember(c, "composeEquipPopup");
            object equipment = GetMember(GetMember(c, "composeEquipment"), "guiLink");
            SetReference(equipment, "composeEquipPopup", popup);
            SetMember(GetMember(c, "composeEquipment"), "guiLink", equipment);
            popup.gameObject.SetActive(false);
            Carry(((Component)GetMember(c, "composePopup")).gameObject, typeof(Rs2.GUIDepthObject));
            ((Component)GetMember(c, "composePopup")).gameObject.SetActive(false);
            return true;
        }
        if (c is Rs2.ComposePopup)
        {
            // The seven element essences; both grids list copies of the compose card.
            object linker = GetMember(c, "guiLinker");
            SetMember(linker, "essenceInfo", DataObjects<Rs2.ComposePopup.GUIMaterialInfo>(c, "essenceInfo", 7));
            SetMember(c, "guiLinker", linker);
            SetGridItem((Rs2.GridController)GetMember(c, "haveSupporterGrid"), typeof(Rs2.ComposeCardItem).Name);
            SetGridItem((Rs2.GridController)GetMember(c, "selectSupporterGrid"), typeof(Rs2.ComposeCardItem).Name);
            return true;
        }
        if (c is Rs2.UIComposeEquipment)
        {
            // The legend, artifact and masterpiece rows and the weapon, armor and accessory shards.
            object linker = GetMember(c, "guiLink");
            Array rows = MakeArray(linker, "composableItems", c, "composableItem", 3);
            for (int i = 0; i < rows.Length; i++)
            {
                SetEntry(rows, i, "grade", Rs2.ItemGrade.Value.Legend - i);
            }
            Array shards = MakeArray(linker, "materialItems", c, "materialItem", 3);
            for (int i = 0; i < shards.Length; i++)
            {
                SetEntry(shards, i, "shardType", Rs2.ConsumableItemType.ManaShardType.WeaponManaShard + i);
            }
            SetMember(c, "guiLink", linker);
            return true;
        }
        if (c is Rs2.UIComposeEquipmentPopup)
        {
            // Two material slots, the weapon, armor and accessory shards, a tab per kind; the grid
            // lists copies of the slot prefab; the effect plays a clip of its animation.
            object linker = GetMember(c, "guiLink");
            MakeArray(linker, "matItems", c, "matItem", 2);
            Array shards = MakeArray(linker, "matShards", c, "matShard", 3);
            for (int i = 0; i < shards.Length; i++)
            {
                SetEntry(shards, i, "shardType", Rs2.ConsumableItemType.ManaShardType.WeaponManaShard + i);
            }
            SetMember(linker, "tabs", Children<UIToggle>(c, "tab", 4));
            SetMember(linker, "animationName", "ComposeEquipment");
            Component handler = (Component)GetMember(linker, "animation");
            PlayOnce(handler, "ComposeEquipment", "gavEvent");
            SetGridItem((Rs2.GridController)GetMember(linker, "grid"), typeof(Rs2.NormalItemSlot).Name);
            SetMember(c, "guiLink", linker);
            return true;
        }
        if (c is Rs2.DialogJobChange)
        {
            // An icon and a focus toggle per job step (JobStepType: the basic job, then the first,
            // second and third steps A and B), arrows between them, the two skills of the step in
            // focus. The job's model shows in its window.
            object linker = GetMember(c, "guiLinker");
            int steps = (int)Rs2.JobStepType.Value.Boundary;
            SetMember(linker, "job", DataObjects<Rs2.GUIJobIcon>(c, "job", steps));
            SetMember(linker, "focuses", Children<UIToggle>(c, "focus", steps));
            SetMember(linker, "arrows", Children<UISprite>(c, "arrow", steps - 1));
            object info = GetMember(linker, "info");
            SetMember(info, "skills", DataObjects<Rs2.GUIJobSkill>(c, "skill", 2));
            SetMember(linker, "info", info);
            SetMember(c, "guiLinker", linker);
            return true;
        }
        if (c is Rs2.PlayerSkillIcon)
        {
            // Its button takes touches through its collider.
            Carry(((Component)GetMember(GetMember(c, "skillIconUI"), "skillBtn")).gameObject, typeof(BoxCollider));
            return true;
        }
        if (c is Rs2.DialogSkillEdit)
        {
            // Tabs and new-marks of the normal, transform and passive skills (and the lobby's);
            // where the buttons of the combo and the six active skills, the sixteen passive ones
            // and the transform combo and its six stand. The apply button takes touches through its
            // collider.
            SetMember(c, "skillEditTabBtns", Children<UIToggle>(c, "skillEditTab", 3));
            SetMember(c, "skillEditNewIcon", ChildObjects(c, "skillEditNewIcon", 3));
            SetMember(c, "activeSkillsTrans", Children<Transform>(c, "activeSkill", 7));
            SetMember(c, "passiveSkillsTrans", Children<Transform>(c, "passiveSkill", 16));
            SetMember(c, "transformedSkillsTrans", Children<Transform>(c, "transformedSkill", 7));
            Carry(((Component)GetMember(c, "applyBtn")).gameObject, typeof(BoxCollider));
            return true;
        }
        if (c is Rs2.SkillEditButton)
        {
            // Its buttons take touches through their colliders.
            object linker = GetMember(c, "guiSkillBtn");
            foreach (string button in new[] { "skillBtn", "addBtn", "subtractBtn" })
            {
                Carry(((Component)GetMember(linker, button)).gameObject, typeof(BoxCollider));
            }
            return true;
        }
        if (c is Rs2.Costume)
        {
            // The costume's mesh has its material.
            c.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
            return true;
        }
        if (c is Rs2.CostumeEnhance)
        {
            // The payment buttons take touches through their colliders.
            Carry(((Rs2.GUIEnhanceCostumeButton)GetMember(c, "payment1Btn")).button.gameObject, typeof(BoxCollider));
            Carry(((Rs2.GUIEnhanceCostumeButton)GetMember(c, "payment2Btn")).button.gameObject, typeof(BoxCollider));
            return true;
        }
        if (c is Rs2.PrefixItemSlot)
        {
            // The selection mark shows once a scroll is selected.
            ((GameObject)GetMember(GetMember(c, "guiLinker"), "selectd")).SetActive(false);
            return true;
        }
        if (c is Rs2.NormalItemSlot)
        {
            // The selection mark is a sprite (setFocusSlot enables it).
            Carry(((Rs2.NormalItemSlot)c).selectEffect, typeof(UISprite));
            return true;
        }
        if (c is Rs2.TeamMemberDragDropItem)
        {
            // A team member's card is the avatar card prefab.
            SetMember(c, "prefabAvatarCardBundleName", Rs2.GUIObject.avatarCard);
            return true;
        }
        if (c is Rs2.CharacterSlot)
        {
            // One equipment slot per EquipSlot (the main pet slot then the sub pet slot, needing one
            // and two pet slots of the account).
            object info = GetMember(c, "avatarInfo");
            SetMember(info, "slots", DataObjects<Rs2.GuiEquipSlot>(c, "slot", (int)Rs2.EquipSlot.Value.Boundary));
            Rs2.GuiPetSlot[] pets = DataObjects<Rs2.GuiPetSlot>(c, "petSlot", 2);
            for (int i = 0; i < pets.Length; i++)
            {
                pets[i].slotIndex = i + 1;
            }
            SetMember(info, "petSlots", pets);
            return true;
        }
        return false;
    }


    private const string PrefixPlace = "PrefixPlace";

    /// <summary>count entries of the serializable (private) struct type of the holder's array field,
    /// their object fields holding blank child objects of c that carry the field's component.</summary>
    private static Array MakeArray(object holder, string field, Component c, string name, int count)
    {
        System.Type type = holder.GetType().GetField(field, Members).FieldType.GetElementType();
        Array items = Array.CreateInstance(type, count);
        for (int i = 0; i < count; i++)
        {
            object item = Activator.CreateInstance(type);
            foreach (System.Reflection.FieldInfo f in type.GetFields(Members))
            {
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(item, Engine.NewChild(c.gameObject, name + i + "." + f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(item, Carry(Engine.NewChild(c.gameObject, name + i + "." + f.Name), f.FieldType).GetComponent(f.FieldType));
                }
            }
            items.SetValue(item, i);
        }
        SetMember(holder, field, items);
        return items;
    }

    /// <summary>Sets a field of the array's entry (a struct: its boxed copy, stored back).</summary>
    private static void SetEntry(Array items, int index, string field, object value)
    {
        object item = items.GetValue(index);
        SetMember(item, field, value);
        items.SetValue(item, index);
    }

    /// <summary>An Animation on the object holding a clip of that name, one second long, whose event at
    /// its end calls the function (an animation clip of the prefab).</summary>
    private static Animation PlayOnce(Component holder, string clipName, string function)
    {
        Animation animation = holder.GetComponent<Animation>() ?? holder.gameObject.AddComponent<Animation>();
        AnimationClip clip = new AnimationClip { name = clipName, length = 1f };
        clip.AddEvent(new AnimationEvent { time = 1f, functionName = function });
        animation.AddClip(clip, clipName);
        return animation;
    }
}
