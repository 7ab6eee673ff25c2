namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class raid_rank_reward_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("raid_rank_reward_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public raid_rank_reward_t[] raid_rank_reward_template;
    }
}
