namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class totalwar_bot_supporter_table {
        
        private totalwar_bot_supporter_t[] totalwar_bot_supporter_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("totalwar_bot_supporter_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public totalwar_bot_supporter_t[] totalwar_bot_supporter_template {
            get {
                return this.totalwar_bot_supporter_templateField;
            }
            set {
                this.totalwar_bot_supporter_templateField = value;
            }
        }
    }
}
