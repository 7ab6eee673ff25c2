// Stand-in for the Unity player: what the prefab files (not here) of the social screens (friends,
// post, attendance, achievements, quests, settings) hold, as the code shows it.
using System.Linq;
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name.</summary>
    private static void RegisterSocialPrefabs()
    {
        // The rows of the friends dialog's lists: one prefab per kind of row (the kind is set in the
        // prefab and picks the row's buttons).
        foreach (Rs2.DialogFriendsItem.FriendsItemType type in System.Enum.GetValues(typeof(Rs2.DialogFriendsItem.FriendsItemType)))
        {
            Engine.RegisterPrefab(FriendRowPrefab(type), "Rs2.DialogFriendsItem");
        }
        // The attendance books, and the popup of a day's reward.
        Engine.RegisterPrefab("DialogAttendanceBook", "Rs2.DialogAttendance");
        Engine.RegisterPrefab("AttendanceAndPvPRewardPopup", "Rs2.AttendanceAndPvPReward", "Rs2.GUIDepthObject");
        // The post box's popups: an operator's message, the supporters of a selection coupon (a card
        // each, which a touch picks).
        Engine.RegisterPrefab("GMMessagePopUp", "Rs2.GmMessagePopup");
        Engine.RegisterPrefab("SupporterSelectiontPopup", "Rs2.SupporterSelectionPopup", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("SelectionSupporterCard", "Rs2.SupporterCardItem", "Rs2.GridItemClick");
        // The head marks of the square's NPCs, which follow their NPC.
        Engine.RegisterPrefab("SquareNpcHeadMessage", "Rs2.SquareNpcHeadMessageHelper", "UIFollowTarget");
        Engine.RegisterPrefab("SquareNpcHeadMessageAlwaysPop", "Rs2.SquareNpcHeadMessageHelperAlwaysPop", "UIFollowTarget");
        // The quest boards' rows (a touch selects one), and the popup of a quest's rewards.
        Engine.RegisterPrefab("QuestListItem", "Rs2.DialogQuestListItem", "Rs2.GridItemClick");
        Engine.RegisterPrefab("QuestRewardPopup", "Rs2.GUIDepthObject", "Rs2.DialogQuestRewardPopup");
        // The level up and adventure packages' popups.
        Engine.RegisterPrefab("DialogLvPackage", "Rs2.AttainmentPackagePopup");
        Engine.RegisterPrefab("DialogADVPackage", "Rs2.AttainmentPackagePopup");
        // The event quests' popup.
        Engine.RegisterPrefab("DialogEventQuest", "Rs2.GUIDepthObject", "Rs2.DialogEventQuestPopup");
        // The supporters' bonds.
        Engine.RegisterPrefab("DialogRelationship", "Rs2.DialogRelationShip");
        // The settings that the play screen's pause menu opens (GUIObject.settingController).
        Engine.RegisterPrefab(Rs2.GUIObject.settingController, "Rs2.GUIDepthObject", "Rs2.SettingsController");
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetSocialFileValues(Component c)
    {
        if (c is Rs2.DialogFriend)
        {
            // The tabs (game friends, messenger friends, requests: FriendsTabType) with their
            // new-marks, and the requests tab's sub tabs (to me, mine: FriendsSubTabType), the first
            // with a new-mark. Each tab's objects are under a root; a list's page is its grid's parent.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "tabs", Children<UIToggle>(c, "tab", 3));
            SetMember(gui, "tabNewFlags", ChildObjects(c, "tabNewFlag", 3));
            SetMember(gui, "subTabs", Children<UIToggle>(c, "subTab", 2));
            SetMember(gui, "subTabNewFlag", ChildObjects(c, "subTabNewFlag", 1));
            GameObject[] roots = ChildObjects(c, "tabObjectRoot", 3);
            SetMember(gui, "tabObjectRoots", roots);
            Rs2.DialogFriendsItem.FriendsItemType[] rows = { Rs2.DialogFriendsItem.FriendsItemType.GameFriend,
                Rs2.DialogFriendsItem.FriendsItemType.MessengerFriend, Rs2.DialogFriendsItem.FriendsItemType.AcceptFriend,
                Rs2.DialogFriendsItem.FriendsItemType.RequestFriend };
            Rs2.GridController[] grids = new Rs2.GridController[4];
            UIScrollView[] views = new UIScrollView[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject page = Engine.NewChild(roots[i < 2 ? i : 2], "page" + i);
                grids[i] = FriendList(Engine.NewChild(page, "grid"), rows[i]);
                views[i] = Carry(Engine.NewChild(page, "scrollView"), typeof(UIScrollView)).GetComponent<UIScrollView>();
            }
            SetMember(gui, "gridControllers", new[] { grids[0], grids[1] });
            SetMember(gui, "scrollViews", new[] { views[0], views[1] });
            SetMember(gui, "subGridControllers", new[] { grids[2], grids[3] });
            SetMember(gui, "subScrollViews", new[] { views[2], views[3] });
            FriendList(((Rs2.GridController)GetMember(gui, "gridRecommend")).gameObject, Rs2.DialogFriendsItem.FriendsItemType.Recommend);
            // The search popup, closed until gevSearchFriends; its list shows the player found.
            GameObject search = (GameObject)GetMember(gui, "searchPopup");
            Carry(search, typeof(Rs2.DialogFriendsSearch));
            FriendList(((Rs2.GridController)GetMember(GetMember(search.GetComponent<Rs2.DialogFriendsSearch>(), "guiLinker"), "gridController")).gameObject,
                Rs2.DialogFriendsItem.FriendsItemType.Recommend);
            search.SetActive(false);
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogPost)
        {
            // A tab and its new-mark per PostTabType; the posts and the operator messages are copies
            // of their grid's item; the reward popup is a popup shown when something was taken.
            object gui = GetMember(c, "guiLinker");
            int tabs = (int)Rs2.DialogPost.PostTabType.Boundary;
            SetMember(gui, "postTabs", Children<UIToggle>(c, "postTab", tabs));
            SetMember(gui, "newFlags", Enumerable.Range(0, tabs).Select(i => Engine.NewChild(c.gameObject, "newFlag" + i)).ToArray());
            SetMember(c, "guiLinker", gui);
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), typeof(Rs2.PostItem).Name);
            SetGridItem((Rs2.GridController)GetMember(c, "gmGridController"), typeof(Rs2.GmMessageItem).Name);
            Component reward = (Component)GetMember(c, "dialogPostRewards");
            Carry(reward.gameObject, typeof(Rs2.GUIDepthObject));
            SetGridItem(((Rs2.DialogPostReward)reward).gridControll, typeof(Rs2.DialogPostRewardItem).Name);
            reward.gameObject.SetActive(false);
            return true;
        }
        if (c is Rs2.DialogAttendance)
        {
            // A book for 14 days and one each for 3, 5 and 7 days, with an icon per day (the day
            // checked shows an animated mark); only the book shown is active.
            foreach (var book in new[] { ("attendance14Days", 14), ("attendance3Days", 3), ("attendance5Days", 5), ("attendance7Days", 7) })
            {
                Component books = (Component)GetMember(c, book.Item1);
                Rs2.AttendanceIcon[] icons = Children<Rs2.AttendanceIcon>(books, "day", book.Item2);
                foreach (Rs2.AttendanceIcon icon in icons)
                {
                    GameObject check = (GameObject)GetMember(GetMember(icon, "iconInfo"), "checkedIcon");
                    check.AddComponent<Animation>();
                    check.SetActive(false);
                }
                SetMember(books, "attendanceIcons", icons);
                books.gameObject.SetActive(false);
            }
            return true;
        }
        if (c is Rs2.DialogAchievement)
        {
            // The achievements are rows of the grid.
            SetGridItem((Rs2.GridController)GetMember(GetMember(c, "guiLinker"), "gridCtrl"), typeof(Rs2.AchievementItem).Name);
            return true;
        }
        if (c is Rs2.AttainmentPackagePopup)
        {
            // The package's rewards are rows of the grid; the level up package's file sets its type.
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), typeof(Rs2.PackageGridItem).Name);
            if (c.name.StartsWith("DialogLvPackage")) ((Rs2.AttainmentPackagePopup)c)._curType = Rs2.AttainmentPackage.LevelUp;
            return true;
        }
        if (c is Rs2.DialogEventQuestPopup)
        {
            // The event quests are rows of the grid.
            SetGridItem((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.EventQuestItem).Name);
            return true;
        }
        if (c is Rs2.DialogRelationShip)
        {
            // The bonds are rows of a wrapped list inside the scroll view's panel.
            Component scroll = (Component)GetMember(c, "_scrollView");
            Carry(scroll.gameObject, typeof(UIPanel));
            Under(scroll.gameObject, c, "_wrapController");
            Rs2.WrapController wrap = (Rs2.WrapController)GetMember(c, "_wrapController");
            Carry(wrap.gameObject, typeof(UIWrapContent));
            wrap.item = Resources.Load<GameObject>(typeof(Rs2.RelationshipItem).Name);
            return true;
        }
        if (c is Rs2.RelationshipItem)
        {
            // Five supporter cards, each with its place, its effect and its hold.
            SetMember(c, "_avatarCardTransforms", ChildObjects(c, "card", 5).Select(o => o.transform).ToArray());
            SetMember(c, "_activatedEffect", ChildObjects(c, "effect", 5));
            SetMember(c, "_holdControl", Children<Rs2.UI_HoldController>(c, "hold", 5));
            return true;
        }
        if (c is Rs2.SettingsController && c.GetComponent<Rs2.GUIDepthObject>() != null)
        {
            // The low resolution toggle has a row of its own (initGraphicOptions hides the row). The
            // coupon popup is a popup of its own, closed until opened; the code typed shows in its
            // label.
            Under(Engine.NewChild(c.gameObject, "lowResolutionRow"), c, "lowResolutionTextures");
            Component coupon = (Component)GetMember(c, "couponPopup");
            Carry(coupon.gameObject, typeof(Rs2.GUIDepthObject));
            ((UIInput)GetMember(coupon, "couponInput")).label = (UILabel)GetMember(coupon, "couponCodeLabel");
            coupon.gameObject.SetActive(false);
            return true;
        }
        if (c is Rs2.SquareNpcsController)
        {
            // An NPC per event of the square (quest boards, achievements, shops), standing around
            // the square's middle, each with the area that runs its event when the player walks in;
            // the NPCs' head marks are the prefabs carrying their helpers. The quest boards' NPCs
            // are those of the npc table after QuestGiver, in the order of the events.
            int count = (int)Rs2.SquareEventType.Boundary;
            Rs2.SquareNpcGenInfo[] infos = new Rs2.SquareNpcGenInfo[count];
            for (int i = 0; i < count; i++)
            {
                Rs2.SquareEventType type = (Rs2.SquareEventType)i;
                GameObject place = Engine.NewChild(c.gameObject, "npc" + type);
                float angle = i * 2f * Mathf.PI / count;
                place.transform.position = new Vector3(8f * Mathf.Cos(angle), 0f, 8f * Mathf.Sin(angle));
                GameObject area = Engine.NewChild(place, "area");
                area.transform.localScale = new Vector3(3f, 3f, 3f);
                infos[i] = new Rs2.SquareNpcGenInfo { eventType = type, prefabName = typeof(Rs2.SquareNpc).Name, scale = Vector3.one,
                    generatePos = place, areaTrigger = area.AddComponent<Rs2.AreaTrigger>(),
                    npcCode = type <= Rs2.SquareEventType.EventQuest ? QuestGiver + (uint)i : 0 };
            }
            SetMember(c, "npcGenInfos", infos);
            SetMember(c, "squareNpcHeadMessagePrefab", Resources.Load<GameObject>("SquareNpcHeadMessage"));
            SetMember(c, "squareNpcHeadMessageAlwaysPopPrefab", Resources.Load<GameObject>("SquareNpcHeadMessageAlwaysPop"));
            return true;
        }
        if (c is Rs2.DialogQuestPopup)
        {
            // The quests are rows of the grid; the state button is a sprite.
            object gui = GetMember(c, "guiLinker");
            SetGridItem((Rs2.GridController)GetMember(gui, "gridCtrl"), "QuestListItem");
            Carry(((Component)GetMember(gui, "stateButtonSprite")).gameObject, typeof(UIButton));
            SetMember(c, "prefabRewardPopup", Resources.Load<GameObject>("QuestRewardPopup"));
            return true;
        }
        if (c is Rs2.DialogQuestListItem)
        {
            // A row shows up to two rewards; its button is a sprite.
            object gui = GetMember(c, "guiLinker");
            Carry(((Component)GetMember(gui, "buttonSprite")).gameObject, typeof(UIButton));
            SetMember(gui, "rewardSprites", Children<UISprite>(c, "rewardSprite", 2));
            SetMember(gui, "rewardLabels", Children<UILabel>(c, "rewardLabel", 2));
            return true;
        }
        if (c is Rs2.DialogQuestRewardPopup)
        {
            // Up to two rewards.
            SetMember(GetMember(c, "guiLinker"), "rewardItems", Children<Rs2.DialogPostRewardItem>(c, "reward", 2));
            return true;
        }
        if (c is Rs2.DialogLobby)
        {
            // The quest menu's new-mark is a sprite (SquareManager sets its sprite name).
            Carry((GameObject)GetMember(GetMember(GetMember(c, "guiLinker"), "newFlags"), "questMenuNew"), typeof(UISprite));
            return false;
        }
        if (c is Rs2.SupporterSelectionPopup)
        {
            // The supporters to choose from are cards of the grid; the picked one's status shows once
            // picked.
            SetGridItem((Rs2.GridController)GetMember(c, "gridController"), "SelectionSupporterCard");
            return true;
        }
        if (c is Rs2.AttendanceAndPvPReward)
        {
            // It scales in and brightens; the rewards are copies of the grid's item.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "scaleFX", c.gameObject.AddComponent<TweenScale>());
            SetMember(gui, "brightFX", Carry(Engine.NewChild(c.gameObject, "bright"), typeof(UISprite), typeof(TweenAlpha)).GetComponent<TweenAlpha>());
            SetGridItem((Rs2.GridController)GetMember(gui, "girdCtrl"), typeof(Rs2.AttendanceAndPvPRewardItem).Name);
            SetMember(c, "guiLinker", gui);
            return true;
        }
        return false;
    }

    // The npc table's NPC of the town quests (the challenge, job and event quests' follow it).
    private const uint QuestGiver = 67160065;

    private static string FriendRowPrefab(Rs2.DialogFriendsItem.FriendsItemType type)
    {
        return "DialogFriendsItem" + type;
    }

    /// <summary>A grid of the friends dialog, whose rows are the prefab of that kind of row.</summary>
    private static Rs2.GridController FriendList(GameObject grid, Rs2.DialogFriendsItem.FriendsItemType type)
    {
        if (grid.GetComponent<UIGrid>() == null) grid.AddComponent<UIGrid>();
        Rs2.GridController controller = grid.GetComponent<Rs2.GridController>() ?? Carry(grid, typeof(Rs2.GridController)).GetComponent<Rs2.GridController>();
        SetGridItem(controller, FriendRowPrefab(type));
        SetMember(controller.item.GetComponent<Rs2.DialogFriendsItem>(), "itemType", type);
        return controller;
    }
}
