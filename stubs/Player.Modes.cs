// Stand-in for the Unity player: what the prefab files (not here) of the screens of the other battle modes (daily and event dungeons, towers, tutorial, expedition, total war, guild total war, wave defense)
// hold, as the code shows it.
using System.Linq;
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name.</summary>
    private static void RegisterModesPrefabs()
    {
        // The battle menu (DialogMenuManager loads it by this name).
        Engine.RegisterPrefab("DialogBattleMenu_N", "Rs2.DialogBattleMenu");
        // A tower's floors (DialogMenuManager loads them by this name); the tower's floor rows
        // (TowerFloorType Bottom, Middle, Top), the middle one carrying TowerFloorItem.
        Engine.RegisterPrefab("DialogTower", "Rs2.DialogTowerMenu");
        Engine.RegisterPrefab("TowerFloor_" + Rs2.TowerFloorType.Bottom, "UIWidget");
        Engine.RegisterPrefab("TowerFloor_" + Rs2.TowerFloorType.Middle, "UIWidget", "Rs2.TowerFloorItem");
        Engine.RegisterPrefab("TowerFloor_" + Rs2.TowerFloorType.Top, "UIWidget");
        // The results of the daily dungeon and of a tower floor (ClearResultMenu shows them by these
        // names), played by their animation event handler.
        Engine.RegisterPrefab("ClearRankReport", "Rs2.ClearRankReport", "Rs2.GuiAnimationEventHandler");
        Engine.RegisterPrefab("ClearResultTower", "Rs2.ClearRankTower", "Rs2.GuiAnimationEventHandler");
        // The expedition's register dialog (DialogMenuManager loads it by this name).
        Engine.RegisterPrefab("DialogExpeditionRegister_N", "Rs2.DialogExpeditionRegister");
        // The total war's target rows (the lobby gets the click from them).
        Engine.RegisterPrefab("TotalWarChallengerIcon", "Rs2.TotalWarChallengerIcon", "Rs2.GridItemClick");
        // The total war's shop (the lobby shows it by this name).
        Engine.RegisterPrefab("DialogTotalwarShop(Popup)", "Rs2.DialogTotalwarShop");
        // The guild total war's HUD (HudGuildTotalWarController loads it by this name).
        Engine.RegisterPrefab("hud_guild_totalwar", "Rs2.HudGuildTotalWarController");
        // The total war's HUD (HudTotalWarController loads it by this name).
        Engine.RegisterPrefab("hud_totalwar", "Rs2.HudTotalWarController");
        // The total war's result (ClearResultMenu shows it by this name).
        Engine.RegisterPrefab("ClearResultTotalWar", "Rs2.ClearResultTotalWar", "Rs2.GuiAnimationEventHandler");
        // The guild total war's result (ClearResultMenu shows it by this name).
        Engine.RegisterPrefab("ClearResult_GuildTotalwar", "Rs2.ClearResultGuildTotalWar", "Rs2.GuiAnimationEventHandler");
        // An event dungeon's stage panel.
        Engine.RegisterPrefab("DialogEventDungeonInfo", "Rs2.DialogEventdungeonBattleInfo");
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetModesFileValues(Component c)
    {
        if (c is Rs2.DialogBattleMenu)
        {
            // A button, effect, lock, limit label and new flag per BattleMenuType (Impregnability ..
            // TotalWar).
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "buttons", Children<UIButton>(c, "button", 7));
            SetMember(gui, "buttonEffects", ChildObjects(c, "buttonEffect", 7));
            SetMember(gui, "locks", ChildObjects(c, "lock", 7));
            SetMember(gui, "levelLimits", Children<UILabel>(c, "levelLimit", 7));
            SetMember(gui, "newFlags", ChildObjects(c, "newFlag", 7));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogDailyDungeon)
        {
            // A button per element (ElementType 0 .. 6), each a scaled button with its weekday label
            // and lock, and the element's effect.
            System.Type t = c.GetType().GetField("dungeonButtons", Members).FieldType.GetElementType();
            System.Array buttons = StructArray(c, t, "dungeonButton", 7);
            for (int i = 0; i < 7; i++)
            {
                object button = buttons.GetValue(i);
                Carry((GameObject)GetMember(button, "root"), typeof(UIButton), typeof(UIButtonScale));
                SetMember(button, "effectName", "Fx_DailyDungeon_" + (Rs2.ElementType)i);
                buttons.SetValue(button, i);
            }
            SetMember(c, "dungeonButtons", buttons);
            return true;
        }
        if (c is Rs2.DailyDungeonMapPopup)
        {
            // Per element (ElementType 0 .. 6) a background, an effect and the map's stage places (as
            // many as the property table's daily stages); the stage buttons and the boss tooltip are
            // the GUI prefabs carrying their components.
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "elemeltalBGNames", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 7), i => "Bg_DailyDungeon_" + (Rs2.ElementType)i)));
            SetMember(gui, "elementalFx", ChildObjects(c, "elementalFx", 7));
            System.Type t = gui.GetType().GetField("elementalDungeons").FieldType.GetElementType();
            System.Array dungeons = StructArray(c, t, "elementalDungeon", 7);
            for (int i = 0; i < 7; i++)
            {
                object dungeon = dungeons.GetValue(i);
                SetMember(dungeon, "dungeons", Slots((GameObject)GetMember(dungeon, "root"), "stage", (int)Rs2.PropertyTable.maxDailyDungeonStageCount));
                dungeons.SetValue(dungeon, i);
            }
            SetMember(gui, "elementalDungeons", dungeons);
            SetMember(gui, "prefabStageButton", Resources.Load<GameObject>(typeof(Rs2.WorldMapStageButton).Name));
            SetMember(gui, "infoTooltipPrefab", Resources.Load<GameObject>(typeof(Rs2.MonsterInfoTooltip).Name));
            return true;
        }
        if (c is Rs2.DialogFiveTowersMenu)
        {
            // The towers' cards are copies of the prefab carrying FiveTowerItem.
            Rows((Rs2.GridController)GetMember(GetMember(c, "guiLinker"), "grid"), typeof(Rs2.FiveTowerItem).Name);
            return true;
        }
        if (c is Rs2.FiveTowerItem)
        {
            // The reset button when a reset is not allowed (0) and when it is (1).
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "resetButton", ChildObjects(c, "resetButton", 2));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogTowerMenu)
        {
            // Three monster pictures, the main and sub supporters, the floor rows of the table by
            // TowerFloorType, and the selection mark (a sprite, copied onto the selected floor).
            object gui = GetMember(c, "guiLinker");
            SetMember(gui, "monsters", Children<UITexture>(c, "monster", 3));
            SetMember(gui, "supporters", Children<Rs2.DialogMainSupporter>(c, "supporter", 2));
            SetMember((Rs2.TableController)GetMember(gui, "table"), "itemPrefabObjects", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(
                new[] { Rs2.TowerFloorType.Bottom, Rs2.TowerFloorType.Middle, Rs2.TowerFloorType.Top }, t => Resources.Load<GameObject>("TowerFloor_" + t))));
            Carry((GameObject)GetMember(gui, "selectMark"), typeof(UISprite));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogExpeditionRegister)
        {
            // The regions' rows, the members' cards and the picked members' rows; the region's
            // info popup and the pick's info open when the code shows them.
            Rows((Rs2.GridController)GetMember(c, "regionGridController"), typeof(Rs2.ExpeditionRegionItem).Name);
            Rows((Rs2.GridController)GetMember(c, "characterGridController"), typeof(Rs2.ExpeditionSelectCardGridItem).Name);
            Rows((Rs2.GridController)GetMember(c, "selectedGridController"), typeof(Rs2.ExpeditionSelectListGridItem).Name);
            ((GameObject)GetMember(c, "regionInfoPopup")).SetActive(false);
            return true;
        }
        if (c is Rs2.DialogExpedition)
        {
            // The running expeditions' rows, in a scroll view.
            Rows(((Rs2.DialogExpedition)c).gridController, typeof(Rs2.ExpeditionItem).Name).gameObject.AddComponent<UIScrollView>();
            // The reward popup and its popup to send the member again close by their depth objects,
            // hidden until shown; the second opens over the first, which stays.
            Rs2.DialogExpeditionReward reward = ((Rs2.DialogExpedition)c).dialogExpeditionReward;
            object rewardGui = reward.guiLinker;
            SetMember(rewardGui, "brightFx", Carry(Engine.NewChild(reward.gameObject, "brightFx"), typeof(TweenScale)).GetComponent<TweenScale>());
            SetMember(rewardGui, "scaleFx", Carry(Engine.NewChild(reward.gameObject, "scaleFx"), typeof(TweenScale)).GetComponent<TweenScale>());
            SetMember(reward, "guiLinker", rewardGui);
            GameObject reentry = Carry(((Component)GetMember(reward, "reentryPopup")).gameObject, typeof(Rs2.GUIDepthObject));
            reentry.GetComponent<Rs2.GUIDepthObject>().doNotClosePrevObject = true;
            reentry.SetActive(false);
            Carry(reward.gameObject, typeof(Rs2.GUIDepthObject)).SetActive(false);
            return true;
        }
        if (c is Rs2.ExpeditionItem)
        {
            // Three event buttons (the click index counts from 1), each scaling when an event waits.
            object gui = GetMember(c, "guiLinker");
            object events = GetMember(gui, "events");
            System.Array items = StructArray(c, typeof(Rs2.GUIExpeditionEventItem), "event", 3);
            for (int i = 0; i < 3; i++)
            {
                Rs2.GUIExpeditionEventItem item = (Rs2.GUIExpeditionEventItem)items.GetValue(i);
                item.indexer.index = i + 1;
                item.scaleTweener = item.root.AddComponent<TweenScale>();
                items.SetValue(item, i);
            }
            SetMember(events, "events", items);
            SetMember(gui, "events", events);
            SetMember(c, "guiLinker", gui);
            return true;
        }
        if (c is Rs2.DialogEventDungeon)
        {
            // The event's stages, the event's currencies and the stage's rewards.
            Rows((Rs2.GridController)GetMember(c, "eventStageGrid"), typeof(Rs2.EventStageItem).Name);
            Rows((Rs2.GridController)GetMember(c, "eventPaymentGrid"), typeof(Rs2.EventPaymentItem).Name);
            Rows((Rs2.GridController)GetMember(c, "eventRewardGrid"), typeof(Rs2.EventStageRewardItem).Name);
            return true;
        }
        if (c is Rs2.DialogEventdungeonBattleInfo || c is Rs2.DialogExpeditionBattleInfo)
        {
            // A card place per member of the raid party (RaidParty holds five); the auto skill
            // button is a toggle.
            Component party = (Component)GetMember(c, "dialogRaidParty");
            SetMember(party, "transformAvatarCard", Children<Transform>(party, "avatarCard", 5));
            Carry(((Component)GetMember(GetMember(c, "guiLinker"), "autoSkillButton")).gameObject, typeof(UIToggle));
            return true;
        }
        if (c is Rs2.DialogTotalWarLobby)
        {
            // A stand per team (three), the targets' rows.
            SetMember(c, "_teamStand", Children<Transform>(c, "teamStand", 3));
            Rows((Rs2.GridController)GetMember(c, "_gridController"), "TotalWarChallengerIcon");
            // The target's popup shows its three teams and closes by its depth object.
            Component popup = (Component)GetMember(c, "totalWarChallengerPopup");
            SetMember(popup, "_teamStand", Children<Transform>(popup, "teamStand", 3));
            Carry(popup.gameObject, typeof(Rs2.GUIDepthObject));
            return true;
        }
        if (c is Rs2.DialogTotalWarEditParty)
        {
            TeamPages(c, "_totalWarTeams");
            return true;
        }
        if (c is Rs2.EquipablePartyMemberList)
        {
            // The members who may wear a reward of the dungeons' item box are avatar battle power
            // icons.
            SetGridItem((Rs2.GridController)GetMember(c, "partyGridController"), Rs2.GUIObject.avatarBattlePowerIcon);
            return true;
        }
        if (c is Rs2.HudGuildTotalWarController)
        {
            // The boss's portrait and its phase animation; a portrait per slot of the five (the
            // supporter fighting, the one tagging in next).
            Rs2.GUIGuildTotalWarPlay play = (Rs2.GUIGuildTotalWarPlay)StructArray(c, typeof(Rs2.GUIGuildTotalWarPlay), "play", 1).GetValue(0);
            play.supporters = (Rs2.GuildTotalWarSupporterPortrait[])StructArray(c, typeof(Rs2.GuildTotalWarSupporterPortrait), "supporter", 5);
            play.nextSupporters = (Rs2.GuildTotalWarTagSupporterPortrait[])StructArray(c, typeof(Rs2.GuildTotalWarTagSupporterPortrait), "nextSupporter", 5);
            SetMember(c, "guiPlay", play);
            Rs2.GUIGuildTotalWarReady ready = new Rs2.GUIGuildTotalWarReady();
            SetMember(ready, "gameObjectsToToggle", new GameObject[0]);
            SetMember(c, "guiReady", ready);
            return true;
        }
        if (c is Rs2.HudTotalWarController)
        {
            // Each side's name, health bar and a mark per round of the three; a portrait per
            // supporter of the five a side; the round's result sprites.
            Rs2.GUITotalWarPlay play = (Rs2.GUITotalWarPlay)StructArray(c, typeof(Rs2.GUITotalWarPlay), "play", 1).GetValue(0);
            foreach (string side in new[] { "allyInfo", "enemyInfo" })
            {
                Rs2.GUITotalWarPlay.GUITotalWarPlayer player = (Rs2.GUITotalWarPlay.GUITotalWarPlayer)StructArray(c, typeof(Rs2.GUITotalWarPlay.GUITotalWarPlayer), side, 1).GetValue(0);
                player.winFlash = Enumerable.Range(0, 3).Select(i => Engine.NewChild(c.gameObject, side + "Flash" + i)).ToArray();
                player.winSprite = Children<UISprite>(c, side + "Win", 3);
                SetMember(play, side, player);
            }
            play.allies = (Rs2.SupporterPortrait[])StructArray(c, typeof(Rs2.SupporterPortrait), "ally", 5);
            play.enemies = (Rs2.SupporterPortrait[])StructArray(c, typeof(Rs2.SupporterPortrait), "enemy", 5);
            SetMember(play, "roundResultSprites", new UISprite[0]);
            SetMember(c, "guiPlay", play);
            Rs2.GUITotalWarReady ready = (Rs2.GUITotalWarReady)StructArray(c, typeof(Rs2.GUITotalWarReady), "ready", 1).GetValue(0);
            SetMember(ready, "gameObjectsToToggle", new GameObject[0]);
            SetMember(c, "guiReady", ready);
            return true;
        }
        if (c is Rs2.ClearResultTotalWar)
        {
            // The war's result plays once shown, then hands on (gavEvent) to the report.
            Animation animation = PlayOnce(c, "TotalWarResultAni", "gavEvent");
            animation.clip = animation.GetClip("TotalWarResultAni");
            return true;
        }
        if (c is Rs2.ClearResultGuildTotalWar)
        {
            // A reward icon per reward of the battle (two); the result plays once shown, then hands
            // on (gavEvent) to the menu's buttons.
            SetMember(c, "_rewardIcons", StructArray(c, typeof(Rs2.GuildTotalWarClearRewardInfo), "rewardIcon", 2));
            Animation animation = PlayOnce(c, "GuildTotalwar_Result", "gavEvent");
            animation.clip = animation.GetClip("GuildTotalwar_Result");
            return true;
        }
        if (c is Rs2.ClearResultMenu)
        {
            // Once shown, the menu opens a total war's or a guild total war's result (none in the
            // other modes).
            Animation animation = PlayOnce(c, "ShowTotalWarResult", "showTotalWarClear");
            animation.clip = animation.GetClip("ShowTotalWarResult");
            animation.clip.AddEvent(new AnimationEvent { time = 1f, functionName = "showGuildTotalWarClear" });
            return false;
        }
        if (c is Rs2.BattleResultMenuTotalWar)
        {
            // A card per supporter of the three teams.
            SetMember(c, "avatarInfos", Children<Rs2.ResultMenuAvatarCardInfo>(c, "avatarInfo", 15));
            return true;
        }
        if (c is Rs2.DialogTotalwarShop)
        {
            // The shop's rows.
            Rows((Rs2.GridController)GetMember(c, "gridCtrlr"), typeof(Rs2.TotalwarShopItem).Name);
            return true;
        }
        if (c is Rs2.ScenarioStageSceneController && MonoSingleton<Rs2.SceneManager>.instance.currentStageType == Rs2.StageType.Value.Tutorial)
        {
            // The tutorial stage's scene holds the tutorial's controller (TutorialManager finds it
            // there) and the camera its overlays show on (found by its tag); the overlays are the
            // tutorial prefabs carrying their components.
            Engine.NewChild(c.gameObject, "TutorialCamera").tag = "TutorialCamera";
            Rs2.TutorialController tutorial = Carry(Engine.NewChild(c.gameObject, "TutorialController"), typeof(Rs2.TutorialController)).GetComponent<Rs2.TutorialController>();
            foreach (string overlay in new[] { "Dim", "Arrow", "Input", "Popup", "Guide", "SkipBtn", "Message" })
            {
                SetMember(tutorial, "prefabName" + overlay, overlay == "SkipBtn" ? typeof(Rs2.TutorialSkip).Name : "Tutorial" + overlay);
            }
            return true;
        }
        if (c is Rs2.TutorialMessage)
        {
            // The message's label shows with its message object, played by its animation.
            Under((GameObject)GetMember(c, "message"), c, "lblMessage");
            c.gameObject.AddComponent<Animation>();
            return true;
        }
        // ---- Job experience ----
        if (c is Rs2.PlayManager && MonoSingleton<Rs2.SceneManager>.instance.isJobPreview)
        {
            // The stage's level config (a scene object, found by its tag when LevelConfigManager
            // starts).
            MakeJobExperienceLevelConfig(c.gameObject);
            return true;
        }
        // ---- end of job experience ----
        return false;
    }

    /// <summary>The guild total war's boss (GuildTotalWarGameMode) stands through the war's five
    /// phases (its rounds): an immortal boss in a wave per phase; the game mode force-completes a
    /// phase's wave, which takes its boss away, and the next phase's wave then brings the boss back.
    /// The play ends with the boss's retreat or the player's death, not with a wave.</summary>
    private static void MakeGuildTotalWarBossPhases(GameObject root, Rs2.Wave phase)
    {
        phase.isLastWave = false;
        phase.isImmortal = true;
        for (int i = 2; i <= 5; i++)
        {
            Rs2.Wave next = MakeWave(root, "BossPhase" + i, phase.spawnPoints[0].transform.localPosition, phase.spawnInfos, false);
            next.isImmortal = true;
            LaunchAfter(root, "BossPhaseTrigger" + i, phase, next);
            phase = next;
        }
    }

    // ---- Job experience: its stage's level config ----
    /// <summary>The job experience stage's level config (gymnasium_1 has no row of the scene table):
    /// tagged Level_Config, a child per ConfigList entry, a way point and a wave started with the play
    /// of three of the npc table's first monster to try the job on. No wave is the last: the stage ends
    /// when the player leaves it for the job change menu.</summary>
    private static void MakeJobExperienceLevelConfig(GameObject owner)
    {
        GameObject config = Engine.NewChild(owner, "LevelConfig");
        config.tag = Rs2.Tags.levelConfigTag;
        foreach (Rs2.ConfigList list in System.Enum.GetValues(typeof(Rs2.ConfigList)))
        {
            Engine.NewChild(config, list.ToString());
        }
        Vector3 front = new Vector3(0f, 0f, 3f);
        Carry(Engine.NewChild(config.transform.Find("WayPoints").gameObject, "WayPoint1"), typeof(Rs2.WayPoint)).transform.localPosition = front;
        int monster = (int)TableRow("npc_table", "npc_type", "1").Attribute("npc_code");
        MakeWave(config, "Wave1", front, new System.Collections.Generic.List<Rs2.SpawnInfo> {
            new Rs2.SpawnInfo { entityType = Rs2.EntityType.Value.Monster, entityCode = monster, entityCount = 3, entityLevel = 1 } }, false);
    }
}
