namespace Schemas {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class quest_t {
        
        private uint quest_codeField;
        
        private byte quest_typeField;
        
        private uint quest_levelField;
        
        private short target_typeField;
        
        private uint target_valueField;
        
        private uint next_questField;
        
        private uint reward_item_1Field;
        
        private uint reward_amount_1Field;
        
        private uint reward_item_2Field;
        
        private bool reward_item_2FieldSpecified;
        
        private uint reward_amount_2Field;
        
        private bool reward_amount_2FieldSpecified;
        
        private short shortcutField;
        
        private bool shortcutFieldSpecified;

        public quest_t() {
        }

		/// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint quest_code {
            get {
                return this.quest_codeField;
            }
            set {
                this.quest_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte quest_type {
            get {
                return this.quest_typeField;
            }
            set {
                this.quest_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint quest_level {
            get {
                return this.quest_levelField;
            }
            set {
                this.quest_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public short target_type {
            get {
                return this.target_typeField;
            }
            set {
                this.target_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint target_value {
            get {
                return this.target_valueField;
            }
            set {
                this.target_valueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint next_quest {
            get {
                return this.next_questField;
            }
            set {
                this.next_questField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_item_1 {
            get {
                return this.reward_item_1Field;
            }
            set {
                this.reward_item_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_amount_1 {
            get {
                return this.reward_amount_1Field;
            }
            set {
                this.reward_amount_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_item_2 {
            get {
                return this.reward_item_2Field;
            }
            set {
                this.reward_item_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reward_item_2Specified {
            get {
                return this.reward_item_2FieldSpecified;
            }
            set {
                this.reward_item_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_amount_2 {
            get {
                return this.reward_amount_2Field;
            }
            set {
                this.reward_amount_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reward_amount_2Specified {
            get {
                return this.reward_amount_2FieldSpecified;
            }
            set {
                this.reward_amount_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public short shortcut {
            get {
                return this.shortcutField;
            }
            set {
                this.shortcutField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool shortcutSpecified {
            get {
                return this.shortcutFieldSpecified;
            }
            set {
                this.shortcutFieldSpecified = value;
            }
        }
    }
}
