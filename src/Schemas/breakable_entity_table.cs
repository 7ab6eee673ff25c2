namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class breakable_entity_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("breakable_entity_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public breakable_entity_t[] breakable_entity_template;
    }
}
