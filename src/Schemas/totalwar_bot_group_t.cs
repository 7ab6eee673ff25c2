namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class totalwar_bot_group_t {
        
        private uint totalwar_bot_group_codeField;
        
        private byte bot_group_difficultyField;
        
        private uint bot_group_indexField;
        
        private byte bot_teamField;
        
        private uint team_supporter_1Field;
        
        private uint team_supporter_2Field;
        
        private uint team_supporter_3Field;
        
        private uint team_supporter_4Field;
        
        private uint team_supporter_5Field;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint totalwar_bot_group_code {
            get {
                return this.totalwar_bot_group_codeField;
            }
            set {
                this.totalwar_bot_group_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte bot_group_difficulty {
            get {
                return this.bot_group_difficultyField;
            }
            set {
                this.bot_group_difficultyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint bot_group_index {
            get {
                return this.bot_group_indexField;
            }
            set {
                this.bot_group_indexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte bot_team {
            get {
                return this.bot_teamField;
            }
            set {
                this.bot_teamField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint team_supporter_1 {
            get {
                return this.team_supporter_1Field;
            }
            set {
                this.team_supporter_1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint team_supporter_2 {
            get {
                return this.team_supporter_2Field;
            }
            set {
                this.team_supporter_2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint team_supporter_3 {
            get {
                return this.team_supporter_3Field;
            }
            set {
                this.team_supporter_3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint team_supporter_4 {
            get {
                return this.team_supporter_4Field;
            }
            set {
                this.team_supporter_4Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint team_supporter_5 {
            get {
                return this.team_supporter_5Field;
            }
            set {
                this.team_supporter_5Field = value;
            }
        }
    }
}
