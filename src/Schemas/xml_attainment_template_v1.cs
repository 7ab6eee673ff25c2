namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class attainment_table {
        
        private attainment_t[] attainment_templateField;

        [System.Xml.Serialization.XmlElementAttribute("attainment_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public attainment_t[] attainment_template {
            get {
                return this.attainment_templateField;
            }
            set {
                this.attainment_templateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class attainment_t {
        
        private uint package_codeField;
        
        private uint package_typeField;
        
        private uint target_valueField;
        
        private uint reward_codeField;
        
        private uint reward_valueField;
        
        private uint nationField;
        
        private uint difficultField;        
        
        private uint stage_countField;
        
        private string atlas_nameField;
        
        private string icon_nameField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint package_code {
            get {
                return this.package_codeField;
            }
            set {
                this.package_codeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint package_type {
            get {
                return this.package_typeField;
            }
            set {
                this.package_typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint target_value {
            get {
                return this.target_valueField;
            }
            set {
                this.target_valueField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_code {
            get {
                return this.reward_codeField;
            }
            set {
                this.reward_codeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_value {
            get {
                return this.reward_valueField;
            }
            set {
                this.reward_valueField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint nation {
            get {
                return this.nationField;
            }
            set {
                this.nationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint difficult {
            get {
                return this.difficultField;
            }
            set {
                this.difficultField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stage_count {
            get {
                return this.stage_countField;
            }
            set {
                this.stage_countField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name {
            get {
                return this.atlas_nameField;
            }
            set {
                this.atlas_nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name {
            get {
                return this.icon_nameField;
            }
            set {
                this.icon_nameField = value;
            }
        }
    }
}
