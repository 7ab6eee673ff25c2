// Stand-in for the Unity player: what the prefab files (not here) of the shop, summon, store, cash
// field, roulette and fishing screens hold, as the code shows it.
using System.Linq;
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name (by
    /// the names the code loads them with), and the items of their grids.</summary>
    private static void RegisterShopsPrefabs()
    {
        // The purchase box that CommonPayBox loads.
        Engine.RegisterPrefab("CommonPayBox", "Rs2.DialogPayBox");
        // The shop's category tabs (DialogShop gets the click and the icon from them).
        Engine.RegisterPrefab("ShopMenuIcon", "Rs2.ShopMenuIcon", "Rs2.GridItemClick");
        // The summon results the shops open (GUIObject.activate by these names).
        Engine.RegisterPrefab("SummonSupporter_Shop", "Rs2.DialogSummonSupporter", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("SummonSupporter", "Rs2.DialogSummonSupporter", "Rs2.GUIDepthObject");
        // The small supporter card shown with a summon.
        Engine.RegisterPrefab("AvatarCardMini", "Rs2.AvatarCard");
        Engine.RegisterPrefab("SummonSupporterX10", "Rs2.DialogSummonSupporterX10", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("ItemBoxGotcha_N", "Rs2.GUIDepthObject", "Rs2.GuiAnimationEventHandler", "Rs2.DialogItemboxGotcha");
        // The fishing net (the fish bowl's list) and the fishing effects of the lobby's player.
        Engine.RegisterPrefab("Fishing_List", "Rs2.FishingNetPopup");
        Engine.RegisterPrefab("fx_fishing", "Rs2.FishingFx");
        // The pet summon's result, and its effect (the handler plays the summon's clip and skips it).
        Engine.RegisterPrefab("SummonPet", "Rs2.GUIDepthObject", "Rs2.SummonPet");
        // The pets' entities (npc type 5, by their asset names), which the pet summon shows: an npc
        // with a pet's animation, skill and AI.
        TextAsset npcs = Resources.Load<TextAsset>("tables/npc_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(npcs.text).Root.Elements().Where(r => (int?)r.Attribute("npc_type") == 5))
        {
            Engine.RegisterPrefab((string)row.Attribute("asset_name"), "Rs2.PetEntity", "UnityEngine.CharacterController", "Rs2.NpcMovement", "Rs2.CharacterEquipment",
                "Rs2.PetAnimation", "Rs2.CharacterNetwork", "Rs2.PetSkill", "Rs2.NpcFx", "Rs2.PetAI", "UnityEngine.Animator", "Rs2.MecanimEventCallback");
        }
        Engine.RegisterPrefab("PetGachaFx", "Rs2.GuiAnimationEventHandler", "Rs2.PetGacha");
        // The choice of an equipment selection ticket (the fish shop's).
        Engine.RegisterPrefab("EquipSummon_Popup", "Rs2.GUIDepthObject", "Rs2.EquipSelectionPopup");
        // The sales popup of an offer (in the shop, and the lobby's sales popups).
        Engine.RegisterPrefab("SalesPopup_Single", "Rs2.GUIDepthObject", "Rs2.SalesPopup");
        // The stall's menu.
        Engine.RegisterPrefab("DialogStall", "Rs2.DialogStallMenu");
        // The roulette dialog turns its own wheel.
        Engine.RegisterPrefab("DialogRoulette", "Rs2.RouletteController", "Rs2.DialogRoulette");
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetShopsFileValues(Component c)
    {
        if (c is Rs2.DialogShop)
        {
            // The category tabs and the offers are copies of their grid's item.
            SetGridItem((Rs2.GridController)GetMember(c, "menuGridController"), "ShopMenuIcon");
            SetGridItem((Rs2.GridController)GetMember(c, "itemGridController"), typeof(Rs2.ShopItemIcon).Name);
            return true;
        }
        if (c is Rs2.DialogSummonShop)
        {
            // One tab toggle and button per tab of SummonShopType before Remain (updateTab picks
            // toggle[type]; Awake moves tabButtons[1..3]).
            int tabs = (int)Rs2.SummonShopType.Remain;
            SetMember(GetMember(c, "guiSummonShop"), "toggle", Children<UIToggle>(c, "tab", tabs));
            SetMember(c, "tabButtons", Enumerable.Range(0, tabs).Select(i => Engine.NewChild(c.gameObject, "tabButton" + i)).ToArray());
            // A fixed slot per supporter and per pet offer of the shop item table, under their tab's
            // object; an offer is a copy of the prefab carrying ShopItemIcon or ShopPetItem.
            object supporters = GetMember(c, "guiSupporterShop");
            SetMember(supporters, "shopItemList", Slots((GameObject)GetMember(c, "supporterShopObject"), "supporterSlot", ShopRows(Rs2.ShopCategory.Supporter)));
            object pets = GetMember(c, "guiSummonPet");
            SetMember(pets, "petItems", Slots((GameObject)GetMember(c, "petSummonObject"), "petSlot", ShopRows(Rs2.ShopCategory.Pet)));
            SetPrefab(c, "supporterPrefab", typeof(Rs2.ShopItemIcon).Name);
            SetPrefab(c, "petItemPrefab", typeof(Rs2.ShopPetItem).Name);
            SetGridItem((Rs2.GridController)GetMember(c, "equipGridController"), typeof(Rs2.EquipShopItemIcon).Name);
            return true;
        }
        if (c is Rs2.GuiAnimationEventHandler)
        {
            // The handler sits on the animated object; it plays and skips that object's clips.
            if (c.GetComponent<Animation>() == null) c.gameObject.AddComponent<Animation>();
            return false;
        }
        if (c is Rs2.DialogSummonSupporter)
        {
            // The summon plays when the dialog shows: the card is drawn, its grade's effect shows at
            // the clip's first event, the result at its second (gavEvent calls the dialog's handler).
            Component handler = (Component)GetMember(c, "animationEvent");
            Animation animation = handler.GetComponent<Animation>() ?? handler.gameObject.AddComponent<Animation>();
            animation.clip = Clip("SummonSuporter", 2f, 1f, 1.5f);
            animation.AddClip(animation.clip, animation.clip.name);
            AnimationClip shortClip = Clip("SummonSuporter_Short", 1f, 0.5f, 0.75f);
            animation.AddClip(shortClip, shortClip.name);
            // It opens as a part of the popup that shows it (the compose popup's summon), which stays open.
            c.GetComponent<Rs2.GUIDepthObject>().doNotClosePrevObject = true;
            return true;
        }
        if (c is Rs2.DialogSummonSupporterX10)
        {
            // Ten card places (the code fixes ten cards), each getting a copy of the prefab carrying
            // SummonCard. The cards move in (one event: positioned), then at a touch turn over one by
            // one (an event per card, and one more when all are open) on the handler's object.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "cardsPos", Children<Transform>(c, "cardPos", 10));
            SetMember(c, "guiLinker", gui);
            SetPrefab(c, "prefabCard", typeof(Rs2.SummonCard).Name);
            Component handler = (Component)GetMember(c, "animationEvent");
            Animation animation = handler.GetComponent<Animation>() ?? handler.gameObject.AddComponent<Animation>();
            SetReference(c, "animation", animation);
            AnimationClip moveIn = Clip("SummonSuporter_MoveIn", 1f, 0.5f);
            animation.AddClip(moveIn, moveIn.name);
            AnimationClip showResult = Clip("SummonSuporter_ShowResult", 2.4f, Enumerable.Range(1, 11).Select(i => i * 0.2f).ToArray());
            animation.AddClip(showResult, showResult.name);
            return true;
        }
        if (c is Rs2.DialogFishing)
        {
            // A name and amount label per fish of the fish table (by its payment method, as the bowl
            // counts it).
            object gui = GetMember(c, "guiLinker");
            TextAsset fish = Resources.Load<TextAsset>("tables/fish_table");
            int[] kinds = System.Xml.Linq.XDocument.Parse(fish.text).Root.Elements()
                .Select(r => (int)ContentHelper.Fish.getPaymentMethod((Rs2.DataCode.Value)(uint)r.Attribute("fish_code"))).ToArray();
            Rs2.GUIFishAmount[] amounts = DataObjects<Rs2.GUIFishAmount>(c, "fishAmount", kinds.Length);
            for (int i = 0; i < kinds.Length; i++) amounts[i].fishcode = kinds[i];
            SetMember(gui, "fishAmount", amounts);
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogFishShop)
        {
            // The offers are copies of the grid's item; the fishing net is shown beside them.
            SetGridItem((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.FishShopItem).Name);
            SetMember(c, "nameFishingNet", "Fishing_List");
            return true;
        }
        if (c is Rs2.FishingNetPopup)
        {
            SetGridItem((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.FishingNetItem).Name);
            return true;
        }
        if (c is Rs2.FishingFx)
        {
            // An effect object per FishingFxType.
            SetMember(c, "_fishingFx", ChildObjects(c, "fx", (int)Rs2.FishingFxType.Max));
            return true;
        }
        if (c is Rs2.DialogRoulette)
        {
            // Three weekly rewards; a stock per free play of the day (time.free.gacha.term).
            object accrue = GetMember(c, "guiAccrueInfo");
            SetMember(accrue, "accrueReward", DataObjects<Rs2.DialogRoulette.GUIRouletteReward>(c, "accrueReward", 3));
            SetMember(accrue, "stocks", DataObjects<Rs2.DialogRoulette.GUIRouletteStock>(c, "stock", Rs2.PropertyTable.getValue("time.free.gacha.term").Split('/').Length));
            SetMember(c, "guiAccrueInfo", accrue);
            SetPrefab(c, "prefabRouletteReward", typeof(Rs2.DialogRouletteReward).Name);
            SetPrefab(c, "prefabRewardList", typeof(Rs2.DialogRouletteRewardList).Name);
            return true;
        }
        if (c is Rs2.RouletteController)
        {
            // The wheel's items are copies of the prefab carrying RouletteItem; its animation sits on
            // the handler's object: the start runs into the loop, the end shows the result.
            SetPrefab(c, "prefabRouletteItem", typeof(Rs2.RouletteItem).Name);
            Component handler = (Component)GetMember(c, "animationEvent");
            Animation animation = handler.GetComponent<Animation>() ?? handler.gameObject.AddComponent<Animation>();
            SetReference(c, "rouletteAnimation", animation);
            foreach (AnimationClip clip in new[] { Clip("Roulette_Start", 1f, 0.5f, 1f), Clip("Roulette_Loop", 0.5f, 0.5f), Clip("Roulette_End", 1f, 0.5f, 1f) })
            {
                animation.AddClip(clip, clip.name);
            }
            return true;
        }
        if (c is Rs2.EquipSelectionPopup)
        {
            // A tab (and its lock) per kind of equipment: weapon, sub weapon, gear, accessory; the
            // choices are copies of the grid's item.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "tabLock", ChildObjects(c, "tabLock", 4));
            SetMember(c, "guiLinker", gui);
            SetMember(c, "tabToggle", Children<UIToggle>(c, "tab", 4));
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), typeof(Rs2.EquipSelectionItem).Name);
            return true;
        }
        if (c is Rs2.SummonPet)
        {
            // The summon's effect is a copy of its prefab.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "summonFx", Resources.Load<GameObject>("PetGachaFx"));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.PetGacha)
        {
            // Its clip shows the pet at its event.
            SetMember(c, "animationName", "PetGacha");
            AnimationClip clip = Clip("PetGacha", 2f, 1.5f);
            c.GetComponent<Animation>().AddClip(clip, clip.name);
            return true;
        }
        if (c is Rs2.DialogEventShop)
        {
            // The open events' shops, the items of one and the payment items it takes are copies of
            // their grids' items.
            SetGridItem((Rs2.GridController)GetMember(c, "_shopListGird"), typeof(Rs2.EventShopListItem).Name);
            SetGridItem((Rs2.GridController)GetMember(c, "_shopItemGird"), typeof(Rs2.EventShopItem).Name);
            SetGridItem((Rs2.GridController)GetMember(c, "_paymentItemGird"), typeof(Rs2.EventPaymentItem).Name);
            return true;
        }
        if (c is Rs2.DialogRaidShop)
        {
            SetGridItem((Rs2.GridController)GetMember(c, "equipGridController"), typeof(Rs2.EquipShopItemIcon).Name);
            return true;
        }
        if (c is Rs2.DialogItemboxGotcha)
        {
            // The list of the party members who may wear the item refers to the box it is in.
            SetReference(GetMember(c, "equipablePartyMemberList"), "itemBoxGotcha", c);
            return true;
        }
        if (c is Rs2.DialogCarrotPointPopup)
        {
            // A carrot per step of the subcash reward table (five buttons), its growth's pictures;
            // the exchange's result is a copy of the prefab carrying ExchangeResultPopup.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "carrotPoints", DataObjects<Rs2.GUICarrotPoint>(c, "carrotPoint", 5));
            SetMember(gui, "carrotTextures", Enumerable.Range(0, 4).Select(i => new Texture2D(2, 2)).ToArray());
            SetPrefab(c, "exchangeResultPopupPrefab", typeof(Rs2.ExchangeResultPopup).Name);
            return true;
        }
        if (c is Rs2.ShopPetItem)
        {
            // The main price and the second one (setItemPaymentInfos fills both).
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "paymentInfos", PaymentInfos(c, "paymentInfo", 2));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        return false;
    }

    /// <summary>A clip of that length whose events call gavEvent (GuiAnimationEventHandler) at those times.</summary>
    private static AnimationClip Clip(string name, float length, params float[] gavEvents)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        foreach (float time in gavEvents)
        {
            clip.AddEvent(new AnimationEvent { time = time, functionName = "gavEvent" });
        }
        return clip;
    }

    /// <summary>The rows of the shop item table in that category.</summary>
    private static int ShopRows(Rs2.ShopCategory category)
    {
        TextAsset shop = Resources.Load<TextAsset>("tables/shop_item_table");
        return System.Xml.Linq.XDocument.Parse(shop.text).Root.Elements().Count(r => (int)r.Attribute("category") == (int)category);
    }

    /// <summary>count blank child objects of root (fixed slots that the code fills).</summary>
    private static GameObject[] Slots(GameObject root, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Engine.NewChild(root, name + i)).ToArray();
    }

    /// <summary>A prefab field holds the registered prefab of that name, not a blank child.</summary>
    private static void SetPrefab(Component c, string field, string prefabName)
    {
        GameObject blank = GetMember(c, field) as GameObject;
        if (blank != null && blank.transform.parent != null) Object.DestroyImmediate(blank);
        SetMember(c, field, Resources.Load<GameObject>(prefabName));
    }

    /// <summary>count price displays (an icon and a label each, blank children of c).</summary>
    private static Rs2.GUIPaymentInfo[] PaymentInfos(Component c, string name, int count)
    {
        Rs2.GUIPaymentInfo[] infos = new Rs2.GUIPaymentInfo[count];
        for (int i = 0; i < count; i++)
        {
            infos[i].paymentIcon = Carry(Engine.NewChild(c.gameObject, name + i + ".icon"), typeof(UISprite)).GetComponent<UISprite>();
            infos[i].itemCost = Carry(Engine.NewChild(c.gameObject, name + i + ".cost"), typeof(UILabel)).GetComponent<UILabel>();
        }
        return infos;
    }
}
