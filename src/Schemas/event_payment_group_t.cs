namespace Schemas
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute]
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class event_payment_group_t
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_group_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_payment_code1;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool event_payment_code1Specified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_payment_code2;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool event_payment_code2Specified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_payment_code3;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool event_payment_code3Specified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_payment_code4;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool event_payment_code4Specified;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_payment_code5;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool event_payment_code5Specified;
    }
}
