namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class error_t {
        
        private uint error_typeField;

        private string error_nameField;
        
        private byte postprocess_typeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint error_type {
            get {
                return this.error_typeField;
            }
            set {
                this.error_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string error_name {
            get {
                return this.error_nameField;
            }
            set {
                this.error_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte postprocess_type {
            get {
                return this.postprocess_typeField;
            }
            set {
                this.postprocess_typeField = value;
            }
        }
    }
}
