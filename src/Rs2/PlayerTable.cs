/*
 * Wraps one player_t row as a PlayerTemplate. Its slash-separated text fields are parsed into
 * typed values once, at construction. The remaining fields are cast or parsed each time a getter
 * is read. The constructor calls initialize, which sets move speeds, dash pairs, portrait names
 * and role types, and builds BaseStats from the template last. PlayerTable creates one template
 * per row of a player_table and registers it under the row's player_code. A null row array passes
 * a size of zero to the base and adds nothing.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Rs2 {
    public class PlayerTemplate : BaseDataTemplate<Schemas.player_t> {

        //------------------------------------------------------------
        #region 캐릭터 속성
        public BaseStats baseStats {
            get;
            private set;
        }
        public MoveSpeed moveSpeed {
            get;
            private set;
        }
        public MoveSpeed transformMoveSpeed {
            get;
            private set;
        }
        /// <summary>
        /// Stays 0, like dashSpeed, when max_dash_distance is null or empty, because initialize
        /// assigns both only for a non-empty string.
        /// </summary>
        public float maxDashDistance {
            get;
            private set;
        }
        public float dashSpeed {
            get;
            private set;
        }
        public float grabMaxDashDistance {
            get;
            private set;
        }
        public float grabDashSpeed {
            get;
            private set;
        }
        public string portraitName {
            get;
            private set;
        }
        public string transformPortraitName {
            get;
            private set;
        }
        public RoleType.Value roleType {
            get;
            private set;
        }
        public SubRoleType.Value subRoleType {
            get;
            private set;
        }
        public RoleType.Value transRoleType {
            get;
            private set;
        }
        public SubRoleType.Value transSubRoleType {
            get;
            private set;
        }
        public DataCode.Value playerCode {
            get {
                return (DataCode.Value)entry.player_code;
            }
        }
        public JobType.Value jobType {
            get {
                return PlayerCode.getJobType(playerCode);
            }
        }
        public JobStepType.Value jobStepType {
            get {
                return PlayerCode.getJobStepType(playerCode);
            }
        }
        public EquipType.Value mainWeaponEquipType {
            get {
                return (EquipType.Value)entry.weapon_type;
            }
        }
        public EquipType.Value subWeaponEquipType {
            get {
                return (EquipType.Value)entry.subweapon_type;
            }
        }
        public DataCode.Value mainWeaponCode {
            get {
                return (DataCode.Value)entry.main_weapon_code;
            }
        }
        public DataCode.Value subWeaponCode {
            get {
                return (DataCode.Value)entry.sub_weapon_code;
            }
        }
        public DataCode.Value transformGroupCode {
            get {
                return (DataCode.Value)entry.transform;
            }
        }
        /// <summary>
        /// scale_lobby is read as "show/lobby" with an optional third "transform" part, and it is
        /// split again on every read. For example, "1.2/0.8" gives 1.2 here and 0.8 for
        /// scaleForLobby. The invariant culture makes "." the decimal separator whatever the device
        /// locale is.
        /// </summary>
        public float scaleForShowWindow {
            get {
                return Convert.ToSingle(entry.scale_lobby.Split('/')[0], CultureInfo.InvariantCulture);
            }
        }
        public float scaleForLobby {
            get {
                return Convert.ToSingle(entry.scale_lobby.Split('/')[1], CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Falls back to the lobby scale when there is no third part. "1.2/0.8" gives 0.8, while
        /// "1.2/0.8/1.5" gives 1.5.
        /// </summary>
        public float transformScaleForLobby {
            get {
                var scales = entry.scale_lobby.Split('/');
                if (scales.Length > 2)
                    return Convert.ToSingle(scales[2], CultureInfo.InvariantCulture);
                return Convert.ToSingle(scales[1], CultureInfo.InvariantCulture);
            }
        }
        public float inventoryStandAngle {
            get {
                return entry.Inventory_start_angle;
            }
        }
        public InventoryCamType.Value inventoryCamType {
            get {
                return (InventoryCamType.Value)entry.Inventory_camera_type;
            }
        }
        public AttackPointType attackPointType {
            get {
                return (AttackPointType)entry.attack_point_type;
            }
        }
        /// <summary>
        /// A stored 0 counts as unset and yields the full rate 1. Any other value, such as 0.5, is
        /// returned unchanged.
        /// </summary>
        public float pvpHpRate {
            get {
                if (entry.pvp_hp_rate != 0f)
                    return entry.pvp_hp_rate;
                return 1f;
            }
        }
        #endregion

        //------------------------------------------------------------
        public PlayerTemplate(Schemas.player_t entry)
            : base(entry) {
            // Runs after the base constructor has stored entry, so every private-set property is
            // filled before the table receives the template.
            initialize();
        }

        //------------------------------------------------------------
        void initialize() {
            moveSpeed = new MoveSpeed(entry.move_speed);
            transformMoveSpeed = new MoveSpeed(entry.t_move_speed);

            // Reused for both dash strings. Each split holds a "distance/speed" pair.
            string[] effectRadius;
            // For example, "6/20" gives a distance of 6 and a speed of 20.
            if (!string.IsNullOrEmpty(entry.max_dash_distance)) {
                effectRadius = entry.max_dash_distance.Split('/');
                maxDashDistance = Convert.ToSingle(effectRadius[0], CultureInfo.InvariantCulture);
                dashSpeed = Convert.ToSingle(effectRadius[1], CultureInfo.InvariantCulture);
            }

            // Unlike the dash string, this one has no empty check. It must be present and hold at
            // least two parts, or construction throws.
            effectRadius = entry.max_grab_dash_distance.Split('/');
            grabMaxDashDistance = Convert.ToSingle(effectRadius[0], CultureInfo.InvariantCulture);
            grabDashSpeed = Convert.ToSingle(effectRadius[1], CultureInfo.InvariantCulture);

            // Read as "normal/transform": part 0 is the normal portrait and part 1 the transformed
            // one. Both parts are required.
            var portraitName = entry.portrait_name.Split('/');
            this.portraitName = portraitName[0];
            transformPortraitName = portraitName[1];

            setRoleType();
            setTransRoleType();

            // Built last and given this template, so anything it reads from the template has
            // already been set.
            baseStats = new BaseStats(this);
        }

        
        
        #region Function
        //------------------------------------------------------------
        void setRoleType() {
            // With no role data, the role is Invalid and the sub-role is All.
            if (string.IsNullOrEmpty(entry.role_type)) {
                roleType = RoleType.Value.Invalid;
                subRoleType = SubRoleType.Value.All;
                return;
            }

            // role_type is "role" or "role/sub". For example, "2/5" gives role 2 and sub-role 5,
            // "2" alone gives sub-role All, and "7/12" gives Invalid and All. Convert.ToByte
            // throws on non-numeric text or on values above 255.
            var roles = entry.role_type.Split('/');

            roleType = (RoleType.Value)Convert.ToByte(roles[0]);
            // Raw values 4 and above collapse to Invalid.
            if ((byte)roleType >= 4)
                roleType = RoleType.Value.Invalid;

            if (roles.Length <= 1)
                subRoleType = SubRoleType.Value.All;
            else {
                // The raw byte is checked before the cast, so values 9 and above become All.
                if (Convert.ToByte(roles[1]) >= 9) {
                    subRoleType = SubRoleType.Value.All;
                }
                else {
                    subRoleType = (SubRoleType.Value)Convert.ToByte(roles[1]);
                }
            }
        }

        //------------------------------------------------------------
        void setTransRoleType() {
            // Applies the same rules as setRoleType to trans_role_type, for the transformed form.
            if (string.IsNullOrEmpty(entry.trans_role_type)) {
                transRoleType = RoleType.Value.Invalid;
                transSubRoleType = SubRoleType.Value.All;
                return;
            }

            var roles = entry.trans_role_type.Split('/');
            transRoleType = (RoleType.Value)Convert.ToByte(roles[0]);
            if ((byte)transRoleType >= 4)
                transRoleType = RoleType.Value.Invalid;

            if (roles.Length <= 1)
                transSubRoleType = SubRoleType.Value.All;
            else {
                // Casts first and then checks. The outcome matches the check-first order in
                // setRoleType.
                transSubRoleType = (SubRoleType.Value)Convert.ToByte(roles[1]);
                if ((byte)transSubRoleType >= 9)
                    transSubRoleType = SubRoleType.Value.All;
            }
        }
        #endregion
        //------------------------------------------------------------

    }

    //------------------------------------------------------------
    [Beebyte.Obfuscator.Skip]
    public class PlayerTable : DataTableByDataCode<PlayerTable, PlayerTemplate> {
        /// <summary>
        /// The size comes from the row count, or 0 when the array is null. In that case the
        /// constructor returns at once with no rows added.
        /// </summary>
        public PlayerTable(Schemas.player_table table)
            : base(table.player_template?.Length ?? 0) {
            if (table.player_template == null)
                return;

            foreach (var entry in table.player_template) {
                add(entry.player_code, new PlayerTemplate(entry));
            }
        }
    }
}
