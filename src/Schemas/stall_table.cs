namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class stall_table {
        
        private stall_t[] stall_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("stall_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public stall_t[] stall_template {
            get {
                return this.stall_templateField;
            }
            set {
                this.stall_templateField = value;
            }
        }
    }
}
