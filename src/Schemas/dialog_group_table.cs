namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class dialog_group_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dialog_group_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public dialog_group_t[] dialog_group_template;
    }
}
