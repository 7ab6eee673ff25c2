// Stand-in for the Unity player: what the prefab files (not here) of the chat and the multiplayer
// screens hold, as the code shows it.
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name.</summary>
    private static void RegisterMultiplayerPrefabs()
    {
        // The progress box that the matchers, the invitation requester and the voice downloader
        // load and get themselves from (PvPMatcher adds itself).
        Engine.RegisterPrefab(Rs2.Names.progressBoxPrefabName, "Rs2.ProgressBox", "Rs2.GUIDepthObject", "Rs2.FriendlyDualMatcher",
            "Rs2.FriendlyDualRequester", "Rs2.MultiPlayRaidPartyMatcher", "Rs2.ScenarioVoicesDownloader");
        // The chat's pop-up of another player (its name tapped), and the mark of an invitation.
        Engine.RegisterPrefab("CommonOtherUserInfo", "Rs2.DialogOtherUserInfo", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("invitation_mark", "Rs2.InvitationMark");
        // The raid lobby's invitation pop-up is a pop-up.
        Engine.RegisterPrefab("MultiPlayRaidInvitationPopup", "Rs2.MultiPlayRaidInvitationPopup", "Rs2.GUIDepthObject");
        // The duels' screens on the play screen (HudPvPController.load adds them under its UI root).
        Engine.RegisterPrefab("hud_pvp", "Rs2.HudPvPController");
        Engine.RegisterPrefab("hud_raid", "Rs2.HudRaidController");
        // The raid's result: the experience a player gained; the raid's ranking.
        Engine.RegisterPrefab("Player_RaidExpgain", "Rs2.RaidExpGain");
        Engine.RegisterPrefab("RaidRankpopup", "Rs2.DialogRaidRank", "Rs2.GUIDepthObject");
        // The raid's boss is an npc whose AI is its raid AI (its phases by its health).
        Engine.RegisterPrefab("Npc_Merrnander", System.Array.ConvertAll(NpcObjects, t => t == "Rs2.NpcAI" ? "Rs2.MerrnanderRaidAI" : t));
        // The notice of a reward sent to the post box (the PvP win bonus).
        Engine.RegisterPrefab("CommonPostRewardNoticeBox", "Rs2.DialogPostRewardNoticeBox");
        Engine.prefabComponentMade += c =>
        {
            // The play screen's prefab is its own UI root.
            if (c is Rs2.HudController && c.GetComponent<UIRoot>() == null) c.gameObject.AddComponent<UIRoot>();
        };
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetMultiplayerFileValues(Component c)
    {
        if (c is Rs2.DialogPVP)
        {
            // A tab per page (match, rank, higher rank); the match page's main and sub supporter; the
            // rank lists' rows are DialogPVPItem; the higher ranks scroll in a clipped panel. The
            // popups are the GUI prefabs carrying their components.
            object tabs = GetMember(c, "guiBaseLinker");
            SetMember(tabs, "tabs", Children<UIToggle>(c, "tab", 3));
            SetMember(c, "guiBaseLinker", tabs);
            object match = GetMember(c, "guiLinkMatch");
            SetMember(match, "dlgSupporters", Children<Rs2.DialogMainSupporter>(c, "supporter", 2));
            SetMember(c, "guiLinkMatch", match);
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiLinkRank"), "gridRankList"), typeof(Rs2.DialogPVPItem).Name);
            object higher = GetMember(c, "guiLinkHigher");
            Rows((Rs2.GridController)GetMember(higher, "gridRankList"), typeof(Rs2.DialogPVPItem).Name);
            ((UIScrollView)GetMember(higher, "scrollView")).gameObject.AddComponent<UIPanel>();
            SetMember(c, "rewardListPrefab", typeof(Rs2.PvPRewardListPopup).Name);
            SetMember(c, "rewardListPrefab_old", typeof(Rs2.PvPRewardListPopup).Name);
            SetMember(c, "rewardPopupPrefab", typeof(Rs2.PvPRewardPopup).Name);
            SetMember(c, "leaguePopupPrefab", typeof(Rs2.PvPLeagueGradePopup).Name);
            return true;
        }
        if (c is Rs2.HudPvPController)
        {
            // The ready screen shows both players and their two supporters each, and plays its
            // animation; the play screen the opponent's two supporters; the result the five cups of
            // the win bonus. Each screen shows under its root.
            object ready = GetMember(c, "guiReady");
            SetMember(ready, "blueTeamSupporters", StructArray(c, typeof(Rs2.HudPvPController.ReadySupporter), "blueSupporter", 2));
            SetMember(ready, "redTeamSupporters", StructArray(c, typeof(Rs2.HudPvPController.ReadySupporter), "redSupporter", 2));
            Animation animation = (Animation)GetMember(ready, "animation");
            animation.clip = new AnimationClip { name = "ready", length = 3f };
            object play = GetMember(c, "guiPlay");
            SetMember(play, "remoteSupporters", StructArray(c, typeof(Rs2.SupporterPortrait), "remoteSupporter", 2));
            object result = GetMember(c, "guiResult");
            // The result shows victory (a defeat's sprite is its name with Defeat).
            ((UISprite)GetMember(result, "result")).spriteName = "Result_Victory";
            object bonus = GetMember(result, "winBonus");
            SetMember(bonus, "winBonusCups", ChildObjects(c, "winBonusCup", 5));
            SetMember(bonus, "winBonusCupFx", ChildObjects(c, "winBonusCupFx", 5));
            SetMember(result, "winBonus", bonus);
            // The result's showing calls its event handler (the win bonus's alert and notice) on the way.
            AnimationClip show = new AnimationClip { name = "ResultShow", length = 2f };
            show.AddEvent(new AnimationEvent { time = 1.5f, functionName = "guiSimpleAnimationEvent" });
            ((Component)GetMember(result, "animEventHandler")).gameObject.AddComponent<Animation>().clip = show;
            foreach (object screen in new[] { ready, play, result })
            {
                GameObject root = (GameObject)GetMember(screen, "root");
                foreach (System.Reflection.FieldInfo f in screen.GetType().GetFields(Members))
                {
                    Component part = f.GetValue(screen) as Component;
                    if (part != null && part.transform.parent == c.transform) part.transform.SetParent(root.transform, false);
                }
                root.SetActive(false);
            }
            return true;
        }
        if (c is Rs2.DialogMultiPlayRaid)
        {
            // A button per raid of the raid table.
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiLinker"), "stageBtnGridCtrl"), typeof(Rs2.MultiPlayRaidStageButtonItem).Name);
            return true;
        }
        if (c is Rs2.DialogPostRewardNoticeBox)
        {
            // Each button is labelled with what it does.
            foreach (string button in new[] { "okButton", "gotoMenuButton", "closeButton" })
            {
                Carry(Engine.NewChild(((UIButton)GetMember(c, button)).gameObject, "label"), typeof(UILabel));
            }
            return true;
        }
        if (c is Rs2.DialogRaidRank)
        {
            // The rank rows (RaidRankItem) in a clipped scroll view that keeps its scroll; the rows of
            // the reward bands (RaidRankRewardItem).
            UIScrollView scroll = (UIScrollView)GetMember(c, "scrollview");
            Rows((Rs2.GridController)GetMember(c, "gridController"), typeof(Rs2.RaidRankItem).Name).transform.SetParent(scroll.transform, false);
            scroll.gameObject.AddComponent<UIPanel>();
            scroll.gameObject.AddComponent<Rs2.SaveScrollAmount>();
            Rows((Rs2.GridController)GetMember(c, "rewardGridController"), typeof(Rs2.RaidRankRewardItem).Name);
            return true;
        }
        if (c is Rs2.DialogMultiPlayRaidLobby)
        {
            // The leader's slot and four more, each a button labelled with what it does; the
            // matching button's label.
            object gui = GetMember(c, "guiLinker");
            Carry(Engine.NewChild(((UIButton)GetMember(gui, "buttonMatching")).gameObject, "matchingLabel"), typeof(UILabel));
            System.Array slots = StructArray(c, typeof(Rs2.DialogMultiPlayRaidLobby.Slot), "slot", 5);
            foreach (object slot in slots)
            {
                Carry(Engine.NewChild(((UIButton)GetMember(slot, "button")).gameObject, "label"), typeof(UILabel));
            }
            SetMember(gui, "slots", slots);
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.MultiPlayRaidInvitationPopup)
        {
            // A tab per list (friends, guild, square); the rows are MultiPlayRaidInvitationItem.
            SetMember(c, "tabs", Children<UIToggle>(c, "tab", 3));
            Rows((Rs2.GridController)GetMember(c, "listGridController"), typeof(Rs2.MultiPlayRaidInvitationItem).Name);
            return true;
        }
        if (c is Rs2.HudRaidController)
        {
            // The portraits of the party's four other players (the observer's four choices).
            object play = GetMember(c, "guiPlay");
            SetMember(play, "playerPortraits", StructArray(c, typeof(Rs2.RemotePlayerPortrait), "playerPortrait", 4));
            return true;
        }
        if (c is Rs2.PlayerSpawnPoints && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Stage_"))
        {
            // A stage's two teams start a few steps apart, facing each other.
            ((Component)GetMember(c, "blueTeamSpawnPoint")).transform.localPosition = new Vector3(0f, 0f, -2.5f);
            Transform red = ((Component)GetMember(c, "redTeamSpawnPoint")).transform;
            red.localPosition = new Vector3(0f, 0f, 2.5f);
            red.localRotation = Quaternion.Euler(0f, 180f, 0f);
            return true;
        }
        if (c is Rs2.ClearRankReport)
        {
            // The report shows its rank, then the gained experience (of a raid, or the daily gold),
            // and at its end hands on to the result screen (gavEvent).
            AnimationClip show = Clip("ClearRankShow", 2f, 2f);
            show.AddEvent(new AnimationEvent { time = 0.3f, functionName = "showRankObject" });
            show.AddEvent(new AnimationEvent { time = 1f, functionName = "showRaidExpGain" });
            Animation animation = c.GetComponent<Animation>() ?? c.gameObject.AddComponent<Animation>();
            animation.clip = show;
            animation.AddClip(show, show.name);
            return false;
        }
        if (c is Rs2.ClearResultMenu)
        {
            // The count down before going on (to the raid's lobby, or the stage again).
            Animation countDown = (Animation)GetMember(c, "countDownAnimation");
            countDown.AddClip(new AnimationClip { name = "CountDown", length = 3f }, "CountDown");
            return false;
        }
        if (c is Rs2.ChatManager)
        {
            // The chat history keeps 100 messages (the length Init's comment takes); a lost
            // connection is tried again every 5 seconds. The code gives no numbers.
            SetMember(c, "maxChatMessageCount", 100);
            SetMember(c, "reconnectInterval", 5f);
            return true;
        }
        if (c is Rs2.ChatDlgCtrl)
        {
            // One tab and one message input per ChatFilterType (all, whisper, guild, party), in that
            // order, with the settings' on/off toggle and the input selector's toggle of each type
            // (the all tab's toggle is a button). The list's rows are the prefabs of each
            // PrefabIndex (system, other's, mine, day separator).
            int filters = (int)Rs2.ChatFilterType.Boundary;
            Rs2.ChatDlgCtrl.ChatFilter[] chatFilters = DataObjects<Rs2.ChatDlgCtrl.ChatFilter>(c, "chatFilter", filters);
            foreach (Rs2.ChatDlgCtrl.ChatFilter filter in chatFilters)
            {
                Carry(filter.input, typeof(UIInput), typeof(Rs2.ChatInput));
            }
            SetMember(c, "chatFilters", chatFilters);
            UIToggle[] filterTabs = Children<UIToggle>(c, "chatFilterTab", filters);
            foreach (UIToggle tab in filterTabs)
            {
                Carry(tab.gameObject, typeof(UIButton));
            }
            SetMember(c, "chatFilterTabs", filterTabs);
            SetMember(c, "inputSelectorTabs", Children<UIToggle>(c, "inputSelectorTab", filters));
            Rs2.TableController table = (Rs2.TableController)GetMember(c, "tableController");
            if (table.GetComponent<UITable>() == null) table.gameObject.AddComponent<UITable>();
            GameObject balloon = Resources.Load<GameObject>(typeof(Rs2.ChatMessageBalloon).Name);
            SetMember(table, "itemPrefabObjects", new[] { Resources.Load<GameObject>(typeof(Rs2.ChatSystemMessage).Name), balloon, balloon,
                Resources.Load<GameObject>(typeof(Rs2.ChatDaySeparator).Name) });
            return true;
        }
        return false;
    }
}
