namespace Schemas
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute]
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class fish_t
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint fish_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint grade;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_mesh_name;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name_small;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name_small;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sound_name;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float sound_delay_time;
    }
}
