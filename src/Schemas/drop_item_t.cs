namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class drop_item_t {
        
        private uint drop_item_codeField;
        
        private uint reward_item_codeField;
        
        private string asset_nameField;
        
        private string drop_soundField;
        
        private string take_soundField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint drop_item_code {
            get {
                return this.drop_item_codeField;
            }
            set {
                this.drop_item_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_item_code {
            get {
                return this.reward_item_codeField;
            }
            set {
                this.reward_item_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name {
            get {
                return this.asset_nameField;
            }
            set {
                this.asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string drop_sound {
            get {
                return this.drop_soundField;
            }
            set {
                this.drop_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string take_sound {
            get {
                return this.take_soundField;
            }
            set {
                this.take_soundField = value;
            }
        }
    }
}
