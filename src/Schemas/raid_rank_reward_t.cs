namespace Schemas {
    using System.Xml.Serialization;
    
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class raid_rank_reward_t {
        
        private uint raid_rank_reward_codeField;
        
        private uint start_rankField;
        
        private uint start_rank_typeField;
        
        private uint end_rankField;
        
        private uint end_rank_typeField;
        
        private uint coin_countField;

        public raid_rank_reward_t() {
        }

		/// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint raid_rank_reward_code {
            get {
                return this.raid_rank_reward_codeField;
            }
            set {
                this.raid_rank_reward_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint start_rank {
            get {
                return this.start_rankField;
            }
            set {
                this.start_rankField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint start_rank_type {
            get {
                return this.start_rank_typeField;
            }
            set {
                this.start_rank_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint end_rank {
            get {
                return this.end_rankField;
            }
            set {
                this.end_rankField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint end_rank_type {
            get {
                return this.end_rank_typeField;
            }
            set {
                this.end_rank_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint coin_count {
            get {
                return this.coin_countField;
            }
            set {
                this.coin_countField = value;
            }
        }
    }
}
