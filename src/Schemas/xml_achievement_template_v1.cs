namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class achievement_table {
        
        private achievement_t[] achievement_templateField;

        [System.Xml.Serialization.XmlElementAttribute("achievement_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public achievement_t[] achievement_template {
            get {
                return this.achievement_templateField;
            }
            set {
                this.achievement_templateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class achievement_t {
        
        private uint achievement_codeField;
        
        private byte target_typeField;
        
        private uint check_value1Field;
        
        private uint check_value2Field;
        
        private byte stat_typeField;
        
        private uint stat_valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint achievement_code {
            get {
                return this.achievement_codeField;
            }
            set {
                this.achievement_codeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte target_type {
            get {
                return this.target_typeField;
            }
            set {
                this.target_typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint check_value1 {
            get {
                return this.check_value1Field;
            }
            set {
                this.check_value1Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint check_value2 {
            get {
                return this.check_value2Field;
            }
            set {
                this.check_value2Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte stat_type {
            get {
                return this.stat_typeField;
            }
            set {
                this.stat_typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stat_value {
            get {
                return this.stat_valueField;
            }
            set {
                this.stat_valueField = value;
            }
        }
    }
}
