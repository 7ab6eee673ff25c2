namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class attendance_reward_group_t {
        
        private uint attendance_reward_group_codeField;
        
        private uint group_indexField;
        
        private byte attendance_days_typeField;
        
        private byte total_daysField;
        
        private string bg_image_nameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attendance_reward_group_code {
            get {
                return this.attendance_reward_group_codeField;
            }
            set {
                this.attendance_reward_group_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint group_index {
            get {
                return this.group_indexField;
            }
            set {
                this.group_indexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte attendance_days_type {
            get {
                return this.attendance_days_typeField;
            }
            set {
                this.attendance_days_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte total_days {
            get {
                return this.total_daysField;
            }
            set {
                this.total_daysField = value;
            }
        }
        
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
