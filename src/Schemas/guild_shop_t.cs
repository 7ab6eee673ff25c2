namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class guild_shop_t {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint guild_shopitem_code;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_slot;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_probability;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_target_index;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_amount;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_price;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_sell_count;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_guild_level;
    }
}
