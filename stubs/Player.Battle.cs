// Stand-in for the Unity player: what the prefab and scene files (not here) of the world map, the
// stage start panel and the stages hold, as the code shows it.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Player
{
    /// <summary>The world map's nation maps, by the names its prefabNationNames give them (one per
    /// nation, in the order of StageNation from First).</summary>
    private static string NationPrefabName(Rs2.StageNation nation)
    {
        return "WorldmapNation_" + nation;
    }

    private static void RegisterBattlePrefabs()
    {
        for (Rs2.StageNation n = Rs2.StageNation.First; n <= Rs2.StageNation.Eript; n++)
        {
            Engine.RegisterPrefab(NationPrefabName(n), "Rs2.WorldmapNationController");
        }
        // The projectiles (ResourceManager loads them from their folder): a small trigger sphere.
        Engine.RegisterPrefab("projectiles/", "Rs2.Projectile", "UnityEngine.SphereCollider");
        // The stages' dialogs (DialogEventManager loads them by this name).
        Engine.RegisterPrefab("NPCTalk_N", "Rs2.DialogEventController");
        // The play screen (HudController.load loads it by this name).
        Engine.RegisterPrefab("hud", "Rs2.HudController");
        // The players' transformed models, by the transform asset names of the player table.
        TextAsset players = Resources.Load<TextAsset>("tables/player_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(players.text).Root.Elements())
        {
            string asset = (string)row.Attribute("transform_asset_name");
            if (!string.IsNullOrEmpty(asset)) Engine.RegisterPrefab(asset, "Rs2.Transformation");
        }
        // The npcs' prefabs, by the asset names of the npc table.
        TextAsset npcs = Resources.Load<TextAsset>("tables/npc_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(npcs.text).Root.Elements())
        {
            string asset = (string)row.Attribute("asset_name");
            // (Pets, npc type 5, are the pets' own entities.)
            if (!string.IsNullOrEmpty(asset) && (int?)row.Attribute("npc_type") != 5) Engine.RegisterPrefab(asset, NpcObjects);
        }
        // The stages' scenes, by the asset names of the scene table.
        TextAsset scenes = Resources.Load<TextAsset>("tables/scene_table");
        System.Collections.Generic.HashSet<string> assets = new System.Collections.Generic.HashSet<string>();
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(scenes.text).Root.Elements())
        {
            string asset = (string)row.Attribute("asset_name");
            if (!string.IsNullOrEmpty(asset) && assets.Add(asset))
            {
                Engine.RegisterScene(asset, StageSceneObjects);
            }
        }
    }

    /// <summary>What an npc's prefab holds: the parts that BaseEntity, BaseCharacter and Npc get from
    /// their object and use.</summary>
    private static readonly string[] NpcObjects = { "Rs2.Npc", "UnityEngine.CharacterController", "Rs2.NpcMovement",
        "Rs2.CharacterEquipment", "Rs2.NpcAnimation", "Rs2.CharacterNetwork", "Rs2.NpcSkill", "Rs2.NpcFx", "Rs2.NpcAI",
        "UnityEngine.Animator", "Rs2.MecanimEventCallback" };

    /// <summary>What a stage's scene holds: the play camera, the players' spawn point, the markers of the
    /// target and of where the player moves to, the menus that open over the stage (the world map
    /// after a retire) and the level's config (its file is the scene's, so LevelConfigManager finds it
    /// in the scene).</summary>
    private static readonly string[] StageSceneObjects = { "Rs2.MainPlayCamera", "Rs2.PlayerSpawnPoints", "Rs2.PlayManager",
        "Rs2.LevelConfigManager", "Rs2.TargetIndicator", "Rs2.TargetManager", "Rs2.DestinationMarker", "Rs2.DialogMenuManager",
        "Rs2.ScenarioStageSceneController" };

    /// <summary>The values the prefab and scene files give the components of the world map, the stage
    /// panel and the stages; true when c was one of them.</summary>
    private static bool SetBattleFileValues(Component c)
    {
        if (c is Rs2.DialogWorldMap)
        {
            object gui = GetMember(c, "guiLinker");
            string[] nations = new string[Rs2.StageNation.Eript - Rs2.StageNation.First + 1];
            for (int i = 0; i < nations.Length; i++)
            {
                nations[i] = NationPrefabName((Rs2.StageNation)((int)Rs2.StageNation.First + i));
            }
            SetMember(gui, "prefabNationNames", nations);
            // The stage panels, the daily dungeon map and the stage buttons are the GUI prefabs
            // carrying their components.
            SetMember(gui, "prefabNormalStageInfo", typeof(Rs2.StageInfoController).Name);
            SetMember(gui, "prefabDailyStageInfo", typeof(Rs2.StageInfoController).Name);
            SetMember(gui, "prefabNameDailyDungeonMap", typeof(Rs2.DailyDungeonMapPopup).Name);
            SetMember(gui, "stageButtonPrefab", Resources.Load<GameObject>(typeof(Rs2.WorldMapStageButton).Name));
            SetMember(gui, "infoTooltipPrefab", Resources.Load<GameObject>(typeof(Rs2.MonsterInfoTooltip).Name));
            // One button per nation in the nation list; the previous, current and next nation
            // buttons and one icon and lock per difficulty (Normal, Hard, VeryHard).
            object list = GetMember(gui, "nationButtonList");
            SetMember(list, "nationButtons", StructArray(c, list.GetType().GetField("nationButtons").FieldType.GetElementType(), "nationButton", nations.Length));
            SetMember(gui, "nationButtonList", list);
            object ex = GetMember(gui, "ex");
            SetMember(ex, "nationButtons", StructArray(c, ex.GetType().GetField("nationButtons").FieldType.GetElementType(), "nationButtonEx", 3));
            SetMember(ex, "difficultyButtonIcons", Children<UISprite>(c, "difficultyButtonIcon", 3));
            GameObject[] locks = new GameObject[3];
            for (int i = 0; i < locks.Length; i++)
            {
                locks[i] = Engine.NewChild(c.gameObject, "difficultyButtonLock" + i);
            }
            SetMember(ex, "difficultyButtonLocks", locks);
            // The hidden stages' list popup, its rows HiddenStageListItem prefabs.
            GameObject hidden = (GameObject)GetMember(gui, "hiddenStageList");
            Carry(hidden, typeof(Rs2.HiddenStageListPopup));
            Rows((Rs2.GridController)GetMember(hidden.GetComponent<Rs2.HiddenStageListPopup>(), "gridCtrl"), typeof(Rs2.HiddenStageListItem).Name);
            // The popups open only when the code shows them.
            hidden.SetActive(false);
            ((GameObject)GetMember(ex, "difficultyPopupRoot")).SetActive(false);
            ((GameObject)GetMember(list, "listPopup")).SetActive(false);
            return true;
        }
        if (c is Rs2.WorldmapNationController)
        {
            // One root per region of the nation in the scene table, each with a place per stage.
            string name = c.gameObject.name;
            Rs2.StageNation nation = Rs2.StageNation.First;
            while (nation < Rs2.StageNation.Eript && NationPrefabName(nation) != name) nation++;
            int regions = Rs2.BaseDataTable<Rs2.SceneTable, Rs2.SceneTemplate, Rs2.DataCode.Value>.instance.getAllRegionCount(nation);
            Type regionType = c.GetType().GetField("regions", Members).FieldType.GetElementType();
            Array array = Array.CreateInstance(regionType, regions);
            for (int i = 0; i < regions; i++)
            {
                GameObject root = Engine.NewChild(c.gameObject, "region" + (i + 1));
                GameObject[] points = new GameObject[7];
                for (int j = 0; j < points.Length; j++)
                {
                    points[j] = Engine.NewChild(root, "stagePoint" + (j + 1));
                }
                object region = Activator.CreateInstance(regionType);
                regionType.GetField("root").SetValue(region, root);
                regionType.GetField("stagePoints").SetValue(region, points);
                array.SetValue(region, i);
            }
            SetMember(c, "regions", array);
            return true;
        }
        if (c is Rs2.AnimationPlayer && c.GetComponent<Animation>() == null)
        {
            // It plays the clip of the Animation on its object (a second long, as the code gives no
            // length).
            Animation animation = c.gameObject.AddComponent<Animation>();
            animation.clip = new AnimationClip { name = c.gameObject.name, length = 1f };
            return true;
        }
        if (c is Rs2.SettingsController && c.GetComponent<Rs2.GUIDepthObject>() == null)
        {
            // A popup: SettingsController hands its close to the GUIDepthObject of its object.
            Carry(c.gameObject, typeof(Rs2.GUIDepthObject));
            c.gameObject.SetActive(false);
            return true;
        }
        if (c is Rs2.HudController)
        {
            // A head message's HUD is a copy of hudTextPrefab (as in the square).
            Carry(((Rs2.HudController)c).hudTextPrefab, typeof(Rs2.HeadMessageHelper), typeof(UIFollowTarget));
            // A button, number, number label and lock per active skill slot (Avatar's six); the
            // main, sub and friend supporters' portraits, the raid party's two, the two pets'.
            Rs2.SkillButton[] skillButtons = Children<Rs2.SkillButton>(c, "skillButton", 6);
            foreach (Rs2.SkillButton button in skillButtons)
            {
                button.gameObject.AddComponent<UIButton>();
            }
            SetMember(c, "skillButtons", skillButtons);
            SetMember(c, "skillNumberLabel", Children<UILabel>(c, "skillNumberLabel", 6));
            GameObject[] numbers = new GameObject[6], locks = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                numbers[i] = Engine.NewChild(c.gameObject, "skillNumber" + i);
                locks[i] = Engine.NewChild(c.gameObject, "skillNumberLock" + i);
            }
            SetMember(c, "skillNumber", numbers);
            SetMember(c, "skillNumberLock", locks);
            SetMember(c, "supporters", StructArray(c, typeof(Rs2.SupporterPortrait), "supporter", 3));
            SetMember(c, "party", StructArray(c, typeof(Rs2.SupporterPortrait), "party", 2));
            SetMember(c, "pets", StructArray(c, typeof(Rs2.PetPortrait), "pet", 2));
            // The target's hp bar and its label show in their own group (ProgressBar hides the
            // bar's parent).
            Under(Engine.NewChild(c.gameObject, "targetHpBar"), GetMember(GetMember(c, "targetPortrait"), "hpBar"), "bar", "label");
            // The gold label shows in its own group (hidden in the stages that give no gold).
            Under(Engine.NewChild(c.gameObject, "gold"), c, "goldLabel");
            // The death popup's countdown, its message, the revive's price and the revive and quit
            // buttons show under its root, hidden until the player dies.
            object death = GetMember(c, "deathPopup");
            GameObject deathRoot = (GameObject)GetMember(death, "root");
            Under(deathRoot, death, "animationPlayer");
            Under(deathRoot, c, "deathLabel", "revivePotionCount", "reviveTowerMent", "useReviveButton", "deathPopupQuitButton");
            deathRoot.SetActive(false);
            // The combo and overkill counters show under the HUD, their digits animated.
            foreach (System.Type counter in new[] { typeof(Rs2.ComboCounter), typeof(Rs2.OverkillCounter) })
            {
                Rs2.DigitCounter digits = (Rs2.DigitCounter)Carry(Engine.NewChild(c.gameObject, counter.Name), counter).GetComponent(counter);
                foreach (UISprite digit in new[] { digits.bigNumber1, digits.number100, digits.number10, digits.number1 })
                {
                    digit.gameObject.AddComponent<Animation>();
                }
            }
            // The drag attack target selectors carry the DragAttackController.
            SetMember(c, "_dragTargetSelectorPrefab", Resources.Load<GameObject>(typeof(Rs2.DragAttackController).Name));
            SetMember(c, "supporterDragAttackPrefab", Resources.Load<GameObject>(typeof(Rs2.DragAttackController).Name));
            // The boss's entrance is the GUI prefab carrying DialogBossEncounter.
            SetMember(c, "bossEncounterPrefabName", typeof(Rs2.DialogBossEncounter).Name);
            return true;
        }
        if (c is Rs2.DialogEventController)
        {
            // One talk box; its text's line break tag; the reward popup (its rows the post's reward
            // items) opens under its root.
            object gui = GetMember(c, "guiLinkers");
            SetMember(gui, "objTalkBox", new[] { Engine.NewChild(c.gameObject, "talkBox") });
            SetMember(gui, "rewardPopupName", typeof(Rs2.DialogEventRewardPopup).Name);
            SetMember(c, "guiLinkers", gui);
            SetMember(c, "newLineTag", "<br>");
            SetMember(c, "playerTag", "<pc_name>");
            return true;
        }
        if (c is Rs2.DialogEventRewardPopup)
        {
            Rows((Rs2.GridController)GetMember(c, "guiGrid"), typeof(Rs2.DialogPostRewardItem).Name);
            return true;
        }
        if (c is Rs2.DialogBossEncounter)
        {
            // The camera turns to the boss in half a second; its name shows for two seconds (the
            // blackout a half), and the play goes on half a second later.
            SetMember(c, "tweenDuration", 0.5f);
            SetMember(c, "playTime", 1f);
            SetMember(c, "keepTime", 2f);
            SetMember(c, "blackOutKeepTime", 0.5f);
            SetMember(c, "resumeTime", 0.5f);
            return true;
        }
        if (c is Rs2.PortraitEffect)
        {
            // One effect per PortraitFxType after None (setFx lights effect i for type i + 1).
            GameObject[] effects = new GameObject[13];
            for (int i = 0; i < effects.Length; i++)
            {
                effects[i] = Engine.NewChild(c.gameObject, "effect" + (i + 1));
                effects[i].SetActive(false);
            }
            SetMember(c, "_effects", effects);
            return true;
        }
        if (c is Rs2.GaugeButton && c.GetComponent<UIButton>() == null)
        {
            // A gauge button is a button (GaugeButton gets its UIButton).
            c.gameObject.AddComponent<UIButton>();
            return false;
        }
        if (c is Rs2.TargetIndicator)
        {
            // The way point's signpost is a sprite.
            Carry(((Rs2.TargetIndicator)c).signpost.gameObject, typeof(UI2DSprite));
            // An arrow per TargetType (getArrowInfo indexes them by it).
            Rs2.ArrowInfo[] arrows = new Rs2.ArrowInfo[3];
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i] = new Rs2.ArrowInfo { targetType = (Rs2.TargetType)i, spriteName = "Arrow_" + (Rs2.TargetType)i };
            }
            ((Rs2.TargetIndicator)c).arrows = arrows;
            return true;
        }
        if (c is Rs2.LevelConfigManager)
        {
            MakeLevelConfig(c.gameObject);
            // The level's floor, on the world layer.
            GameObject floor = Engine.NewChild(c.gameObject, "Floor");
            floor.layer = Rs2.Layers.worldLayer;
            BoxCollider ground = floor.AddComponent<BoxCollider>();
            ground.center = new Vector3(0f, -0.5f, 0f);
            ground.size = new Vector3(1000f, 1f, 1000f);
            return true;
        }
        if (c is Rs2.RankIcon)
        {
            // An icon per ClearRank (C .. SSS), shown by setRank; the S ranks' sprites.
            SetMember(c, "rankIcons", HiddenChildren(c, "rankIcon", 6));
            SetMember(c, "rankSpritesS", Children<UISprite>(c, "rankSpriteS", 3));
            return true;
        }
        if (c is Rs2.ExpGainWindow)
        {
            // Its show clip plays when it shows; the clip's event (its animation handler's) starts
            // the counting of the rewards.
            Animation show = c.gameObject.AddComponent<Animation>();
            show.clip = Clip("ExpWindowShow_N", 1f, 0.5f);
            show.AddClip(show.clip, show.clip.name);
            c.gameObject.AddComponent<Rs2.GuiAnimationEventHandler>();
            return true;
        }
        if (c is Rs2.DialogItemboxGotcha)
        {
            // A popup (its close goes through GUIDepthObject) with the skippable opening of its
            // animation handler; each grade's box opens once over its sprite frames, the drop box
            // clip plays on the effect animation.
            if (c.GetComponent<Rs2.GUIDepthObject>() == null) c.gameObject.AddComponent<Rs2.GUIDepthObject>();
            if (c.GetComponent<Rs2.GuiAnimationEventHandler>() == null)
            {
                c.gameObject.AddComponent<Animation>();
                SetMember(c.gameObject.AddComponent<Rs2.GuiAnimationEventHandler>(), "skipBtn", Engine.NewChild(c.gameObject, "skipBtn").AddComponent<UIButton>());
            }
            foreach (string box in new[] { "goldAnimation", "silverAnimation", "bronzeAnimation", "woodAnimation" })
            {
                UI2DSpriteAnimation frames = (UI2DSpriteAnimation)GetMember(c, box);
                frames.loop = false;
                frames.frames = new Sprite[10];
                for (int i = 0; i < frames.frames.Length; i++) frames.frames[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            }
            Animation effect = (Animation)GetMember(c, "effectAnimation");
            effect.AddClip(new AnimationClip { name = "DropBoxAni", length = 2f, frameRate = 30f }, "DropBoxAni");
            return true;
        }
        if (c is Rs2.DestinationMarker)
        {
            // The marker is a mesh on the ground.
            c.gameObject.AddComponent<MeshRenderer>();
            return true;
        }
        if (c is Rs2.TargetManager)
        {
            // The target's marker is a particle effect.
            ((Rs2.TargetManager)c).targetMarkerName = "E_TargetMarker";
            return true;
        }
        if (c is Rs2.EntityFx && ((Rs2.EntityFx)c).hitMaterial == null)
        {
            // A hit flashes the entity's renderer with the hit material.
            ((Rs2.EntityFx)c).hitMaterial = new Material(Shader.Find("Unlit/Color"));
            return false;
        }
        if (c is Rs2.NpcAI)
        {
            // The mark over a threatened npc is a mesh whose material fades.
            ((Rs2.NpcAI)c).threatenedMark.AddComponent<MeshRenderer>();
            return false;
        }
        if (c is Rs2.Npc)
        {
            // An npc's head message is a child of it, as a player's.
            Carry(Engine.NewChild(c.gameObject, "headMessage"), typeof(Rs2.HeadMessage));
            return false;
        }
        if (c is Rs2.Projectile && c.GetComponent<SphereCollider>() != null)
        {
            c.GetComponent<SphereCollider>().isTrigger = true;
            c.GetComponent<SphereCollider>().radius = 0.3f;
            return true;
        }
        if (c is Rs2.CharacterAnimation && c.GetComponent<Animator>() != null && c.GetComponent<Animator>().runtimeAnimatorController == null)
        {
            // A character's model stands on its feet (the controller's capsule above its pivot);
            // its animator plays the character's controller.
            CharacterController body = c.GetComponent<CharacterController>();
            if (body != null) body.center = new Vector3(0f, body.height / 2f, 0f);
            c.GetComponent<Animator>().runtimeAnimatorController = CharacterAnimator(c.gameObject.name);
            return false;
        }
        if (c is Rs2.PlayerSpawnPoints && GetMember(c, "defaultSpawnPoint") is Rs2.SpawnPoint)
        {
            // The players' default spawn point is one for players.
            ((Rs2.SpawnPoint)GetMember(c, "defaultSpawnPoint")).entityType = Rs2.EntityType.Value.Player;
            return false;
        }
        if (c is Rs2.StageInfoController)
        {
            // A slot per appearing monster of the scene table (appearance_moster_1..5), a button per
            // difficulty.
            object gui = GetMember(c, "guiLinker");
            Type t = gui.GetType();
            SetMember(gui, "spawnMonsters", StructArray(c, t.GetField("spawnMonsters").FieldType.GetElementType(), "spawnMonster", 5));
            SetMember(gui, "difficulties", StructArray(c, t.GetField("difficulties").FieldType.GetElementType(), "difficulty", 3));
            SetMember(gui, "infoTooltipPrefab", Resources.Load<GameObject>(typeof(Rs2.MonsterInfoTooltip).Name));
            SetMember(c, "guiLinker", gui);
            return true;
        }
        return false;
    }

    /// <summary>A stage's level config (tagged Level_Config), one child per ConfigList entry: the way
    /// point the players move to; a wave started with the play that spawns the scene table's
    /// minionCount of its appearing monsters (appearance_moster_1..5, taken in turn) a few steps ahead
    /// of the players, at the scene's normal monster level; and where the scene has a boss
    /// (boss_npc_code), the last wave, its boss's entrance, launched by a trigger once the first wave's
    /// monsters are all dead (at the start, if the scene has none). The last wave ends the play.</summary>
    private static void MakeLevelConfig(GameObject owner)
    {
        Rs2.SceneTemplate scene = MonoSingleton<Rs2.SceneManager>.instance.currentSceneTemplate;
        if (scene == null) return;
        GameObject root = Engine.NewChild(owner, "LevelConfig");
        root.tag = Rs2.Tags.levelConfigTag;
        foreach (string name in Enum.GetNames(typeof(Rs2.ConfigList)))
        {
            Engine.NewChild(root, name);
        }
        Vector3 ahead = new Vector3(0f, 0f, 3f);
        GameObject wayPoint = Engine.NewChild(root.transform.Find("WayPoints").gameObject, "WayPoint1");
        wayPoint.transform.localPosition = ahead;
        Carry(wayPoint, typeof(Rs2.WayPoint));

        System.Collections.Generic.List<Rs2.SpawnInfo> minions = new System.Collections.Generic.List<Rs2.SpawnInfo>();
        System.Collections.Generic.List<Rs2.DataCode.Value> monsters = new System.Collections.Generic.List<Rs2.DataCode.Value>();
        for (int i = 0; i < 5; i++)
        {
            if (scene.getAppereanceNpcCode(i) != Rs2.DataCode.Value.Invalid) monsters.Add(scene.getAppereanceNpcCode(i));
        }
        for (int i = 0; i < monsters.Count; i++)
        {
            int count = (int)scene.minionCount / monsters.Count + (i < (int)scene.minionCount % monsters.Count ? 1 : 0);
            if (count <= 0) continue;
            minions.Add(new Rs2.SpawnInfo { entityType = Rs2.EntityType.Value.Monster, entityCode = (int)monsters[i], entityCount = count, entityLevel = (int)scene.levelNormalMonster });
        }
        bool hasBoss = scene.bossNpcCode != Rs2.DataCode.Value.Invalid;
        Rs2.Wave first = minions.Count > 0 || !hasBoss ? MakeWave(root, "Wave1", ahead, minions, !hasBoss) : null;
        if (!hasBoss) return;
        Rs2.SpawnInfo boss = new Rs2.SpawnInfo { entityType = Rs2.EntityType.Value.Monster, entityCode = (int)scene.bossNpcCode, entityCount = 1, entityLevel = (int)scene.levelBossMonster };
        Rs2.Wave last = MakeWave(root, "Wave2", ahead, new System.Collections.Generic.List<Rs2.SpawnInfo> { boss }, true);
        last.isBossEncounter = true;
        LaunchAfter(root, "BossTrigger", first, last);
        if (MonoSingleton<Rs2.SceneManager>.instance.isGuildTotalWar) MakeGuildTotalWarBossPhases(root, last);
    }

    /// <summary>A one-time trigger of the level config that launches wave (not started with the play)
    /// once the observed wave has no monster left (at the start, if there is none).</summary>
    private static void LaunchAfter(GameObject root, string name, Rs2.Wave observed, Rs2.Wave wave)
    {
        wave.launchAtStart = false;
        Rs2.WaveTriggerByMonsterPopulation trigger = Engine.NewChild(root.transform.Find("TriggerConditions").gameObject, name).AddComponent<Rs2.WaveTriggerByMonsterPopulation>();
        trigger.waveToObserve = observed;
        trigger.monsterCount = 0;
        trigger.waveToLaunch = wave;
        trigger.isOneTime = true;
    }

    /// <summary>A wave of the level config, started with the play, spawning its monsters at a point
    /// ahead of the players.</summary>
    private static Rs2.Wave MakeWave(GameObject root, string name, Vector3 ahead, System.Collections.Generic.List<Rs2.SpawnInfo> spawnInfos, bool isLast)
    {
        GameObject waveObject = Engine.NewChild(root.transform.Find("Waves").gameObject, name);
        Rs2.Wave wave = (Rs2.Wave)Carry(waveObject, typeof(Rs2.Wave)).GetComponent<Rs2.Wave>();
        GameObject point = Engine.NewChild(waveObject, "SpawnPoint1");
        point.transform.localPosition = ahead;
        Rs2.SpawnPoint spawnPoint = (Rs2.SpawnPoint)Carry(point, typeof(Rs2.SpawnPoint)).GetComponent<Rs2.SpawnPoint>();
        spawnPoint.entityType = Rs2.EntityType.Value.Monster;
        wave.spawnPoints = new System.Collections.Generic.List<Rs2.SpawnPoint> { spawnPoint };
        wave.spawnInfos = spawnInfos;
        wave.dependantWaves = new Rs2.Wave[0];
        wave.launchAtStart = true;
        wave.isLastWave = isLast;
        return wave;
    }

    /// <summary>The animator controller of a character's model (by its asset name in the player or npc
    /// table): the states and tags CharacterAnimation asks for, entered on the parameters it sets; a
    /// combo step's and an active skill's clip fire the events of its skill's type (a shot for a
    /// projectile skill, else the attack's and the spell's begin and end).</summary>
    private static RuntimeAnimatorController CharacterAnimator(string asset)
    {
        System.Xml.Linq.XElement row = TableRow("player_table", "avatar_asset_name", asset) ?? TableRow("npc_table", "asset_name", asset);
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = asset };
        AddState(controller, "Idle", "Idle", 1f, true);
        AddState(controller, "Run", "Run", 1f, true);
        AddTransition(controller, "Idle", "Run", false, Condition("Speed", AnimatorConditionMode.Greater, 0.1f));
        AddTransition(controller, "Run", "Idle", false, Condition("Speed", AnimatorConditionMode.Less, 0.1f));
        // Entered from any state by their triggers or bools, back to Idle at their end, or when
        // released.
        AddState(controller, "Die", "Die", 1f, false);
        AddTransition(controller, null, "Die", false, Condition("Die", AnimatorConditionMode.If, 0f));
        AddTransition(controller, "Die", "Idle", false, Condition("Revive", AnimatorConditionMode.If, 0f));
        foreach (string state in new[] { "Spawn", "Evade", "Recoil", "Counterattack", "Win" })
        {
            AddState(controller, state, state, state == "Win" ? 1.5f : 0.6f, false);
            AddTransition(controller, null, state, false, Condition(state, AnimatorConditionMode.If, 0f));
            AddTransition(controller, state, "Idle", true);
        }
        AddTransition(controller, null, "Idle", false, Condition("Interrupt", AnimatorConditionMode.If, 0f));
        foreach (string[] state in new[] { new[] { "KnockingBack", "KnockBack" }, new[] { "KnockingDown", "KnockDown" } })
        {
            AddState(controller, state[0], state[0], 1f, true);
            AddTransition(controller, null, state[0], false, Condition(state[1], AnimatorConditionMode.If, 0f));
            AddTransition(controller, state[0], "Idle", false, Condition("Restore", AnimatorConditionMode.If, 0f));
            AddTransition(controller, state[0], "Idle", false, Condition("StandUp", AnimatorConditionMode.If, 0f));
        }
        foreach (string state in new[] { "Stun", "Dash" })
        {
            AddState(controller, state, state, 1f, true);
            AddTransition(controller, null, state, false, Condition(state, AnimatorConditionMode.If, 0f));
            AddTransition(controller, state, "Idle", false, Condition(state, AnimatorConditionMode.IfNot, 0f));
        }
        // A hurt plays from standing or running.
        AddState(controller, "Hurt", "Hurt", 0.4f, false);
        AddTransition(controller, "Idle", "Hurt", false, Condition("Hurt", AnimatorConditionMode.If, 0f));
        AddTransition(controller, "Run", "Hurt", false, Condition("Hurt", AnimatorConditionMode.If, 0f));
        AddTransition(controller, "Hurt", "Idle", true);
        if (row == null) return controller;

        // The combo: step n follows ComboStep n, from standing, running or step n - 1.
        uint comboGroup = (uint?)row.Attribute("combo_skill_group") ?? 0;
        int comboCount = (int?)row.Attribute("combo_count") ?? 0;
        for (int step = 1; step <= comboCount && step <= 5; step++)
        {
            string state = "Combo" + step;
            AddState(controller, state, state, 0.8f, false, SkillType(comboGroup, step));
            foreach (string from in step == 1 ? new[] { "Idle", "Run" } : new[] { "Combo" + (step - 1) })
            {
                AddTransition(controller, from, state, false, Condition("ComboStep", AnimatorConditionMode.Equals, step));
            }
        }
        for (int step = 1; step <= comboCount && step <= 5; step++)
        {
            AddTransition(controller, "Combo" + step, "Idle", true);
        }
        // The active skills by their number (SkillNumber), and the transform (20).
        for (int number = 1; number <= 5; number++)
        {
            uint group = (uint?)row.Attribute("active_" + number) ?? 0;
            if (group != 0) AddSkillState(controller, number, SkillType(group, 1));
        }
        uint transform = (uint?)row.Attribute("transform") ?? 0;
        if (transform != 0) AddSkillState(controller, 20, SkillType(transform, 1));
        return controller;
    }

    private static System.Xml.Linq.XElement TableRow(string table, string key, string value)
    {
        TextAsset rows = Resources.Load<TextAsset>("tables/" + table);
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(rows.text).Root.Elements())
        {
            if ((string)row.Attribute(key) == value) return row;
        }
        return null;
    }

    /// <summary>The skill type of a skill group's skill of that index (its code: the skill code type,
    /// the group and the index).</summary>
    private static int SkillType(uint group, int index)
    {
        uint code = (uint)Rs2.SkillCode.make((Rs2.DataCode.Value)group, index);
        System.Xml.Linq.XElement skill = TableRow("skill_table", "skill_code", code.ToString());
        return skill == null ? 0 : (int?)skill.Attribute("skill_type") ?? 0;
    }

    private static void AddSkillState(RuntimeAnimatorController controller, int number, int skillType)
    {
        string state = "Skill" + number;
        AddState(controller, state, "Skill", 1.2f, false, skillType);
        AddTransition(controller, null, state, false, Condition("SkillNumber", AnimatorConditionMode.Equals, number));
        AddTransition(controller, state, "Idle", true);
    }

    /// <summary>A state whose clip lasts length seconds; an attack's clip (skillType given) fires the
    /// events of that skill type.</summary>
    private static void AddState(RuntimeAnimatorController controller, string name, string tag, float length, bool loop, int skillType = -1)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
        if (skillType == (int)Rs2.SkillType.Value.Projectile)
        {
            clip.AddEvent(new AnimationEvent { time = length * 0.4f, functionName = "mevShoot", intParameter = (int)Rs2.EntityPart.Value.RightHand });
        }
        else if (skillType >= 0)
        {
            clip.AddEvent(new AnimationEvent { time = length * 0.25f, functionName = "mevAttackBegin", intParameter = (int)Rs2.EntityPart.Value.RightHand });
            clip.AddEvent(new AnimationEvent { time = length * 0.3f, functionName = "mevSpellBegin" });
            clip.AddEvent(new AnimationEvent { time = length * 0.55f, functionName = "mevAttackEnd", intParameter = (int)Rs2.EntityPart.Value.RightHand });
            clip.AddEvent(new AnimationEvent { time = length * 0.6f, functionName = "mevSpellEnd" });
        }
        controller.states.Add(new AnimatorControllerState { name = name, tag = tag, clip = clip });
    }

    private static void AddTransition(RuntimeAnimatorController controller, string from, string to, bool hasExitTime, params AnimatorCondition[] conditions)
    {
        controller.transitions.Add(new AnimatorStateTransition { from = from, to = to, hasExitTime = hasExitTime, conditions = conditions });
    }

    private static AnimatorCondition Condition(string parameter, AnimatorConditionMode mode, float threshold)
    {
        return new AnimatorCondition { parameter = parameter, mode = mode, threshold = threshold };
    }

    /// <summary>count blank child objects of c, hidden until the code shows one.</summary>
    private static GameObject[] HiddenChildren(Component c, string name, int count)
    {
        GameObject[] children = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = Engine.NewChild(c.gameObject, name + i);
            children[i].SetActive(false);
        }
        return children;
    }

    /// <summary>count entries of a serializable struct or class, their object fields blank children of
    /// owner (carrying the component of the field's type).</summary>
    private static Array StructArray(Component owner, Type elementType, string name, int count)
    {
        Array array = Array.CreateInstance(elementType, count);
        for (int i = 0; i < count; i++)
        {
            array.SetValue(BlankEntry(owner.gameObject, elementType, name + i), i);
        }
        return array;
    }

    private static object BlankEntry(GameObject owner, Type type, string name)
    {
        object entry = Activator.CreateInstance(type);
        GameObject root = Engine.NewChild(owner, name);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(entry, f.Name == "rootObject" || f.Name == "root" ? root : Engine.NewChild(root, f.Name));
            }
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
            {
                f.SetValue(entry, Carry(Engine.NewChild(root, f.Name), f.FieldType).GetComponent(f.FieldType));
            }
            else if (f.FieldType == typeof(string))
            {
                f.SetValue(entry, "");
            }
            else if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.Assembly == type.Assembly && !f.FieldType.IsEnum)
            {
                // A widget group held inline (e.g. a monster slot's icon).
                f.SetValue(entry, BlankEntry(root, f.FieldType, f.Name));
            }
        }
        return entry;
    }
}
