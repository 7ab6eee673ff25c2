namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class relationship_table {
        
        private relationship_t[] relationship_templateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("relationship_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public relationship_t[] relationship_template {
            get {
                return this.relationship_templateField;
            }
            set {
                this.relationship_templateField = value;
            }
        }
    }
}
