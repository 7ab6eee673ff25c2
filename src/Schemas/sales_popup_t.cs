namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class sales_popup_t {
        
        private uint shop_item_codeField;
        
        private uint display_weightField;
        
        private string bg_image_nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shop_item_code {
            get {
                return this.shop_item_codeField;
            }
            set {
                this.shop_item_codeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint display_weight {
            get {
                return this.display_weightField;
            }
            set {
                this.display_weightField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bg_image_name {
            get {
                return this.bg_image_nameField;
            }
            set {
                this.bg_image_nameField = value;
            }
        }
    }
}
