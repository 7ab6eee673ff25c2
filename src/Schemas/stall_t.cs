namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class stall_t {
        
        private uint stall_codeField;
        
        private string position_offsetField;
        
        private string asset_nameField;
        
        private string texture_nameField;
        
        private string atlas_nameField;
        
        private string icon_nameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stall_code {
            get {
                return this.stall_codeField;
            }
            set {
                this.stall_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string position_offset {
            get {
                return this.position_offsetField;
            }
            set {
                this.position_offsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name {
            get {
                return this.asset_nameField;
            }
            set {
                this.asset_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string texture_name {
            get {
                return this.texture_nameField;
            }
            set {
                this.texture_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name {
            get {
                return this.atlas_nameField;
            }
            set {
                this.atlas_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name {
            get {
                return this.icon_nameField;
            }
            set {
                this.icon_nameField = value;
            }
        }
    }
}
