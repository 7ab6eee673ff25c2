namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class reward_table {
        
        private reward_t[] reward_templateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("reward_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public reward_t[] reward_template {
            get {
                return this.reward_templateField;
            }
            set {
                this.reward_templateField = value;
            }
        }
    }
}
