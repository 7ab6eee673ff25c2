namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class totalwar_bot_group_table {
        
        private totalwar_bot_group_t[] totalwar_bot_group_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("totalwar_bot_group_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public totalwar_bot_group_t[] totalwar_bot_group_template {
            get {
                return this.totalwar_bot_group_templateField;
            }
            set {
                this.totalwar_bot_group_templateField = value;
            }
        }
    }
}
