namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class equip_option_t {
        
        private uint equip_option_codeField;
        
        private string buff_codeField;
        
        private ushort effect_typeField;
        
        private byte equip_option_gradeField;
        
        private bool equip_option_gradeFieldSpecified;
        
        private byte attack_point_typeField;
        
        private float battlepower_multiplicationField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint equip_option_code {
            get {
                return this.equip_option_codeField;
            }
            set {
                this.equip_option_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string buff_code {
            get {
                return this.buff_codeField;
            }
            set {
                this.buff_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort effect_type {
            get {
                return this.effect_typeField;
            }
            set {
                this.effect_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte equip_option_grade {
            get {
                return this.equip_option_gradeField;
            }
            set {
                this.equip_option_gradeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool equip_option_gradeSpecified {
            get {
                return this.equip_option_gradeFieldSpecified;
            }
            set {
                this.equip_option_gradeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte attack_point_type {
            get {
                return this.attack_point_typeField;
            }
            set {
                this.attack_point_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float battlepower_multiplication {
            get {
                return this.battlepower_multiplicationField;
            }
            set {
                this.battlepower_multiplicationField = value;
            }
        }
    }
}
