namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class breakable_entity_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint breakable_entity_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint drop_item_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float drop_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string drop_count;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float drop_magnification;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string break_effect_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string broken_sound;
    }
}
