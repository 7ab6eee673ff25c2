namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class myth_option_enhance_t {
        
        private uint info_idField;
        
        private uint info_enhance_lvField;
        
        private uint info_enhance_rateField;
        
        private uint info_added_rateField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint info_id {
            get {
                return this.info_idField;
            }
            set {
                this.info_idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint info_enhance_lv {
            get {
                return this.info_enhance_lvField;
            }
            set {
                this.info_enhance_lvField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint info_enhance_rate {
            get {
                return this.info_enhance_rateField;
            }
            set {
                this.info_enhance_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint info_added_rate {
            get {
                return this.info_added_rateField;
            }
            set {
                this.info_added_rateField = value;
            }
        }
    }
}
