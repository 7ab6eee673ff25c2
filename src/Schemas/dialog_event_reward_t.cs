namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class dialog_event_reward_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint dialog_event_reward_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint group;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte order;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte job_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte job_sub;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count;
    }
}
