namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class equip_enhance_t {
        
        private uint indexField;
        
        private float addition_rateField;
        
        private uint addition_baseField;
        
        private float shard_baseField;
        
        private float gold_base_normalField;
        
        private float gold_base_masterpieceField;
        
        private float gold_base_artifactField;
        
        private float gold_base_legendField;
        
        private float gold_base_mythicField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float addition_rate {
            get {
                return this.addition_rateField;
            }
            set {
                this.addition_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint addition_base {
            get {
                return this.addition_baseField;
            }
            set {
                this.addition_baseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float shard_base {
            get {
                return this.shard_baseField;
            }
            set {
                this.shard_baseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_base_normal {
            get {
                return this.gold_base_normalField;
            }
            set {
                this.gold_base_normalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_base_masterpiece {
            get {
                return this.gold_base_masterpieceField;
            }
            set {
                this.gold_base_masterpieceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_base_artifact {
            get {
                return this.gold_base_artifactField;
            }
            set {
                this.gold_base_artifactField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_base_legend {
            get {
                return this.gold_base_legendField;
            }
            set {
                this.gold_base_legendField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_base_mythic {
            get {
                return this.gold_base_mythicField;
            }
            set {
                this.gold_base_mythicField = value;
            }
        }
    }
}
