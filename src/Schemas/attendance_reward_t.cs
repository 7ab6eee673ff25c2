namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class attendance_reward_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attendance_reward_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint group_index;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte group_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count;
    }
}
