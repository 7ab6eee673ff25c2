namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class effect_script_t {
        
        private string effect_script_codeField;
        
        private ushort effect_typeField;
        
        private float effect_value_1Field;
        
        private bool effect_value_1FieldSpecified;
        
        private float effect_value_2Field;
        
        private bool effect_value_2FieldSpecified;
        
        private float effect_value_3Field;
        
        private bool effect_value_3FieldSpecified;
        
        private float effect_value_4Field;
        
        private bool effect_value_4FieldSpecified;
        
        private string effect_string_1Field;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_script_code {
            get {
                return this.effect_script_codeField;
            }
            set {
                this.effect_script_codeField = value;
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
        public float effect_value_1 {
            get {
                return this.effect_value_1Field;
            }
            set {
                this.effect_value_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool effect_value_1Specified {
            get {
                return this.effect_value_1FieldSpecified;
            }
            set {
                this.effect_value_1FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float effect_value_2 {
            get {
                return this.effect_value_2Field;
            }
            set {
                this.effect_value_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool effect_value_2Specified {
            get {
                return this.effect_value_2FieldSpecified;
            }
            set {
                this.effect_value_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float effect_value_3 {
            get {
                return this.effect_value_3Field;
            }
            set {
                this.effect_value_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool effect_value_3Specified {
            get {
                return this.effect_value_3FieldSpecified;
            }
            set {
                this.effect_value_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float effect_value_4 {
            get {
                return this.effect_value_4Field;
            }
            set {
                this.effect_value_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool effect_value_4Specified {
            get {
                return this.effect_value_4FieldSpecified;
            }
            set {
                this.effect_value_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_string_1 {
            get {
                return this.effect_string_1Field;
            }
            set {
                this.effect_string_1Field = value;
            }
        }
    }
}
