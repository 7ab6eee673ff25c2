// Stand-in for the Unity player: what the prefab files (not here) of the screens of supporters and parties, pets and the catalog
// hold, as the code shows it.
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name.</summary>
    private static void RegisterSupportersPrefabs()
    {
        // A page of the party screen (a normal and a raid party's), and its page button.
        Engine.RegisterPrefab("NormalPartyPage", "Rs2.TeamInfoView");
        Engine.RegisterPrefab("RaidPartyPage", "Rs2.TeamInfoView");
        Engine.RegisterPrefab("PartyIndexButton", "UIToggle");
        // The npc that GameManager measures a supporter's battle power on: the parts of an npc.
        Engine.RegisterPrefab("n_dummy", "Rs2.Npc", "UnityEngine.CharacterController", "Rs2.NpcMovement", "Rs2.CharacterEquipment",
            "Rs2.NpcAnimation", "Rs2.CharacterNetwork", "Rs2.NpcSkill", "Rs2.NpcFx", "Rs2.NpcAI", "UnityEngine.Animator", "Rs2.MecanimEventCallback");
        // The popups of a supporter's info: the grade up's result, the cards' exchange for essence.
        Engine.RegisterPrefab(typeof(Rs2.DialogSupporterEvolutionResult).Name, "Rs2.DialogSupporterEvolutionResult", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab(typeof(Rs2.ExchangeCardsToEssencePopup).Name, "Rs2.ExchangeCardsToEssencePopup", "Rs2.GUIDepthObject");
        // The party screen's exp change and its pay box.
        Engine.RegisterPrefab("EXP_Transfer_Popup", "Rs2.ExpChangePopup", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("EXP_Transfer_PayBox", "Rs2.ExpChangePayBox");
        // The catalog: its menu, the supporter catalog's view of one supporter, and the cards of the
        // supporter catalog.
        Engine.RegisterPrefab("DialogCatalog", "Rs2.DialogCatalogMenu");
        Engine.RegisterPrefab("DialogSupporterCatalogView", "Rs2.DialogSupporterDetail");
        Engine.RegisterPrefab("SupporterCatalogCard", "Rs2.SupporterCardItem", "Rs2.GridItemClick");
        Engine.RegisterPrefab(typeof(Rs2.EquipmentCatalogTypeIcon).Name, "Rs2.EquipmentCatalogTypeIcon", "Rs2.GridItemClick");
        // Pets: the pet screen and a pet of its list.
        Engine.RegisterPrefab("DialogPet", "Rs2.DialogPetManagement");
        Engine.RegisterPrefab("PetListItem", "Rs2.PetDragDropItem", "Rs2.GridItemClick", "UIWidget");
        // A card of the supporter list: dragged (a copy of it) into a party's slot, or touched to view.
        Engine.RegisterPrefab("SupporterCardItem", "Rs2.SupporterDragDropItem", "Rs2.GridItemClick", "UIWidget", "UIButtonScale", "TweenScale");
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetSupportersFileValues(Component c)
    {
        if (c is Rs2.DialogPartyManagement)
        {
            // Only the screen's prefab (not a blank one held by a slot's field).
            if (c.transform.parent != null) return true;
            // The normal and raid tabs and the exp change tab; a page per party (the avatar and two
            // supporters, or the avatar and five) in a scroll view that centers on one; the two slots
            // of the exp change.
            SetMember(c, "toggles", Children<UIToggle>(c, "toggle", 3));
            PartyPages(c, "normal", 3);
            PartyPages(c, "raid", 6);
            SetGridItem((Rs2.GridController)GetMember(c, "indexButtonGridController"), "PartyIndexButton");
            GameObject exp = (GameObject)GetMember(c, "expChangeObject");
            Rs2.TeamMemberInfo[] slots = new Rs2.TeamMemberInfo[2];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Resources.Load<GameObject>(Rs2.GUIObject.teamMemberBaseObject).GetComponent<Rs2.TeamMemberInfo>();
                slots[i] = Object.Instantiate(slots[i].gameObject, exp.transform).GetComponent<Rs2.TeamMemberInfo>();
                SetMember(slots[i], "_index", i);
                SetMember(slots[i], "_currentPartyType", Rs2.PartyType.SupporterExpChange);
                slots[i].partyManagement = (Rs2.DialogPartyManagement)c;
            }
            SetMember(c, "supporterInfo", slots);
            return true;
        }
        if (c is Rs2.SupporterController)
        {
            // The list's rows are supporter cards to drag into a party's slots.
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), "SupporterCardItem");
            Component scroll = (Component)GetMember(c, "scrollView");
            if (scroll.GetComponent<UIPanel>() == null) scroll.gameObject.AddComponent<UIPanel>();
            return true;
        }
        if (c is Rs2.CharacterStatusView)
        {
            AbilityLabels(c, "characterStatusUI");
            return true;
        }
        if (c is Rs2.SupporterEvolView)
        {
            // Its buttons take touches through their colliders; the popups it opens are the GUI
            // prefabs carrying their components.
            object evolution = GetMember(c, "supporterEvolUI");
            Carry(((Component)GetMember(evolution, "representativeButton")).gameObject, typeof(BoxCollider));
            object skills = GetMember(c, "supporterSkillUI");
            Carry(((Component)GetMember(skills, "activeSkillBtn")).gameObject, typeof(BoxCollider));
            Carry(((Component)GetMember(skills, "passiveSkillBtn")).gameObject, typeof(BoxCollider));
            // It stands in the status view that shows it.
            SetMember(c, "characterStatusView", c.GetComponentInParent<Rs2.CharacterStatusView>());
            SetMember(c, "prefabEssenceExchangeBundleName", typeof(Rs2.ExchangeCardsToEssencePopup).Name);
            SetMember(c, "prefabSupporterSkillLevelUpBundleName", typeof(Rs2.SupporterSkillLevelUpPopup).Name);
            SetPrefab(c, "prefabDialogSupporterEvolutionResult", typeof(Rs2.DialogSupporterEvolutionResult).Name);
            return true;
        }
        if (c is Rs2.ExpChangePopup)
        {
            // The two supporters of the exchange and of the movement: a card, a name, the exp bars.
            Rs2.ExpChangePopup.GUIExpChange[] avatars = DataObjects<Rs2.ExpChangePopup.GUIExpChange>(c, "avatar", 4);
            Rs2.ExpChangePopup.GUIExpProgressbar[] bars = DataObjects<Rs2.ExpChangePopup.GUIExpProgressbar>(c, "bar", 4);
            for (int i = 0; i < avatars.Length; i++)
            {
                avatars[i].progressbar = bars[i];
            }
            SetMember(c, "avatarinfo", avatars);
            return true;
        }
        if (c is Rs2.ExchangeCardsToEssencePopup)
        {
            // The name and the amount of each of the seven essences.
            SetMember(c, "essenceNames", Children<UILabel>(c, "essenceName", 7));
            SetMember(c, "essenceAmounts", Children<UILabel>(c, "essenceAmount", 7));
            return true;
        }
        if (c is Rs2.DialogSupporterDetail)
        {
            AbilityLabels(c, "guiLinker");
            return true;
        }
        if (c is Rs2.DialogEquipmentCatalog)
        {
            // The equipment catalog lists the types of its tab and the items of a type; a new-mark per
            // tab (EquipmentTabType).
            object gui = GetMember(c, "guiLinker");
            SetGridItem((Rs2.GridController)GetMember(gui, "typeGridController"), typeof(Rs2.EquipmentCatalogTypeIcon).Name);
            SetGridItem((Rs2.GridController)GetMember(gui, "itemGridController"), typeof(Rs2.EquipmentCatalogItemIcon).Name);
            SetMember(gui, "newFlags", ChildObjects(c, "newFlag", 4));
            // The tooltip of the selected item shows three option lines.
            Component tooltip = (Component)GetMember(gui, "itemTooltip");
            SetMember(GetMember(tooltip, "info"), "option", Children<UILabel>(tooltip, "option", 3));
            foreach (string scroll in new[] { "typeScrollView", "itemScrollView" })
            {
                ((Component)GetMember(gui, scroll)).gameObject.AddComponent<UIPanel>();
            }
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogSupporterCatalog)
        {
            // The catalog lists a card per supporter.
            object gui = GetMember(c, "guiLinker");
            SetGridItem((Rs2.GridController)GetMember(gui, "gridController"), "SupporterCatalogCard");
            Component scroll = (Component)GetMember(gui, "scrollview");
            if (scroll.GetComponent<UIPanel>() == null) scroll.gameObject.AddComponent<UIPanel>();
            return true;
        }
        if (c is Rs2.DialogPetManagement)
        {
            // The main and the sub pet's slots (a pet dropped on one is equipped there), the list of
            // pets (a copy of one is dragged), a label per passive skill of the selected pet.
            Rs2.PetDragDropItem[] slots = Children<Rs2.PetDragDropItem>(c, "petSlot", 2);
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].gameObject.AddComponent<Rs2.ButtonIndexer>().index = i;
                slots[i].petSlot.slotIndex = i + 1;
            }
            SetMember(c, "guiPetSlot", slots);
            Rows(((Rs2.DialogPetManagement)c).petListGridController, "PetListItem");
            ((Rs2.DialogPetManagement)c).petListScrollview.gameObject.AddComponent<UIPanel>();
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "option", Children<UILabel>(c, "option", 5));
            SetMember(c, "guiLinker", gui);
            // The shop of brighteners, opened when the pet has none.
            SetPrefab(c, "shopConsumableItemsPrefab", typeof(Rs2.ShopConsumableItemsPopup).Name);
            return true;
        }
        if (c is Rs2.ShopConsumableItemsPopup)
        {
            // A row per item of the shop, the shop screen's.
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), typeof(Rs2.ShopItemIcon).Name);
            ((Component)GetMember(c, "scrollView")).gameObject.AddComponent<UIPanel>();
            return true;
        }
        if (c is Rs2.PetToolTip)
        {
            // A line and its effect per passive skill (five); the shop of brighteners.
            SetPrefab(c, "shopConsumableItemsPrefab", typeof(Rs2.ShopConsumableItemsPopup).Name);
            object info = GetMember(c, "petInfo");
            SetMember(info, "option", Children<UILabel>(c, "option", 5));
            SetMember(info, "optionScale", Children<TweenScale>(c, "optionScale", 5));
            return true;
        }
        if (c is Rs2.PetDragDropItem)
        {
            // A pet of the list stays in it: a copy of it is dragged.
            ((UIDragDropItem)c).cloneOnDrag = c.transform.parent == null;
            return true;
        }
        if (c is Rs2.SupporterDragDropItem)
        {
            // A card of the list stays in it: a copy of it is dragged.
            ((UIDragDropItem)c).cloneOnDrag = true;
            return true;
        }
        if (c is Rs2.TeamMemberInfo)
        {
            // A slot takes the cards dropped on it; the party screen is its owner's (set for the exp
            // change's slots), none for the others: the blank one stays hidden.
            c.gameObject.AddComponent<UIDragDropContainer>();
            ((Component)GetMember(c, "partyManagement")).gameObject.SetActive(false);
            return false;
        }
        return false;
    }

    /// <summary>The ability texts of the screen's group of widgets in that field, as ContentHelper.Avatar
    /// fills them: eight attack lines, seven basic and seven defence lines.</summary>
    private static void AbilityLabels(Component c, string field)
    {
        object gui = GetMember(c, field);
        SetMember(gui, "characterAttackAbility", Children<UILabel>(c, "attackAbility", 8));
        SetMember(gui, "characterBasicAbility", Children<UILabel>(c, "basicAbility", 7));
        SetMember(gui, "characterDefenceAbility", Children<UILabel>(c, "defenceAbility", 7));
        SetMember(c, field, gui);
    }

    /// <summary>The pages of a kind of party ("normal", "raid"): copies of the page prefab with that many
    /// slots, in a grid under a scroll view, centered by the grid's UICenterOnChild.</summary>
    private static void PartyPages(Component dialog, string kind, int slots)
    {
        Component scroll = (Component)GetMember(dialog, kind + "PartyScrollView");
        scroll.gameObject.AddComponent<UIPanel>();
        Rs2.GridController grid = Rows((Rs2.GridController)GetMember(dialog, kind + "GridController"), kind == "normal" ? "NormalPartyPage" : "RaidPartyPage");
        grid.transform.SetParent(scroll.transform, false);
        SetReference(dialog, kind + "UICenter", grid.gameObject.AddComponent<UICenterOnChild>());
        Component page = grid.item.GetComponent<Rs2.TeamInfoView>();
        SetMember(page, "membersTransform", Children<Transform>(page, "member", slots));
    }

    /// <summary>A total war's party editor (the total war's, the guild total war's): a tab per team of the
    /// three, and a page of five member slots per team, in the field of the pages.</summary>
    private static void TeamPages(Component editor, string pagesField)
    {
        SetMember(editor, "_toggles", Children<UIToggle>(editor, "toggle", 3));
        Rs2.TeamInfoView[] pages = Children<Rs2.TeamInfoView>(editor, "teamPage", 3);
        foreach (Rs2.TeamInfoView page in pages)
        {
            SetMember(page, "membersTransform", Children<Transform>(page, "member", 5));
        }
        SetMember(editor, pagesField, pages);
    }
}
