namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class guild_totalwar_compete_reward_t {
        
        private uint reward_codeField;
        
        private uint rank_minField;
        
        private uint rank_maxField;
        
        private bool rank_maxFieldSpecified;
        
        private uint reward1_typeField;
        
        private uint reward1_amountField;
        
        private uint reward2_typeField;
        
        private uint reward2_amountField;
        
        private uint reward3_typeField;
        
        private bool reward3_typeFieldSpecified;
        
        private uint reward3_amountField;
        
        private bool reward3_amountFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_code {
            get {
                return this.reward_codeField;
            }
            set {
                this.reward_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint rank_min {
            get {
                return this.rank_minField;
            }
            set {
                this.rank_minField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint rank_max {
            get {
                return this.rank_maxField;
            }
            set {
                this.rank_maxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rank_maxSpecified {
            get {
                return this.rank_maxFieldSpecified;
            }
            set {
                this.rank_maxFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward1_type {
            get {
                return this.reward1_typeField;
            }
            set {
                this.reward1_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward1_amount {
            get {
                return this.reward1_amountField;
            }
            set {
                this.reward1_amountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward2_type {
            get {
                return this.reward2_typeField;
            }
            set {
                this.reward2_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward2_amount {
            get {
                return this.reward2_amountField;
            }
            set {
                this.reward2_amountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward3_type {
            get {
                return this.reward3_typeField;
            }
            set {
                this.reward3_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reward3_typeSpecified {
            get {
                return this.reward3_typeFieldSpecified;
            }
            set {
                this.reward3_typeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward3_amount {
            get {
                return this.reward3_amountField;
            }
            set {
                this.reward3_amountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reward3_amountSpecified {
            get {
                return this.reward3_amountFieldSpecified;
            }
            set {
                this.reward3_amountFieldSpecified = value;
            }
        }
    }
}
