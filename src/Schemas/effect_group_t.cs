namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class effect_group_t {
        
        private uint effect_group_codeField;
        
        private string buff_code_1Field;
        
        private string buff_code_2Field;
        
        private string buff_code_3Field;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint effect_group_code {
            get {
                return this.effect_group_codeField;
            }
            set {
                this.effect_group_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string buff_code_1 {
            get {
                return this.buff_code_1Field;
            }
            set {
                this.buff_code_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string buff_code_2 {
            get {
                return this.buff_code_2Field;
            }
            set {
                this.buff_code_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string buff_code_3 {
            get {
                return this.buff_code_3Field;
            }
            set {
                this.buff_code_3Field = value;
            }
        }
    }
}
