namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class avatar_battlepower_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float grade_multiplication;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float enhance_multiplication;
    }
}
