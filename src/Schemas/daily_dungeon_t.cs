namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class daily_dungeon_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint daily_dungeon_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint scene_code;
    }
}
