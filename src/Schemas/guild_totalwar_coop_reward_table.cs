namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class guild_totalwar_coop_reward_table {
        
        private guild_totalwar_coop_reward_t[] guild_totalwar_coop_reward_templateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("guild_totalwar_coop_reward_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public guild_totalwar_coop_reward_t[] guild_totalwar_coop_reward_template {
            get {
                return this.guild_totalwar_coop_reward_templateField;
            }
            set {
                this.guild_totalwar_coop_reward_templateField = value;
            }
        }
    }
}
