namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class dialog_event_reward_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dialog_event_reward_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public dialog_event_reward_t[] dialog_event_reward_template;
    }
}
