namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class passive_skill_table {
        
        private passive_skill_t[] passive_skill_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("passive_skill_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public passive_skill_t[] passive_skill_template {
            get {
                return this.passive_skill_templateField;
            }
            set {
                this.passive_skill_templateField = value;
            }
        }
    }
}
