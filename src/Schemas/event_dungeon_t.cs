namespace Schemas
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute]
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class event_dungeon_t
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_dungeon_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint scene_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint evnet_group_code;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint level_recommend;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dungeon_atlas;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dungeon_sprite;
    }
}
