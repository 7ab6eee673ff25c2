namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class costume_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint costume_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte job_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string option_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string option_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string option_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint upgrade_payment_method_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint upgrade_cost_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint upgrade_payment_method_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint upgrade_cost_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte wear_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string texture_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_3;
    }
}
