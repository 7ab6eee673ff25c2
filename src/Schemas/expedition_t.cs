namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class expedition_t {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint expedition_code;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort level;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float event_ratio;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint cost;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint time;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_group;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint clear_exp;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint clear_gold;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float stage_ratio_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float stage_ratio_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float stage_ratio_3;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float prefix_ratio;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float supporter_ratio;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_box_ratio_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_box_ratio_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float gold_box_ratio_3;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float temple_ratio_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float temple_ratio_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float element_essence_ratio;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float material_ratio;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stage_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stage_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stage_3;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint prefix_reward_group;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint supporter_reward_group;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_box_min_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_box_max_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_box_min_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_box_max_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_box_min_3;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold_box_max_3;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint temple_reward_group_1;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint temple_reward_group_2;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint element_essence_reward_group;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint material_reward_group;
    }
}
