namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class platform_achievement_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint achievement_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte target_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint check_value;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code_433;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code_433;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code_tw;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code_tw;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code_sg;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code_sg;
    }
}
