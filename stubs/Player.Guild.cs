// Stand-in for the Unity player: what the prefab and scene files (not here) of the guild's screens
// and of the guild hall hold, as the code shows it.
using UnityEngine;

public static partial class Player
{
    /// <summary>The guild hall's scenes: one per level of the hall, by the asset names of the guild hall
    /// table (SceneManager loads the hall of the guild's level), holding what the GuildHall scene holds.</summary>
    private static void RegisterGuildScenes()
    {
        foreach (string scene in GuildHallScenes())
        {
            Engine.RegisterScene(scene, SceneObjects("GuildHall"));
        }
    }

    private static System.Collections.Generic.IEnumerable<string> GuildHallScenes()
    {
        TextAsset hall = Resources.Load<TextAsset>("tables/guildhall_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(hall.text).Root.Elements())
        {
            if ((int)row.Attribute("object_type") == (int)Rs2.GuildHallItemType.GuildHall) yield return (string)row.Attribute("asset_name");
        }
    }

    private static bool IsGuildHallScene()
    {
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        return scene == "GuildHall" || System.Linq.Enumerable.Contains(GuildHallScenes(), scene);
    }

    /// <summary>The GUI prefabs of the guild's screens whose name is not their component's class name.</summary>
    private static void RegisterGuildPrefabs()
    {
        // The rows of the guild's lists of members, applicants and history: one prefab per kind.
        foreach (Rs2.DialogGuildMemberListItem.ShowType type in System.Enum.GetValues(typeof(Rs2.DialogGuildMemberListItem.ShowType)))
        {
            Engine.RegisterPrefab(typeof(Rs2.DialogGuildMemberListItem).Name + type, "Rs2.DialogGuildMemberListItem");
        }
        Engine.RegisterPrefab("DialogGuildShop(Popup)", "Rs2.DialogGuildShop");
        // A row of the delegation list is a toggle (its Awake gets it).
        Engine.RegisterPrefab(typeof(Rs2.DialogGuildDelegationListItem).Name, "Rs2.DialogGuildDelegationListItem", "UIToggle");
        // The guild hall's popups (closed by their depth object) and the models of its objects, by
        // the asset names of the guild hall table: the bonfire and the flag carry their parts.
        Engine.RegisterPrefab("AttendanceAndPvPReward", "Rs2.AttendanceAndPvPReward", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("GuildHallItemInfoPopup", "Rs2.GuildHallItemInfoPopup", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("GuildHallItemLevelUpPopup", "Rs2.GuildHallItemLevelUpPopup", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("GuildhallItemDevelopmentListPopup", "Rs2.GuildHallItemDevelopmentList", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("EmployGuildHallManagerPopup", "Rs2.EmployGuildHallManagerPopup", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("GuildHallDetailInfoPopup", "Rs2.GuildHallDetailInfoPopup", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab(typeof(Rs2.SquareBonfire).Name, "Rs2.SquareBonfire");
        TextAsset hall = Resources.Load<TextAsset>("tables/guildhall_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(hall.text).Root.Elements())
        {
            Rs2.GuildHallItemType type = (Rs2.GuildHallItemType)(int)row.Attribute("object_type");
            string asset = (string)row.Attribute("asset_name");
            if (type == Rs2.GuildHallItemType.BonFire) Engine.RegisterPrefab(asset, "Rs2.GuildBonFire");
            else if (type == Rs2.GuildHallItemType.Flag) Engine.RegisterPrefab(asset, "Rs2.GuildFlag");
        }
    }

    /// <summary>The values the prefab files give the components of the guild's screens; true when c was
    /// one of them.</summary>
    private static bool SetGuildFileValues(Component c)
    {
        if (c is Rs2.DialogGuildEstablish)
        {
            // The recommend and establish tabs; the lists' rows are guild rows; the search popup
            // and the emblem choice open when the code shows them.
            SetMember(c, "tabButtons", Children<UIToggle>(c, "tabButton", 2));
            object recommend = GetMember(c, "guiLinkerRecommend");
            Under((GameObject)GetMember(recommend, "rootObject"), recommend, "subscriptionCount", "subscriptionGridCtrl", "recommendedGridCtrl");
            Rows((Rs2.GridController)GetMember(recommend, "subscriptionGridCtrl"), typeof(Rs2.DialogGuildListItem).Name);
            Rows((Rs2.GridController)GetMember(recommend, "recommendedGridCtrl"), typeof(Rs2.DialogGuildListItem).Name);
            object establish = GetMember(c, "guiLinkerEstablish");
            Under((GameObject)GetMember(establish, "rootObject"), establish, "inputGuildName", "inputGuildIntroduction", "emblem", "establishButtonName");
            SetMember(c, "guildInfoPopupName", typeof(Rs2.DialogGuildInfoPopup).Name);
            GuildPopups(c, "guiSelectMark", "searchPopup");
            return true;
        }
        if (c is Rs2.DialogGuildMain)
        {
            // The info, history and recommend tabs; the members' rows, the history's and the
            // recommended guilds'; the popups by their prefabs.
            SetMember(c, "tabButtons", Children<UIToggle>(c, "tabButton", 3));
            Rs2.GridController history = Rows((Rs2.GridController)GetMember(GetMember(c, "guiGuildHistory"), "gridCtrl"),
                typeof(Rs2.DialogGuildMemberListItem).Name + Rs2.DialogGuildMemberListItem.ShowType.History, "_showType", Rs2.DialogGuildMemberListItem.ShowType.History);
            // A history row has no level and name label, manager icon or attendance mark (their fields
            // are missing references, as destroyed objects).
            object row = GetMember(history.item.GetComponent<Rs2.DialogGuildMemberListItem>(), "guiLinker");
            foreach (string field in new[] { "levelAndAvatarName", "managerIcon", "attendance" })
            {
                Object part = (Object)GetMember(row, field);
                Object.DestroyImmediate(part is Component ? ((Component)part).gameObject : part);
            }
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiRecommend"), "recommendedGridCtrl"), typeof(Rs2.DialogGuildListItem).Name);
            SetMember(c, "guildInfoPopupName", typeof(Rs2.DialogGuildInfoPopup).Name);
            SetMember(c, "guildManagingPopupName", typeof(Rs2.DialogGuildManagingPopup).Name);
            SetMember(c, "guildRewardPopupName", typeof(Rs2.AttendanceAndPvPReward).Name);
            GuildMembers(c, "guiGuildMembers", Rs2.DialogGuildMemberListItem.ShowType.Normal);
            GuildPopups(c, "searchPopup");
            return true;
        }
        if (c is Rs2.DialogGuildInfoPopup)
        {
            GuildMembers(c, "guiGuildMembers", Rs2.DialogGuildMemberListItem.ShowType.Normal);
            return true;
        }
        if (c is Rs2.DialogGuildManagingPopup)
        {
            // The members, join requests and emblem tabs; the notice and introduction sub tabs; the
            // members' and the requests' rows; the delegation list's rows.
            SetMember(c, "toggles", Children<UIToggle>(c, "toggle", 3));
            object info = GetMember(c, "guiGuildInfo");
            SetMember(info, "toggles", Children<UIToggle>(c, "subToggle", 2));
            SetMember(c, "guiGuildInfo", info);
            GuildMembers(c, "guiGuildMembers", Rs2.DialogGuildMemberListItem.ShowType.Managing);
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiAcceptMembers"), "gridCtrl"), typeof(Rs2.DialogGuildMemberListItem).Name + Rs2.DialogGuildMemberListItem.ShowType.Acception,
                "_showType", Rs2.DialogGuildMemberListItem.ShowType.Acception);
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiDelegations"), "gridCtrl"), typeof(Rs2.DialogGuildDelegationListItem).Name);
            // The requests' and the delegation's widgets show with their roots.
            object accept = GetMember(c, "guiAcceptMembers");
            Under((GameObject)GetMember(accept, "rootObject"), accept, "gridCtrl", "requestCount", "autoAccept");
            object delegations = GetMember(c, "guiDelegations");
            Under((GameObject)GetMember(delegations, "rootObject"), delegations, "title", "buttonLabel", "gridCtrl");
            SetMember(c, "inputConfirmPopupName", typeof(Rs2.ConfirmByInputNamePopup).Name);
            SetMember(c, "confirmChangeMarkPopupName", typeof(Rs2.ConfirmChangeGuildMarkPopup).Name);
            GuildPopups(c, "guiSelectMark");
            ((GameObject)GetMember(GetMember(c, "guiDelegations"), "rootObject")).SetActive(false);
            return true;
        }
        if (c is Rs2.DialogGuildSearchPopup)
        {
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiLinker"), "gridCtrl"), typeof(Rs2.DialogGuildListItem).Name);
            return true;
        }
        if (c is Rs2.DialogGuildListItem)
        {
            // The buttons by ButtonType (show info, join, cancel).
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "buttons", ChildObjects(c, "button", 3));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogGuildMemberListItem)
        {
            // The buttons by ButtonType (show info, deport, accept, refuse).
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "buttons", ChildObjects(c, "button", 4));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.GUIGuildSelectMarkBase)
        {
            Rows(((Rs2.GUIGuildSelectMarkBase)c).gridCtrl, typeof(Rs2.DialogGuildMarkListItem).Name);
            return true;
        }
        if (c is Rs2.DialogGuildMarkListItem)
        {
            // The marks' atlas holds Guildmark01 to Guildmark12 (setInitValue names a mark by its
            // index; the selection lists one per sprite of the atlas).
            UIAtlas atlas = Carry(Engine.NewChild(c.gameObject, "atlas"), typeof(UIAtlas)).GetComponent<UIAtlas>();
            SetMember(atlas, "mSprites", System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, 12), i => "Guildmark" + i.ToString("D2"))));
            ((Rs2.DialogGuildMarkListItem)c).markSprite.atlas = atlas;
            return true;
        }
        if (c is Rs2.DialogGuildDelegationListItem)
        {
            // Checking the row's toggle selects its member.
            c.GetComponent<UIToggle>().onChange.Add(new EventDelegate(((Rs2.DialogGuildDelegationListItem)c).gevSelectItem));
            return true;
        }
        if (c is Rs2.GuildHallItemController)
        {
            // A place per object of the guild hall (GuildHallItemType GuildHall to GuildManager), each
            // with its spawn point, its trigger area (its AreaTrigger makes the collider, scaled to
            // the area) and its item, standing in a row 8 apart, 10 ahead of the players' spawn;
            // the items' menu head message is the prefab carrying GuildHallItemHeadMessageHelper.
            int count = Rs2.GuildHallItemType.Boundary - Rs2.GuildHallItemType.GuildHall;
            Rs2.GuildItemGenInfo[] places = DataObjects<Rs2.GuildItemGenInfo>(c, "itemGenInfo", count);
            for (int i = 0; i < count; i++)
            {
                places[i].itemType = Rs2.GuildHallItemType.GuildHall + i;
                Vector3 place = new Vector3(8f * i - 24f, 0f, 10f);
                places[i].generatePos.position = place;
                places[i].areaTrigger.transform.position = place;
                places[i].areaTrigger.transform.localScale = new Vector3(3f, 3f, 3f);
                places[i].guildHallItem.transform.position = place;
            }
            SetMember(c, "_itemGenInfo", places);
            Carry((GameObject)GetMember(c, "menuHeadMessagePrefab"), typeof(Rs2.GuildHallItemHeadMessageHelper), typeof(UIFollowTarget));
            return true;
        }
        if (c is Rs2.GuildHallItemDevelopmentList)
        {
            // A row per object of the hall.
            Rows((Rs2.GridController)GetMember(c, "_gridContriller"), typeof(Rs2.GuildHallItemDevelopmentIcon).Name);
            return true;
        }
        if (c is Rs2.GuildBonFire)
        {
            // Its area (the AreaTrigger makes the collider) is four wide, as the square's lit fires.
            ((Component)GetMember(c, "_areaTrigger")).transform.localScale = new Vector3(4f, 4f, 4f);
            return true;
        }
        if (c is Rs2.SquareBonfireController)
        {
            // The lobby's campfires (slots 1 to 3) stand in a row 10 behind the players' spawn, each
            // with its area; the fire is the prefab carrying SquareBonfire, its head message the
            // prefab carrying SquareBonfireHeadMessageHelper.
            Rs2.SquareBonfireGenInfo[] places = DataObjects<Rs2.SquareBonfireGenInfo>(c, "bonfireGenInfo", 3);
            for (int i = 0; i < places.Length; i++)
            {
                Vector3 place = new Vector3(8f * i - 8f, 0f, -10f);
                places[i].prefabName = typeof(Rs2.SquareBonfire).Name;
                places[i].scale = Vector3.one;
                places[i].generatePos.transform.position = place;
                places[i].areaTrigger.transform.position = place;
            }
            SetMember(c, "bonfireGenInfos", places);
            Carry((GameObject)GetMember(c, "bonfireHeadMessagePrefab"), typeof(Rs2.SquareBonfireHeadMessageHelper), typeof(UIFollowTarget));
            return true;
        }
        if (c is Rs2.GuildFlag)
        {
            // The flag's cloth shows the emblem in its first material.
            ((Renderer)GetMember(c, "_renderer")).materials = new[] { new Material((Shader)null) };
            return true;
        }
        if (c is Rs2.AttendanceAndPvPReward)
        {
            // The rewards' list: rows of the reward item prefab; the popup opens with a scale and a
            // brightness tween.
            object gui = GetMember(c, "guiLinker");
            Rows((Rs2.GridController)GetMember(gui, "girdCtrl"), typeof(Rs2.AttendanceAndPvPRewardItem).Name);
            SetMember(gui, "scaleFX", c.gameObject.AddComponent<TweenScale>());
            SetMember(gui, "brightFX", Carry(Engine.NewChild(c.gameObject, "bright"), typeof(UISprite), typeof(TweenAlpha)).GetComponent<TweenAlpha>());
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogLobby)
        {
            // The guild hall's help page is the prefab carrying HelpPage (the rest of the lobby's
            // values follow in Player).
            object help = GetMember(c, "guiGuildHallHelpPage");
            SetMember(help, "prefabName", typeof(Rs2.HelpPage).Name);
            SetMember(c, "guiGuildHallHelpPage", help);
            // The lobby's buff icons (five; the icon stand is what a touch opens the buffs' list
            // with, a row per buff).
            GameObject buffs = Engine.NewChild(c.gameObject, "buffIconList");
            Rs2.BuffIconListInLobby list = buffs.AddComponent<Rs2.BuffIconListInLobby>();
            Engine.FillInspectorFields(buffs);
            Carry((GameObject)GetMember(list, "iconstand"), typeof(BoxCollider), typeof(UIWidget));
            SetMember(list, "buffIcons", Children<Rs2.BuffIconInLobby>(list, "buffIcon", 5));
            SetMember(list, "buffIconsInScenario", Children<Rs2.BuffIconInLobby>(list, "buffIconInScenario", 5));
            Component buffInfos = (Component)GetMember(list, "dialogBuffInfoList");
            Rows((Rs2.GridController)GetMember(buffInfos, "gridIconController"), typeof(Rs2.BuffInfoIcon).Name);
            buffInfos.gameObject.SetActive(false);
            return false;
        }
        if (c is Rs2.DialogGuildShop)
        {
            Rows((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.GuildShopItem).Name);
            return true;
        }
        if (c is Rs2.DialogGuildTotalWarLobby)
        {
            // A stand per team (three); the cooperation and competition tabs, each with its new icon.
            SetMember(c, "_teamStand", Children<Transform>(c, "teamStand", 3));
            SetMember(c, "_guildTab", Children<UIToggle>(c, "guildTab", 2));
            SetMember(c, "_guildTabNewIcon", ChildObjects(c, "guildTabNewIcon", 2));
            return true;
        }
        if (c is Rs2.DialogGuildTotalWarEditParty)
        {
            TeamPages(c, "_guildTotalWarTeams");
            return true;
        }
        if (c is Rs2.GuildTotalWarCooperation)
        {
            // A box per row of the cooperation's reward table; its ranking, reward list and reward
            // popups are closed until opened; its lobby is the dialog it stands in.
            SetReference(c, "_dialogGuildTotalWarLobby", c.GetComponentInParent<Rs2.DialogGuildTotalWarLobby>());
            int boxes = System.Linq.Enumerable.Count(System.Xml.Linq.XDocument.Parse(Resources.Load<TextAsset>("tables/guild_totalwar_coop_reward_table").text).Root.Elements());
            SetMember(c, "_rewardBoxInfo", DataObjects<Rs2.GuildTotalWarRewardBoxInfo>(c, "rewardBox", boxes));
            GuildPopups(c, "_guildTotalWarRankInfo", "_guildTotalWarRewardInfo", "_guildTotalWarReward");
            return true;
        }
        if (c is Rs2.GuildTotalWarCompetition)
        {
            SetReference(c, "_dialogGuildTotalWarLobby", c.GetComponentInParent<Rs2.DialogGuildTotalWarLobby>());
            GuildPopups(c, "_guildTotalWarRankInfo", "_guildTotalWarRewardInfo", "_guildTotalWarReward");
            return true;
        }
        if (c is Rs2.GuildTotalWarRankInfo)
        {
            // The cooperation and competition tabs, this week's and last week's; the rows of both
            // lists; closed by its depth object.
            Carry(c.gameObject, typeof(Rs2.GUIDepthObject));
            SetMember(c, "_rankingToggle", Children<UIToggle>(c, "rankingToggle", 2));
            SetMember(c, "_weeklyRankingToggle", Children<UIToggle>(c, "weeklyRankingToggle", 2));
            Rows((Rs2.GridController)GetMember(c, "_coopGridController"), typeof(Rs2.GuildTotalWarRankInfoItem).Name);
            Rows((Rs2.GridController)GetMember(c, "_competeGridController"), typeof(Rs2.GuildTotalWarRankInfoItem).Name);
            return true;
        }
        if (c is Rs2.GuildTotalWarRewardInfo)
        {
            // The cooperation and competition tabs (GuildTotalWarRewardMenuState), a row per reward.
            Carry(c.gameObject, typeof(Rs2.GUIDepthObject));
            SetMember(c, "_toggle", Children<UIToggle>(c, "toggle", 2));
            Rows((Rs2.GridController)GetMember(c, "_gridController"), typeof(Rs2.GuildTotalWarRewardInfoItem).Name);
            return true;
        }
        if (c is Rs2.GuildTotalWarReward)
        {
            // The rewards received, a row each.
            Carry(c.gameObject, typeof(Rs2.GUIDepthObject));
            Rows((Rs2.GridController)GetMember(c, "_gridController"), typeof(Rs2.DialogPostRewardItem).Name);
            return true;
        }
        return false;
    }

    /// <summary>The members' panel of a guild screen, whose rows are member rows of that kind.</summary>
    private static void GuildMembers(Component c, string field, Rs2.DialogGuildMemberListItem.ShowType kind)
    {
        Rs2.GUIGuildMembersBase members = (Rs2.GUIGuildMembersBase)GetMember(c, field);
        Rows((Rs2.GridController)GetMember(members, "gridCtrl"), typeof(Rs2.DialogGuildMemberListItem).Name + kind, "_showType", kind);
    }

    /// <summary>The popups of a screen, closed until the code opens them.</summary>
    private static void GuildPopups(Component c, params string[] fields)
    {
        foreach (string field in fields)
        {
            ((Component)GetMember(c, field)).gameObject.SetActive(false);
        }
    }
}
