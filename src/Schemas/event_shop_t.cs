namespace Schemas
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute]
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class event_shop_t
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_shopitem_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_group_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_slot;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_target_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_amount;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint payment_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shopitem_price;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint buy_count;
    }
}
