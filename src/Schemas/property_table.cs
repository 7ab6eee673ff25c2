namespace Schemas {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class property_table {
        
        private property_t[] property_templateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("property_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public property_t[] property_template {
            get {
                return this.property_templateField;
            }
            set {
                this.property_templateField = value;
            }
        }

        public property_table() {
        }
    }
}
