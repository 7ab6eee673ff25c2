namespace Schemas {
    using System.Xml.Serialization;
    
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class pvp_reward_t {

		private uint pvp_reward_codeField;

		private uint leagueField;

		private uint indexField;

		private uint typeField;

		private uint start_rankField;

		private uint start_rank_typeField;

		private uint end_rankField;

		private uint end_rank_typeField;

		private uint item_code_1Field;

		private uint item_count_1Field;

		private uint item_code_2Field;

		private bool item_code_2FieldSpecified;

		private uint item_count_2Field;

		private bool item_count_2FieldSpecified;

		private uint item_code_3Field;

		private bool item_code_3FieldSpecified;

		private uint item_count_3Field;

		private bool item_count_3FieldSpecified;

		private uint item_code_4Field;

		private bool item_code_4FieldSpecified;

		private uint item_count_4Field;

		private bool item_count_4FieldSpecified;

		public pvp_reward_t() {
		}

		/// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint pvp_reward_code {
            get {
                return this.pvp_reward_codeField;
            }
            set {
                this.pvp_reward_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint league {
            get {
                return this.leagueField;
            }
            set {
                this.leagueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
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
        public uint item_code_1 {
            get {
                return this.item_code_1Field;
            }
            set {
                this.item_code_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count_1 {
            get {
                return this.item_count_1Field;
            }
            set {
                this.item_count_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_code_2 {
            get {
                return this.item_code_2Field;
            }
            set {
                this.item_code_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_code_2Specified {
            get {
                return this.item_code_2FieldSpecified;
            }
            set {
                this.item_code_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count_2 {
            get {
                return this.item_count_2Field;
            }
            set {
                this.item_count_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_count_2Specified {
            get {
                return this.item_count_2FieldSpecified;
            }
            set {
                this.item_count_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_code_3 {
            get {
                return this.item_code_3Field;
            }
            set {
                this.item_code_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_code_3Specified {
            get {
                return this.item_code_3FieldSpecified;
            }
            set {
                this.item_code_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count_3 {
            get {
                return this.item_count_3Field;
            }
            set {
                this.item_count_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_count_3Specified {
            get {
                return this.item_count_3FieldSpecified;
            }
            set {
                this.item_count_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_code_4 {
            get {
                return this.item_code_4Field;
            }
            set {
                this.item_code_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_code_4Specified {
            get {
                return this.item_code_4FieldSpecified;
            }
            set {
                this.item_code_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count_4 {
            get {
                return this.item_count_4Field;
            }
            set {
                this.item_count_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_count_4Specified {
            get {
                return this.item_count_4FieldSpecified;
            }
            set {
                this.item_count_4FieldSpecified = value;
            }
        }
    }
}
