namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class passive_skill_t {
        
        private uint skill_codeField;
        
        private byte target_typeField;
        
        private float aoe_radiusField;
        
        private string buff_codeField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint skill_code {
            get {
                return this.skill_codeField;
            }
            set {
                this.skill_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte target_type {
            get {
                return this.target_typeField;
            }
            set {
                this.target_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float aoe_radius {
            get {
                return this.aoe_radiusField;
            }
            set {
                this.aoe_radiusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string buff_code {
            get {
                return this.buff_codeField;
            }
            set {
                this.buff_codeField = value;
            }
        }
    }
}
