/*
 * Spawns one character through the CinemaManager singleton when the component is enabled, choosing
 * the player, supporter or monster path by entityType. Each path reads position and rotation from
 * spawnPoint, builds the data CinemaManager needs, and keeps the returned character in
 * spawnedBaseChar, exposed as baseCharacter. Player spawns build an avatar from the player data
 * table, with template weapons and up to five active skill slots; supporter spawns take their
 * weapons from the NPC table. StateTransitAgent reads baseCharacter later, so it only sees a
 * character once this component's OnEnable has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    using Protocol;

    public class SpawnAgent : MonoBehaviour
    {
        /// <summary>
        /// Selects the spawn path in OnEnable; only Player, Supporter and Monster spawn anything.
        /// </summary>
        public  EntityType.Value    entityType  = EntityType.Value.Monster;
        /// <summary>
        /// Row key for the player, NPC or monster data, depending on entityType; for players it
        /// also supplies the display name and player code.
        /// </summary>
        public  DataCode.Value      entityCode  = DataCode.InvalidValue;
        /// <summary>
        /// Used as the monster level and as the avatar level for players; supporter spawns ignore
        /// it.
        /// </summary>
        public  int                 entityLevel = 0;
        public  bool                isPacifist;
        /// <summary>
        /// Required by every spawn path, each of which reads position and rotation from it.
        /// </summary>
        public  SpawnPoint          spawnPoint;
        public  bool                removeEnd;
        public  bool                isAlly = false;

        /// <summary>
        /// Stays null until a spawn path runs, and is overwritten each time one runs again.
        /// </summary>
        private BaseCharacter       spawnedBaseChar;
        public BaseCharacter        baseCharacter
        {
            get { return spawnedBaseChar; }
        }
        //--------------------------------------------------------------------------------------------------------
        private void OnEnable()
        {
            // Without a PlayManager nothing is spawned and pacifism is not switched, so
            // spawnedBaseChar keeps its previous value.
            if (MonoSingleton<PlayManager>.hasInstance() == true)
            {
                switch (entityType)
                {
                case EntityType.Value.Player:
                    spawnPlayer();
                    break;
                case EntityType.Value.Supporter:
                    spawnSupporter();
                    break;
                case EntityType.Value.Monster:
                    spawnMonster();
                    break;
                }

                // Runs after the switch, so it receives the newly spawned character, or the
                // previous value (null on first enable) when entityType matched no case.
                PacifismSwitchAgent.switchPacifism(spawnedBaseChar, isPacifist);
            }
        }
        //--------------------------------------------------------------------------------------------------------
        private void spawnPlayer()
        {
            Avatar      avatar      = createAvatar();

            // 대표 지지자 정보 설정.
            var account = Singleton<Account>.instance;
            // Uses the account's current representative supporter, not anything set on this
            // component.
            avatar.setRepresentativeSupporter(account.representativeSupporterCode, (short)(account.representativeSupporter.currentLevel));

            Vector3     spawnPos    = spawnPoint.getSpawnPosition();
            Quaternion  spawnRot    = spawnPoint.getSpawnRotation();

            spawnedBaseChar = MonoSingleton<CinemaManager>.instance.spawnPlayer(avatar, spawnPos, spawnRot, removeEnd, isAlly);
        }
        //------------------------------------------------------------------------------------------------
        private void spawnSupporter()
        {
            ItemInfo mainWeaponInfo = null;
            ItemInfo subWeaponInfo = null;

            // A missing template leaves both weapons null, so the supporter gets no equipment
            // list.
            NpcTemplate template = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(entityCode);
            if (template != null)
            {
                if (DataCode.isValid(template.mainWeaponCode) == true)
                {
                    mainWeaponInfo = new ItemInfo(template.mainWeaponCode, 1);
                }
                
                if (DataCode.isValid(template.subWeaponCode) == true)
                {
                    subWeaponInfo = new ItemInfo(template.subWeaponCode, 1);
                }
            }

            SupporterInfo   supporterInfo   = new SupporterInfo();
            // The cast keeps the bit pattern of entityCode, so a negative code becomes a large
            // unsigned value.
            supporterInfo.npcCode           = (uint)entityCode; 

            // The list is created only when at least one weapon exists; with none, equipments is
            // left unassigned. The main weapon is added before the sub weapon.
            if (mainWeaponInfo != null || subWeaponInfo != null)
            {
                supporterInfo.equipments    = new List<ItemInfo>();

                if (mainWeaponInfo != null)
                {
                    supporterInfo.equipments.Add(mainWeaponInfo);
                }

                if (subWeaponInfo != null)
                {
                    supporterInfo.equipments.Add(subWeaponInfo);
                }
            }

            Supporter       supporter   = new Supporter(supporterInfo);
            Vector3         spawnPos    = spawnPoint.getSpawnPosition();
            Quaternion      spawnRot    = spawnPoint.getSpawnRotation();
            spawnedBaseChar = MonoSingleton<CinemaManager>.instance.spawnSupporter(supporter, spawnPos, spawnRot, removeEnd, isAlly);
        }
        //--------------------------------------------------------------------------------------------------------
        private void spawnMonster()
        {
            Vector3     spawnPos = spawnPoint.getSpawnPosition();
            Quaternion  spawnRot = spawnPoint.getSpawnRotation();
            // Unlike the other paths, no info object is built here; CinemaManager receives only
            // the code, the Monster type and the level.
            spawnedBaseChar = MonoSingleton<CinemaManager>.instance.spawnNpc(entityCode, EntityType.Value.Monster, entityLevel, spawnPos, spawnRot, removeEnd, isAlly);
        }
        //--------------------------------------------------------------------------------------------------------
        private Avatar createAvatar()
        {
            AvatarInfo avatarInfo   = new AvatarInfo();
            avatarInfo.avatarId     = 0x00;
            avatarInfo.name         = L10n.getDataCodeName(entityCode);
            avatarInfo.playerCode   = (uint)entityCode;
            // The ushort cast keeps only the low 16 bits, so entityLevel should lie in 0 to 65535;
            // 70000 would become 4464.
            avatarInfo.level        = (ushort)entityLevel;
            avatarInfo.equipments   = new List<ItemInfo>();
            
            // entityCode must name a row in the player table, since the template's fields are read
            // below without a check.
            PlayerTemplate template = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(entityCode);

            ItemInfo mainWeaponInfo = null;
            if (DataCode.isValid(template.mainWeaponCode) == true)
            {
                mainWeaponInfo = new ItemInfo(template.mainWeaponCode, 1);
                avatarInfo.equipments.Add(mainWeaponInfo);
            }

            ItemInfo subWeaponInfo = null;
            if (DataCode.isValid(template.subWeaponCode) == true)
            {
                subWeaponInfo = new ItemInfo(template.subWeaponCode, 1);
                avatarInfo.equipments.Add(subWeaponInfo);
            }

            avatarInfo.skills       = new List<SkillInfo>();

            // Each of the five template entries is tied to a fixed slot index, 0 to 4, in entry
            // order.
            addActiveSkill(ref avatarInfo.skills, (DataCode.Value)template.entry.active_1, 0);
            addActiveSkill(ref avatarInfo.skills, (DataCode.Value)template.entry.active_2, 1);
            addActiveSkill(ref avatarInfo.skills, (DataCode.Value)template.entry.active_3, 2);
            addActiveSkill(ref avatarInfo.skills, (DataCode.Value)template.entry.active_4, 3);
            addActiveSkill(ref avatarInfo.skills, (DataCode.Value)template.entry.active_5, 4);
            
            return new Avatar(avatarInfo);
        }
        //--------------------------------------------------------------------------------------------------------
        private void addActiveSkill(ref List<SkillInfo> skills, DataCode.Value skillGroupCode, int slotIndex)
        {
            // Invalid group codes add nothing, so the list can hold fewer than five skills; with
            // active_2 invalid it holds slots 0, 2, 3 and 4.
            if (DataCode.isValid(skillGroupCode) == true)
            {
                DataCode.Value      skillCode = SkillCode.make(skillGroupCode, 1);   
                SkillTemplate       template = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(skillCode);
                SkillCategory.Value category = SkillCategory.Value.Active;

                // The slot index is stored in the skill itself, which keeps slot numbers right
                // even when the list has gaps.
                SkillInfo skill = new SkillInfo(category, (short)slotIndex, 1);

                skills.Add(skill);
            }
        }
    }
}
