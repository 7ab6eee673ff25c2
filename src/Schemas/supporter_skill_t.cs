namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class supporter_skill_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint skill_level;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint success_prob;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint value;
    }
}
