namespace Schemas {
    using System.Xml.Serialization;
    
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class quest_table {
        
        private quest_t[] quest_templateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("quest_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public quest_t[] quest_template {
            get {
                return this.quest_templateField;
            }
            set {
                this.quest_templateField = value;
            }
        }

        public quest_table() {
        }
    }
}
