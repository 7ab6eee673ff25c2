namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class equipshop_price_t {
        
        private uint levelField;
        
        private uint gold_weaponField;
        
        private uint gold_subweaponField;
        
        private uint gold_gearField;
        
        private uint gold_accessaryField;
        
        private uint shard_weaponField;
        
        private uint shard_subweaponField;
        
        private uint shard_gearField;
        
        private uint shard_accessaryField;
        
        private uint raidcoin_weaponField;
        
        private uint raidcoin_subweaponField;
        
        private uint raidcoin_gearField;
        
        private uint raidcoin_accessaryField;
        
        private uint shard_legend_composeField;
        
        private uint shard_relic_composeField;
        
        private uint shard_master_composeField;
        
        private uint price_legend_composeField;
        
        private uint price_relic_composeField;
        
        private uint price_master_composeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint level {
            get {
                return this.levelField;
            }
            set {
                this.levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_weapon {
            get {
                return this.gold_weaponField;
            }
            set {
                this.gold_weaponField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_subweapon {
            get {
                return this.gold_subweaponField;
            }
            set {
                this.gold_subweaponField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_gear {
            get {
                return this.gold_gearField;
            }
            set {
                this.gold_gearField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_accessary {
            get {
                return this.gold_accessaryField;
            }
            set {
                this.gold_accessaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_weapon {
            get {
                return this.shard_weaponField;
            }
            set {
                this.shard_weaponField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_subweapon {
            get {
                return this.shard_subweaponField;
            }
            set {
                this.shard_subweaponField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_gear {
            get {
                return this.shard_gearField;
            }
            set {
                this.shard_gearField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_accessary {
            get {
                return this.shard_accessaryField;
            }
            set {
                this.shard_accessaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint raidcoin_weapon {
            get {
                return this.raidcoin_weaponField;
            }
            set {
                this.raidcoin_weaponField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint raidcoin_subweapon {
            get {
                return this.raidcoin_subweaponField;
            }
            set {
                this.raidcoin_subweaponField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint raidcoin_gear {
            get {
                return this.raidcoin_gearField;
            }
            set {
                this.raidcoin_gearField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint raidcoin_accessary {
            get {
                return this.raidcoin_accessaryField;
            }
            set {
                this.raidcoin_accessaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_legend_compose {
            get {
                return this.shard_legend_composeField;
            }
            set {
                this.shard_legend_composeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_relic_compose {
            get {
                return this.shard_relic_composeField;
            }
            set {
                this.shard_relic_composeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shard_master_compose {
            get {
                return this.shard_master_composeField;
            }
            set {
                this.shard_master_composeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint price_legend_compose {
            get {
                return this.price_legend_composeField;
            }
            set {
                this.price_legend_composeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint price_relic_compose {
            get {
                return this.price_relic_composeField;
            }
            set {
                this.price_relic_composeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint price_master_compose {
            get {
                return this.price_master_composeField;
            }
            set {
                this.price_master_composeField = value;
            }
        }
    }
}
