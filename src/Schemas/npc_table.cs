namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class npc_table {
        
        private npc_t[] npc_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("npc_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public npc_t[] npc_template {
            get {
                return this.npc_templateField;
            }
            set {
                this.npc_templateField = value;
            }
        }
    }
}
