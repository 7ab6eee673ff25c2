namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class subcash_reward_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint subcash_reward_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort target_amount;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort reward_amount;
    }
}
