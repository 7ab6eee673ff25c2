namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class pvp_reward_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("pvp_reward_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pvp_reward_t[] pvp_reward_template;
    }
}
