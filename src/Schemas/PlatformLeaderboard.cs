namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class platform_leaderboard_table {
        
        [System.Xml.Serialization.XmlElementAttribute("platform_leaderboard_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public platform_leaderboard_t[] platform_leaderboard_template;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class platform_leaderboard_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint leaderboard_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte leaderboard_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code_433;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code_433;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code_tw;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code_tw;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aos_code_sg;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ios_code_sg;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class playerstat_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int sp_min;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int sp_max;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pap_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pap_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pap_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pcri_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pcri_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pcri_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int maxhp_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int maxhp_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int maxhp_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int map_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int map_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int map_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mcri_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mcri_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int mcri_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float maxcp_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float maxcp_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float maxcp_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float resistcri_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float resistcri_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float resistcri_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float resist_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float resist_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float resist_yintercept;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float drop_base;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float drop_slope;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float drop_yintercept;
    }
}
