namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class equip_selection_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("equip_selection_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public equip_selection_t[] equip_selection_template;
    }
}
