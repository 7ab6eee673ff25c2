/*
 * Keeps the registry of a play session's entities and drives each round from preparation to
 * finish. addEntity files each entity by id into the shared _entities map, into one per-kind
 * dictionary and into the ally or enemy list by layer. spawnPlayer, playerSpawned, addGamePlayer
 * and assignTeam record players by name on a team, and entityDespawned with removeGamePlayer
 * undoes that. prepareRound resets round state and plays a start cut scene that hands on its
 * callback. playStarted resumes time, stands everyone by and starts the HUD. Aggro, dot resets,
 * cooldowns and passive skills are applied by looping over these shared collections.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2 {
    public partial class PlayManager : MonoSingleton<PlayManager>, IEntitySpawnerEvents {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void applyAoeAggroToEnemies(BaseEntity taunter, int threat)
        {
            // Null, disabled or dead entities are skipped. Of the rest, only NPCs that have aggro
            // and for which isHostileTo(taunter) is true receive the threat.
            foreach (KeyValuePair<EntityId, BaseEntity> keyValuePair in this._entities)
            {
                BaseEntity baseEntity = keyValuePair.Value;
                if (baseEntity == null || !baseEntity.isActiveAndEnabled || baseEntity.isDead())
                {
                    continue;
                }
                // The cast to Npc rests on the isNpc check that comes before it.
                if (baseEntity.hasAggro() && baseEntity.isNpc && baseEntity.isHostileTo(taunter))
                {
                    (baseEntity as Npc).cachedNpcAI.setAoeAggroTo(taunter, threat);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetAllSkillDot()
        {
            // Player dot controllers are reset with no null check, while the NPC overload below
            // checks for null.
            foreach (KeyValuePair<EntityId, Player> keyValuePair in this._players)
            {
                Player player = keyValuePair.Value;
                player.cachedCharacterSkill.dotController.reset();
            }
            resetAllSkillDot(this._supporters);
            resetAllSkillDot(this._monsters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<BaseEntity> getAllyEntities(BaseEntity entity)
        {
            // The lists are chosen relative to the local player. An entity hostile to the local
            // player gets the enemy list as its allies. Any other entity gets the ally list, even
            // one whose layer put it in neither list.
            if (entity.isHostileTo(this.localPlayer))
            {
                return this._enemyEntities;
            }
            return this._allyEntities;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getPlayTime()
        {
            // The result is the gameTime elapsed since prepareRound last set _playStartTime,
            // rounded to an int. For example, gameTime 125.7 with a start of 10.0 gives 116.
            return Mathf.RoundToInt(TimeManager.gameTime - this._playStartTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpawnPoint getSpawnPoint(TeamType teamType, int spawnIndex = -1)
        {
            // A negative index, including the default -1, falls back to getPlayerSpawnPoint. An
            // index of 0 or more asks PlayerSpawnPoints for that team's numbered point.
            if (spawnIndex < 0)
            {
                return this.getPlayerSpawnPoint(teamType);
            }
            PlayerSpawnPoints instance = MonoSingleton<PlayerSpawnPoints>.instance;
            SpawnPoint teamSpawnPoint = instance.getTeamSpawnPoint(teamType, spawnIndex);
            return teamSpawnPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void prepareRound(bool isFirst, Action callback)
        {
            // The state and start time are set before the cut scene, so play time also counts the
            // cut scene. Rounds after the first clear the old entities before it plays.
            this._playState = PlayManager.PlayState.Waiting;
            this._playStartTime = TimeManager.gameTime;
            this._isBulletTimeCutSceneStarted = false;
            if (!isFirst)
            {
                this.destroyAllEntities();
            }
            this.playStartCutScene(callback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cooldownSupporterActiveSkill()
        {
            foreach (KeyValuePair<EntityId, Npc> keyValuePair in this._supporters)
            {
                Npc npc = keyValuePair.Value;
                npc.cachedNpcSkill.cooldownSupporterActiveSkill();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cooldownPlayerActiveSkill()
        {
            foreach (KeyValuePair<EntityId, Player> keyValuePair in this._players)
            {
                Player player = keyValuePair.Value;
                player.cachedPlayerSkill.cooldownActiveSkill();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void resetAllSkillDot(Dictionary<EntityId, Npc> npcs)
        {
            foreach (KeyValuePair<EntityId, Npc> keyValuePair in npcs)
            {
                Npc npc = keyValuePair.Value;
                if (npc.cachedCharacterSkill.dotController != null)
                {
                    npc.cachedCharacterSkill.dotController.reset();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void playStartCutScene(Action callback)
        {
            // Each branch either calls the callback at once or passes it on. Missions and event
            // dungeons pass it to the StageBegin dialog, and duels pass it to the PvP ready
            // coroutine run on this component.
            StageType.Value type = this.currentGameMode.getType();
            if (type == StageType.Value.Mission || type == StageType.Value.EventDungeon)
            {
                DialogEventManager.playDialogEvent(DialogEventType.StageBegin, callback);
                return;
            }
            if (StageType.isDuals(type))
            {
                base.StartCoroutine(HudPvPController.instance.runDualReadyContents(callback));
                return;
            }
            // The HUD cut scene is always started. Whether or not it returns true, any type other
            // than Tutorial gets its callback at once here.
            if (MonoSingleton<HudController>.instance.playStartCutScene())
            {
                callback.Invoke();
                return;
            }
            if (type != StageType.Value.Tutorial)
            {
                callback.Invoke();
                return;
            }
            // A tutorial that is already playing continues at once. Only a tutorial that is not
            // playing reaches the StageBegin dialog.
            if (MonoSingleton<TutorialManager>.instance.isPlaying())
            {
                callback.Invoke();
                return;
            }
            DialogEventManager.playDialogEvent(DialogEventType.StageBegin, callback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Player spawnPlayer(Avatar avatar, TeamType teamType, string accountNick = "")
        {
            // Position and rotation come from the team's default spawn point. The call then goes
            // to the overload that takes an explicit placement.
            SpawnPoint point = this.getPlayerSpawnPoint(teamType);
            Vector3 spawnPosition = point.getSpawnPosition();
            Quaternion rotation = point.getSpawnRotation();
            return this.spawnPlayer(avatar, teamType, spawnPosition, rotation, accountNick);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Player spawnPlayer(Avatar avatar, TeamType teamType, Vector3 spawnPosition, Quaternion spawnRotation, string accountNick)
        {
            SpawnPlayerContext context = new SpawnPlayerContext();
            context.playManager = this;
            // A player is local when its avatar id matches _localAvatar. The flag is stored on the
            // context object whose method the spawner calls back.
            context.isLocalPlayer = avatar.id == this._localAvatar.id;
            Player player = this._spawner.spawnPlayer(avatar, spawnPosition, spawnRotation, context.isLocalPlayer, new Action<Player>(context.onPlayerSpawned));
            // After the spawner returns, the player is recorded as a team member and announced to
            // the HUD.
            this.playerSpawned(player, teamType, accountNick);
            return player;
        }

        /// <summary>
        /// What the spawn callback of spawnPlayer needs: the spawner calls onPlayerSpawned right
        /// after loading, before it initializes and places the player, so the local player is
        /// known to this manager while it is initialized.
        /// </summary>
        private sealed class SpawnPlayerContext
        {
            public PlayManager playManager;
            public bool isLocalPlayer;

            public void onPlayerSpawned(Player player)
            {
                if (this.isLocalPlayer)
                {
                    this.playManager.localPlayer = player;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void activatePlayerPassiveSkillsToPlayers(Player caster, bool byRevive)
        {
            // The ally list is chosen from the caster's side, and its count is read once before
            // the loop.
            List<BaseEntity> allyEntities = this.getAllyEntities(caster);
            int count = allyEntities.Count;
            for (int i = 0; i < count; i++)
            {
                BaseEntity entity = allyEntities[i];
                // The caster and non-player entities are skipped, so the cast to Player below only
                // ever sees players.
                if (!entity.isPlayer || entity == caster)
                {
                    continue;
                }
                caster.cachedPlayerSkill.activatePassiveSkillsTo(entity);
                // When the host's local player casts outside a revive, each ally it controls also
                // applies its own passives to its allies, and the caster is among them. Revives
                // skip this step.
                if (!byRevive && this.isHost && caster.isLocalPlayer() && entity.shouldControl())
                {
                    this.activatePlayerPassiveSkillsToPlayers(entity as Player, byRevive);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void playStarted()
        {
            // Time and the PvP ready contents resume before standByAll. The HUD and BGM start only
            // once the loading screen's hide callback runs.
            if (TimeManager.isPaused)
            {
                TimeManager.resume();
            }
            if (HudPvPController.instance != null)
            {
                HudPvPController.instance.resumeDualReadyContents();
            }
            this.standByAll(true);
            MonoSingleton<WayPointManager>.instance.setNextWayPoint();
            LoadingSceneController.hide(new Action(this.startHudAndBgm));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lastWaveCompleted()
        {
            // In single play, finishing the last wave is a win. In multiplayer only the host
            // finishes, with an unknown result, and other clients do nothing here.
            if (!this.isMultiPlaying)
            {
                this.playFinished(PlayResult.win);
                return;
            }
            if (this.isHost)
            {
                this.playFinished(PlayResult.unknown);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void playerSpawned(Player player, TeamType teamType, string accountNick)
        {
            this.addGamePlayer(player, teamType);
            MonoSingleton<HudController>.instance.playerEntered(player, teamType, accountNick);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void playerDespawned(Player player)
        {
            // A null player is ignored. Others go through the same path as any other entity.
            if (player == null)
            {
                return;
            }
            this.entityDespawned(player);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void entityDespawned(BaseEntity entity)
        {
            // The entity is despawned and unregistered, and a player's game-player record is then
            // dropped under its GameObject name, the key addGamePlayer used.
            this._spawner.despawn(entity);
            this.removeEntity(entity);
            if (entity.isPlayer)
            {
                this.removeGamePlayer(entity.name);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private GamePlayer addGamePlayer(Player player, TeamType teamType)
        {
            GamePlayer gamePlayer = new GamePlayer(player, teamType);
            // Dictionary.Add throws on a name already present. It does so before assignTeam, so
            // the team lists stay unchanged.
            this._gamePlayerMap.Add(player.name, gamePlayer);
            this.assignTeam(gamePlayer, teamType);
            return gamePlayer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void removeGamePlayer(string playerName)
        {
            // An unknown name returns quietly. Otherwise the record leaves the team list
            // assignTeam chose for it, and then the map.
            GamePlayer player = this.getGamePlayer(playerName);
            if (player == null)
            {
                return;
            }
            if (player.teamType == TeamType.blue)
            {
                this._blueTeamMembers.Remove(player);
            }
            else if (player.teamType == TeamType.red)
            {
                this._redTeamMembers.Remove(player);
            }
            else
            {
                this._coopMembers.Remove(player);
            }
            this._gamePlayerMap.Remove(playerName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void assignTeam(GamePlayer gamePlayer, TeamType teamType)
        {
            // Blue and red get their own lists, and every other team type goes to the coop list.
            if (teamType == TeamType.blue)
            {
                this._blueTeamMembers.Add(gamePlayer);
            }
            else if (teamType == TeamType.red)
            {
                this._redTeamMembers.Add(gamePlayer);
            }
            else
            {
                this._coopMembers.Add(gamePlayer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addEntity(BaseEntity entity, EntityId entityId = EntityId.Invalid)
        {
            // An entity with no id gets a local one by first decrementing the counter. For
            // example, a counter of 5 yields id 4 and then 3. A negative counter value wraps to a
            // large unsigned id through the uint cast.
            if (entityId == EntityId.Invalid)
            {
                this._lastLocalEntityId -= 1;
                entityId = (EntityId)(uint)this._lastLocalEntityId;
            }
            // A duplicate id returns before any list is touched, though a local id has already
            // used up a counter step.
            if (this._entities.ContainsKey(entityId))
            {
                return;
            }
            // The first matching kind flag decides the one per-kind dictionary. An entity with
            // none of these flags is kept only in _entities.
            if (entity.isPlayer)
            {
                this._players.Add(entityId, entity as Player);
            }
            else if (entity.isSupporter)
            {
                this._supporters.Add(entityId, entity as Npc);
            }
            else if (entity.isMonster)
            {
                this._monsters.Add(entityId, entity as Npc);
            }
            else if (entity.isSummonee)
            {
                this._summonees.Add(entityId, entity);
            }
            else if (entity.isDrone)
            {
                this._drones.Add(entityId, entity);
            }
            else if (entity.isPet)
            {
                this._pets.Add(entityId, entity);
            }
            else if (entity.isBreakable)
            {
                this._breakables.Add(entityId, entity as BreakableEntity);
            }
            this._entities.Add(entityId, entity);

            // The ally layer puts the entity in the ally list, while the enemy and monster layers put
            // it in the enemy list; any other layer is in neither, so getAllyEntities never returns it.
            int layer = entity.gameObject.layer;
            if (layer == Layers.allyLayer)
            {
                if (!this._allyEntities.Contains(entity))
                {
                    this._allyEntities.Add(entity);
                }
            }
            else if (layer == Layers.enemyLayer || layer == Layers.monsterLayer)
            {
                if (!this._enemyEntities.Contains(entity))
                {
                    this._enemyEntities.Add(entity);
                }
            }
            // The entity is given its id only after all registration is done.
            entity.setEntityId(entityId);
        }
    }
}
