namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class package_table {
        
        private package_t[] package_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("package_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public package_t[] package_template {
            get {
                return this.package_templateField;
            }
            set {
                this.package_templateField = value;
            }
        }
    }
}
