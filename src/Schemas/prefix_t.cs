namespace Schemas {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class prefix_t {
        
        private uint prefix_codeField;
        
        private byte prefix_groupField;
        
        private byte prefix_gradeField;
        
        private string buff_codeField;
        
        private string buff_code_exField;
        
        private float ex_ratioField;
        
        private byte attack_point_typeField;
        
        private float battlepower_multiplicationField;
        
        private string atlas_nameField;
        
        private string sprite_nameField;

        public prefix_t() {
        }

		/// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint prefix_code {
            get {
                return this.prefix_codeField;
            }
            set {
                this.prefix_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte prefix_group {
            get {
                return this.prefix_groupField;
            }
            set {
                this.prefix_groupField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte prefix_grade {
            get {
                return this.prefix_gradeField;
            }
            set {
                this.prefix_gradeField = value;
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
        public string buff_code_ex {
            get {
                return this.buff_code_exField;
            }
            set {
                this.buff_code_exField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float ex_ratio {
            get {
                return this.ex_ratioField;
            }
            set {
                this.ex_ratioField = value;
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
        public string sprite_name {
            get {
                return this.sprite_nameField;
            }
            set {
                this.sprite_nameField = value;
            }
        }
    }
}
