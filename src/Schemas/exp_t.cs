namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class exp_t {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort level;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong min_exp;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ulong max_exp;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort max_fatigue;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort equipment_levelup_cost;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort gear_myth_material1_count;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort gear_myth_material2_count;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gear_myth_gold;
    }
}
