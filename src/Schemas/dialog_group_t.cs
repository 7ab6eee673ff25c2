namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class dialog_group_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_group_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string event_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte display_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool display_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte avatar_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte avatar_position;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte monologue;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint illust_npc_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte illust_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte front_layer_color;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte front_layer_alpha;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte bg_layer_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bg_image_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string voice_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sound_effect_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bg_sound_name;
    }
}
