namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class equip_selection_t {
        
        private uint equip_selection_codeField;
        
        private uint group_idField;
        
        private sbyte equip_typeField;
        
        private uint reward_idField;
        
        private string atlas_nameField;
        
        private string icon_nameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint equip_selection_code {
            get {
                return this.equip_selection_codeField;
            }
            set {
                this.equip_selection_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint group_id {
            get {
                return this.group_idField;
            }
            set {
                this.group_idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte equip_type {
            get {
                return this.equip_typeField;
            }
            set {
                this.equip_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_id {
            get {
                return this.reward_idField;
            }
            set {
                this.reward_idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name {
            get {
                return this.atlas_nameField;
            }
            set {
                this.atlas_nameField = value;
            }
        }
        
        /// <remarks/>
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
