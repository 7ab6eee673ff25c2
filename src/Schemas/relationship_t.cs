namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class relationship_t {
        
        private uint relationship_codeField;
        
        private byte npc_countField;
        
        private uint npc_group_1Field;
        
        private byte npc_index_1Field;
        
        private uint npc_group_2Field;
        
        private bool npc_group_2FieldSpecified;
        
        private byte npc_index_2Field;
        
        private bool npc_index_2FieldSpecified;
        
        private uint npc_group_3Field;
        
        private bool npc_group_3FieldSpecified;
        
        private byte npc_index_3Field;
        
        private bool npc_index_3FieldSpecified;
        
        private uint npc_group_4Field;
        
        private bool npc_group_4FieldSpecified;
        
        private byte npc_index_4Field;
        
        private bool npc_index_4FieldSpecified;
        
        private uint npc_group_5Field;
        
        private bool npc_group_5FieldSpecified;
        
        private byte npc_index_5Field;
        
        private bool npc_index_5FieldSpecified;
        
        private byte stat_typeField;
        
        private uint stat_valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint relationship_code {
            get {
                return this.relationship_codeField;
            }
            set {
                this.relationship_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_count {
            get {
                return this.npc_countField;
            }
            set {
                this.npc_countField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_group_1 {
            get {
                return this.npc_group_1Field;
            }
            set {
                this.npc_group_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_index_1 {
            get {
                return this.npc_index_1Field;
            }
            set {
                this.npc_index_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_group_2 {
            get {
                return this.npc_group_2Field;
            }
            set {
                this.npc_group_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_group_2Specified {
            get {
                return this.npc_group_2FieldSpecified;
            }
            set {
                this.npc_group_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_index_2 {
            get {
                return this.npc_index_2Field;
            }
            set {
                this.npc_index_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_index_2Specified {
            get {
                return this.npc_index_2FieldSpecified;
            }
            set {
                this.npc_index_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_group_3 {
            get {
                return this.npc_group_3Field;
            }
            set {
                this.npc_group_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_group_3Specified {
            get {
                return this.npc_group_3FieldSpecified;
            }
            set {
                this.npc_group_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_index_3 {
            get {
                return this.npc_index_3Field;
            }
            set {
                this.npc_index_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_index_3Specified {
            get {
                return this.npc_index_3FieldSpecified;
            }
            set {
                this.npc_index_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_group_4 {
            get {
                return this.npc_group_4Field;
            }
            set {
                this.npc_group_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_group_4Specified {
            get {
                return this.npc_group_4FieldSpecified;
            }
            set {
                this.npc_group_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_index_4 {
            get {
                return this.npc_index_4Field;
            }
            set {
                this.npc_index_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_index_4Specified {
            get {
                return this.npc_index_4FieldSpecified;
            }
            set {
                this.npc_index_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_group_5 {
            get {
                return this.npc_group_5Field;
            }
            set {
                this.npc_group_5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_group_5Specified {
            get {
                return this.npc_group_5FieldSpecified;
            }
            set {
                this.npc_group_5FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_index_5 {
            get {
                return this.npc_index_5Field;
            }
            set {
                this.npc_index_5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool npc_index_5Specified {
            get {
                return this.npc_index_5FieldSpecified;
            }
            set {
                this.npc_index_5FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte stat_type {
            get {
                return this.stat_typeField;
            }
            set {
                this.stat_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint stat_value {
            get {
                return this.stat_valueField;
            }
            set {
                this.stat_valueField = value;
            }
        }
    }
}
