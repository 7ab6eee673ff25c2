namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class loadingtip_table {
        
        private loadingtip_t[] loadingtip_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("loadingtip_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public loadingtip_t[] loadingtip_template {
            get {
                return this.loadingtip_templateField;
            }
            set {
                this.loadingtip_templateField = value;
            }
        }
    }
}
