namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class avatar_battlepower_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("avatar_battlepower_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public avatar_battlepower_t[] avatar_battlepower_template;
    }
}
