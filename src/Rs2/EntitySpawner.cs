/*
 * Creates players, NPCs, supporters, drones and pets and places them in the scene. Each spawn
 * first loads the entity: players come from ResourceManager, and everything else comes from an
 * object pool chosen by NPC code. It then runs the type's own initialize and finishes in
 * spawnEntity, which positions the entity, notifies _events for managed entities and may show an
 * ally ground mark. Sound effects are loaded during the load step, but only while a play session
 * is running or a cinema is effectuating. _localPlayer is shared state: setLocalPlayer and
 * spawnEntity write it, and showAllyGroundMark reads it for hostility checks.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class EntitySpawner
    {
        /// <summary>
        /// Callback sink that supplies each player's layer and is told about every managed entity
        /// that spawns.
        /// </summary>
        private IEntitySpawnerEvents _events;

        /// <summary>
        /// Parent for players; loadNpc does not reparent pooled NPCs, and only spawnPlayerCinematic
        /// and loadPlayer assign this parent.
        /// </summary>
        private Transform _entitiesParent;
        /// <summary>
        /// Compared against and queried in showAllyGroundMark, so it should refer to the local
        /// player before other entities spawn.
        /// </summary>
        private BaseEntity _localPlayer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntitySpawner(IEntitySpawnerEvents events, Transform entitiesParent)
        {
            _events = events;
            _entitiesParent = entitiesParent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Player spawnPlayer(Avatar avatar, Vector3 position, Quaternion rotation, bool isLocalPlayer, Action<Player> callback)
        {
            // The player is loaded and parented here but not yet initialized or positioned.
            Player player = loadPlayer(avatar);

            // The callback runs before initialize and placement, so anything it reads from the
            // player reflects the freshly loaded state only.
            callback(player);

            spawnPlayer(player, avatar, position, rotation, isLocalPlayer);

            return player;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Player spawnPlayerCinematic(Avatar avatar, Vector3 position, Quaternion rotation, bool isAlly)
        {
            Player player;
            player = loadPlayer(avatar);
            player.gameObject.name = avatar.name;
            player.cachedTransform.parent = _entitiesParent;
            player.initialize(avatar, 9, false, null);
            player.isCinemaEntity = true;
            player.isCinematicAlly = isAlly;
            spawnEntity(player, position, rotation);
            return player;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc spawnSupporterCinematic(Supporter supporter, Vector3 position, Quaternion rotation, bool isAlly, BaseEntity summoner)
        {
            Npc npc;
            // The supporter's dataCode picks the pool; Drone and Pet codes are translated inside
            // loadNpc.
            npc = loadNpc(supporter.dataCode);
            npc.initialize(supporter, summoner);
            npc.setPlayLook();
            npc.isCinemaEntity = true;
            npc.isCinematicAlly = isAlly;
            spawnEntity(npc, position, rotation);
            return npc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc spawnSupporterCinematic(DataCode.Value npcCode, EntityType.Value entityType, int level, Vector3 position, Quaternion rotation, bool isAlly, BaseEntity summoner = null)
        {
            Npc npc;
            npc = loadNpc(npcCode);
            // The nav mesh layer is fixed at 0 for cinematic NPCs.
            npc.initialize(npcCode, entityType, level, summoner, 0);
            npc.isCinemaEntity = true;
            npc.isCinematicAlly = isAlly;
            npc.setPlayLook();
            spawnEntity(npc, position, rotation);
            return npc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc spawnSupporter(Supporter supporter, Vector3 position, Quaternion rotation, BaseEntity summoner)
        {
            Npc npc;
            npc = loadNpc(supporter.dataCode);
            npc.initialize(supporter, summoner);
            npc.setPlayLook();
            spawnEntity(npc, position, rotation);
            return npc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc spawnNpc(DataCode.Value npcCode, EntityType.Value entityType, int level, Vector3 position, Quaternion rotation, BaseEntity summoner = null, int navMeshLayer = 0)
        {
            Npc npc;
            npc = loadNpc(npcCode);
            // navMeshLayer defaults to 0 and is passed straight through to initialize.
            npc.initialize(npcCode, entityType, level, summoner, navMeshLayer);
            npc.setPlayLook();
            spawnEntity(npc, position, rotation);
            return npc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity summonEntity(SummonEntityInfo entityInfo, BaseEntity summoner)
        {
            BaseEntity e;
            Transform tr;
            Vector3 position;
            Quaternion rotation;
            EntityType.Value type;

            tr = summoner.cachedTransform;
            // The spawn point comes from the summoner using the info's body part, formation angle
            // and keep distance, and the rotation copies the summoner's.
            position = summoner.getSummoneePosition(entityInfo.entityPart, entityInfo.formationAngle, entityInfo.keepDistance);
            rotation = tr.rotation;

            type = EntityType.Value.Summonee;
            CodeType.Value codeType = DataCode.getCodeType(entityInfo.entityCode);
            // Only NPC codes are summoned; for any other code type the method returns null and
            // nothing is spawned or loaded.
            if (codeType == CodeType.Value.Npc)
            {
                e = spawnNpc(entityInfo.entityCode, type, entityInfo.level, position, rotation, summoner, 0);
                // The lifetime is applied after spawnEntity has already called spawned().
                e.setLifeTime(entityInfo.duration);
            }
            else
            {
                return null;
            }

            return e;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Drone summonDrone(DataCode.Value droneCode, BaseEntity summoner)
        {
            DroneTemplate template;
            Transform tr;
            Vector3 position;
            Quaternion rotation;
            Drone drone;

            tr = summoner.cachedTransform;
            // The template lookup and spawn-point query run before the code-type check, so a
            // non-drone code still reaches them before null is returned.
            template = BaseDataTable<DroneTable, DroneTemplate, DataCode.Value>.instance.getTemplate(droneCode);
            position = summoner.getDroneSpawnPoint(summoner, template);
            rotation = tr.rotation;
            CodeType.Value codeType = DataCode.getCodeType(droneCode);
            if (codeType == CodeType.Value.Drone)
            {
                drone = spawnDrone(template, position, rotation, summoner);
                drone.setLifeTime(template.duration);
                return drone;
            }

            return null;
        }

        /// <summary>
        /// Unlike the other overload, this one spawns at the summoner's own position without
        /// checking the code type and then reports the drone back through remoteDroneSpawned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Drone summonDrone(SummonEntityInfo summonEntityInfo, BaseEntity summoner)
        {
            DataCode.Value droneCode;
            Transform tr;
            DroneTemplate template;
            Vector3 position;
            Quaternion rotation;

            Drone drone;

            droneCode = summonEntityInfo.entityCode;
            tr = summoner.cachedTransform;
            template = BaseDataTable<DroneTable, DroneTemplate, DataCode.Value>.instance.getTemplate(droneCode);
            position = tr.position;
            rotation = tr.rotation;
            drone = spawnDrone(template, position, rotation, summoner);
            drone.setLifeTime(template.duration);
            summoner.remoteDroneSpawned(drone, template, summonEntityInfo.droneIndex, summonEntityInfo.isDroneDirectionOrderCross, summonEntityInfo.droneSummonTimeOffset);
            return drone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PetEntity spawnPet(PetData petData, Vector3 position, Quaternion rotation, BaseEntity summoner)
        {
            PetEntity pet;

            // The pet code is resolved to its template's NPC code inside loadNpc, and the pooled
            // Npc is then cast to PetEntity.
            pet = loadNpc(petData.getNpcCode()) as PetEntity;
            pet.initialize(petData, summoner);
            pet.setPlayLook();
            spawnEntity(pet, position, rotation);

            return pet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void despawn(BaseEntity entity)
        {
            // Only the despawn effect is started here; pool return and ticker removal are not done
            // by this method.
            entity.cachedFx.playDespawnEffect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Player loadPlayer(Avatar avatar)
        {
            // Sound effects are keyed by the template's player code and requested before the
            // player object itself is loaded.
            loadEntitySfx(avatar.playerTemplate.playerCode);
            Player player = MonoSingleton<ResourceManager>.instance.loadPlayer(avatar);
            player.cachedTransform.parent = _entitiesParent;

            return player;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc loadNpc(DataCode.Value npcCode)
        {
            Npc npc;
            ObjectPool pool;

            // Drone codes, then pet codes, are swapped for their template's npcCode, so the pool
            // is always keyed by an NPC code.
            if (DataCode.getCodeType(npcCode) == CodeType.Value.Drone)
            {
                DroneTemplate data = BaseDataTable<DroneTable, DroneTemplate, DataCode.Value>.instance.getTemplate(npcCode);
                npcCode = data.npcCode;
            }
            if (DataCode.getCodeType(npcCode) == CodeType.Value.Pet)
            {
                PetTemplate data = BaseDataTable<PetTable, PetTemplate, DataCode.Value>.instance.getTemplate(npcCode);
                npcCode = data.npcCode;
            }

            loadEntitySfx(npcCode);

            // The pool is looked up by the enum value's string name.
            pool = ObjectPoolManager.getNpcPool(npcCode.ToString());
            npc = pool.acquire<Npc>();

            return npc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setLocalPlayer(BaseEntity player)
        {
            _localPlayer = player;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void spawnPlayer(Player player, Avatar avatar, Vector3 position, Quaternion rotation, bool isLocalPlayer)
        {
            bool isSquare;
            int layer;
            System.Collections.Generic.List<BuffTemplate> extraBuffs;

            // Passed on to initialize as true whenever a SquareManager exists.
            isSquare = MonoSingleton<SquareManager>.hasInstance();
            player.gameObject.name = avatar.name;
            layer = _events.getPlayerLayer(player, isLocalPlayer);
            // Account extra buffs go only to the local player; remote players get null.
            extraBuffs = isLocalPlayer ? Singleton<Account>.instance.getExtraBuffs() : null;

            player.initialize(avatar, layer, isLocalPlayer, extraBuffs, isSquare);
            spawnEntity(player, position, rotation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Drone spawnDrone(DroneTemplate droneTemplate, Vector3 position, Quaternion rotation, BaseEntity summoner)
        {
            Drone drone = loadNpc(droneTemplate.npcCode) as Drone;
            drone.initialize(droneTemplate, summoner);
            drone.setPlayLook();
            spawnEntity(drone, position, rotation);

            return drone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void spawnEntity(BaseEntity entity, Vector3 position, Quaternion rotation)
        {
            // Unmanaged entities skip the event, the NPC position adjustment and the local-player
            // capture, and are placed at the exact given position.
            if (entity.isManaged())
            {
                _events.entitySpawned(entity);
                if (entity.isNpc)
                {
                    // NPC positions pass through navigatablePosition with 5.0f as its second
                    // argument before being applied.
                    position = entity.navigatablePosition(position, 5.0f);
                }
                if (entity.isLocalPlayer())
                {
                    _localPlayer = entity;
                }
            }
            entity.setPosition(position);
            entity.setRotation(rotation);
            // Position and rotation are set before spawned() runs, and the ground mark is handled
            // last.
            entity.spawned();
            showAllyGroundMark(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void showAllyGroundMark(BaseEntity entity)
        {
            // In a square, players other than the local one get no mark; NPCs and the local player
            // continue to the later checks.
            if (MonoSingleton<SquareManager>.hasInstance() && entity.isPlayer && entity != _localPlayer) return;
            if (!entity.shouldShowAllyGroundMark()) return;
            // Entities hostile to the local player are skipped; the rest are cast to BaseCharacter
            // to show the mark.
            if (_localPlayer.isHostileTo(entity)) return;
            (entity as BaseCharacter).showAllyMark();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadEntitySfx(DataCode.Value entityCode)
        {
            // A running, unfinished PlayManager is enough; the cinema check is only evaluated when
            // it is not.
            bool loadSfx = MonoSingleton<PlayManager>.hasInstance() && !MonoSingleton<PlayManager>.instance.isFinished;
            bool isCinema = false;

            if (!loadSfx)
            {
                isCinema = MonoSingleton<CinemaManager>.hasInstance() && MonoSingleton<CinemaManager>.instance.effectuating;
            }

            if (loadSfx || isCinema)
            {
                MonoSingleton<ResourceManager>.instance.loadSfx(entityCode);
            }
        }

    }
}
