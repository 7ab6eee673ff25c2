namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class consumable_item_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint consumable_item_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint max_stack_count;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte cooldown_time;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sound_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte full_inventory_check;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool full_inventory_checkSpecified;
    }
}
