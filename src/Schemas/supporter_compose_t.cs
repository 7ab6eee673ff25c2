namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class supporter_compose_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int need_supporter_card;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int need_summons_stone;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int need_attribute;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int price_for_one_card;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int reward_group;
    }
}
