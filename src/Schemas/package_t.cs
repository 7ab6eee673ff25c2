namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class package_t {
        
        private uint package_codeField;
        
        private uint package_groupField;
        
        private uint package_item_codeField;
        
        private uint package_item_countField;
        
        private uint receive_typeField;
        
        private uint bundle_typeField;
        
        private bool bundle_typeFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint package_code {
            get {
                return this.package_codeField;
            }
            set {
                this.package_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint package_group {
            get {
                return this.package_groupField;
            }
            set {
                this.package_groupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint package_item_code {
            get {
                return this.package_item_codeField;
            }
            set {
                this.package_item_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint package_item_count {
            get {
                return this.package_item_countField;
            }
            set {
                this.package_item_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint receive_type {
            get {
                return this.receive_typeField;
            }
            set {
                this.receive_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint bundle_type {
            get {
                return this.bundle_typeField;
            }
            set {
                this.bundle_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bundle_typeSpecified {
            get {
                return this.bundle_typeFieldSpecified;
            }
            set {
                this.bundle_typeFieldSpecified = value;
            }
        }
    }
}
