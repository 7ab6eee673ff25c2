namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class asset_table {
        
        private asset_t[] asset_templateField;

        [System.Xml.Serialization.XmlElementAttribute("asset_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public asset_t[] asset_template {
            get {
                return this.asset_templateField;
            }
            set {
                this.asset_templateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class asset_t {
        
        private byte asset_typeField;
        
        private string asset_nameField;
        
        private byte preload_amountField;
        
        private byte chunk_sizeField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte asset_type {
            get {
                return this.asset_typeField;
            }
            set {
                this.asset_typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name {
            get {
                return this.asset_nameField;
            }
            set {
                this.asset_nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte preload_amount {
            get {
                return this.preload_amountField;
            }
            set {
                this.preload_amountField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte chunk_size {
            get {
                return this.chunk_sizeField;
            }
            set {
                this.chunk_sizeField = value;
            }
        }
    }
}
