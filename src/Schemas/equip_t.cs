namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class equip_t {
        
        private uint equip_codeField;
        
        private ushort class_rectrictField;
        
        private byte item_gradeField;
        
        private byte equip_typeField;
        
        private ushort attack_pointField;
        
        private float attack_point_level_rateField;
        
        private ushort defence_pointField;
        
        private float defence_point_level_rateField;
        
        private float block_rtoField;
        
        private float critical_rateField;
        
        private float stun_rateField;
        
        private float freeze_rateField;
        
        private uint sell_costField;
        
        private float sell_cost_level_rateField;
        
        private uint catalog_rewardField;
        
        private ushort catalog_reward_valueField;
        
        private string asset_nameField;
        
        private string texture_nameField;
        
        private string atlas_nameField;
        
        private string icon_nameField;
        
        private string loopeffect_1Field;
        
        private string loopeffect_2Field;
        
        private string loopeffect_3Field;
        
        private string block_soundField;
        
        private string mytheffectField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint equip_code {
            get {
                return this.equip_codeField;
            }
            set {
                this.equip_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort class_rectrict {
            get {
                return this.class_rectrictField;
            }
            set {
                this.class_rectrictField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte item_grade {
            get {
                return this.item_gradeField;
            }
            set {
                this.item_gradeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte equip_type {
            get {
                return this.equip_typeField;
            }
            set {
                this.equip_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort attack_point {
            get {
                return this.attack_pointField;
            }
            set {
                this.attack_pointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float attack_point_level_rate {
            get {
                return this.attack_point_level_rateField;
            }
            set {
                this.attack_point_level_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort defence_point {
            get {
                return this.defence_pointField;
            }
            set {
                this.defence_pointField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float defence_point_level_rate {
            get {
                return this.defence_point_level_rateField;
            }
            set {
                this.defence_point_level_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float block_rto {
            get {
                return this.block_rtoField;
            }
            set {
                this.block_rtoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float critical_rate {
            get {
                return this.critical_rateField;
            }
            set {
                this.critical_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float stun_rate {
            get {
                return this.stun_rateField;
            }
            set {
                this.stun_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float freeze_rate {
            get {
                return this.freeze_rateField;
            }
            set {
                this.freeze_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint sell_cost {
            get {
                return this.sell_costField;
            }
            set {
                this.sell_costField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float sell_cost_level_rate {
            get {
                return this.sell_cost_level_rateField;
            }
            set {
                this.sell_cost_level_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint catalog_reward {
            get {
                return this.catalog_rewardField;
            }
            set {
                this.catalog_rewardField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort catalog_reward_value {
            get {
                return this.catalog_reward_valueField;
            }
            set {
                this.catalog_reward_valueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name {
            get {
                return this.asset_nameField;
            }
            set {
                this.asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string texture_name {
            get {
                return this.texture_nameField;
            }
            set {
                this.texture_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name {
            get {
                return this.atlas_nameField;
            }
            set {
                this.atlas_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name {
            get {
                return this.icon_nameField;
            }
            set {
                this.icon_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_1 {
            get {
                return this.loopeffect_1Field;
            }
            set {
                this.loopeffect_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_2 {
            get {
                return this.loopeffect_2Field;
            }
            set {
                this.loopeffect_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_3 {
            get {
                return this.loopeffect_3Field;
            }
            set {
                this.loopeffect_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string block_sound {
            get {
                return this.block_soundField;
            }
            set {
                this.block_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string mytheffect {
            get {
                return this.mytheffectField;
            }
            set {
                this.mytheffectField = value;
            }
        }
    }
}
