namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class totalwar_bot_supporter_t {
        private uint totalwar_bot_supporter_codeField;
        private uint npc_group_indexField;
        private uint npc_gradeField;
        private uint npc_levelField;
        private uint main_weapon_codeField;
        private bool main_weapon_codeFieldSpecified;
        private uint main_weapon_levelField;
        private bool main_weapon_levelFieldSpecified;
        private uint sub_weapon_codeField;
        private bool sub_weapon_codeFieldSpecified;
        private uint sub_weapon_levelField;
        private bool sub_weapon_levelFieldSpecified;
        private uint helmet_codeField;
        private bool helmet_codeFieldSpecified;
        private uint helmet_levelField;
        private bool helmet_levelFieldSpecified;
        private uint armor_codeField;
        private bool armor_codeFieldSpecified;
        private uint armor_levelField;
        private bool armor_levelFieldSpecified;
        private uint glove_codeField;
        private bool glove_codeFieldSpecified;
        private uint glove_levelField;
        private bool glove_levelFieldSpecified;
        private uint shoes_codeField;
        private bool shoes_codeFieldSpecified;
        private uint shoes_levelField;
        private bool shoes_levelFieldSpecified;
        private uint earring_codeField;
        private bool earring_codeFieldSpecified;
        private uint earring_levelField;
        private bool earring_levelFieldSpecified;
        private uint necklace_codeField;
        private bool necklace_codeFieldSpecified;
        private uint necklace_levelField;
        private bool necklace_levelFieldSpecified;
        private uint leftring_codeField;
        private bool leftring_codeFieldSpecified;
        private uint leftring_levelField;
        private bool leftring_levelFieldSpecified;
        private uint rightring_codeField;
        private bool rightring_codeFieldSpecified;
        private uint rightring_levelField;
        private bool rightring_levelFieldSpecified;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public totalwar_bot_supporter_t() {
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint totalwar_bot_supporter_code {
            get {
                return this.totalwar_bot_supporter_codeField;
            }
            set {
                this.totalwar_bot_supporter_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_group_index {
            get {
                return this.npc_group_indexField;
            }
            set {
                this.npc_group_indexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_grade {
            get {
                return this.npc_gradeField;
            }
            set {
                this.npc_gradeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_level {
            get {
                return this.npc_levelField;
            }
            set {
                this.npc_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint main_weapon_code {
            get {
                return this.main_weapon_codeField;
            }
            set {
                this.main_weapon_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool main_weapon_codeSpecified {
            get {
                return this.main_weapon_codeFieldSpecified;
            }
            set {
                this.main_weapon_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint main_weapon_level {
            get {
                return this.main_weapon_levelField;
            }
            set {
                this.main_weapon_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool main_weapon_levelSpecified {
            get {
                return this.main_weapon_levelFieldSpecified;
            }
            set {
                this.main_weapon_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint sub_weapon_code {
            get {
                return this.sub_weapon_codeField;
            }
            set {
                this.sub_weapon_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sub_weapon_codeSpecified {
            get {
                return this.sub_weapon_codeFieldSpecified;
            }
            set {
                this.sub_weapon_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint sub_weapon_level {
            get {
                return this.sub_weapon_levelField;
            }
            set {
                this.sub_weapon_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sub_weapon_levelSpecified {
            get {
                return this.sub_weapon_levelFieldSpecified;
            }
            set {
                this.sub_weapon_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint helmet_code {
            get {
                return this.helmet_codeField;
            }
            set {
                this.helmet_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool helmet_codeSpecified {
            get {
                return this.helmet_codeFieldSpecified;
            }
            set {
                this.helmet_codeFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint helmet_level {
            get {
                return this.helmet_levelField;
            }
            set {
                this.helmet_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool helmet_levelSpecified {
            get {
                return this.helmet_levelFieldSpecified;
            }
            set {
                this.helmet_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint armor_code {
            get {
                return this.armor_codeField;
            }
            set {
                this.armor_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool armor_codeSpecified {
            get {
                return this.armor_codeFieldSpecified;
            }
            set {
                this.armor_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint armor_level {
            get {
                return this.armor_levelField;
            }
            set {
                this.armor_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool armor_levelSpecified {
            get {
                return this.armor_levelFieldSpecified;
            }
            set {
                this.armor_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint glove_code {
            get {
                return this.glove_codeField;
            }
            set {
                this.glove_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool glove_codeSpecified {
            get {
                return this.glove_codeFieldSpecified;
            }
            set {
                this.glove_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint glove_level {
            get {
                return this.glove_levelField;
            }
            set {
                this.glove_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool glove_levelSpecified {
            get {
                return this.glove_levelFieldSpecified;
            }
            set {
                this.glove_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shoes_code {
            get {
                return this.shoes_codeField;
            }
            set {
                this.shoes_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool shoes_codeSpecified {
            get {
                return this.shoes_codeFieldSpecified;
            }
            set {
                this.shoes_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shoes_level {
            get {
                return this.shoes_levelField;
            }
            set {
                this.shoes_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool shoes_levelSpecified {
            get {
                return this.shoes_levelFieldSpecified;
            }
            set {
                this.shoes_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint earring_code {
            get {
                return this.earring_codeField;
            }
            set {
                this.earring_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool earring_codeSpecified {
            get {
                return this.earring_codeFieldSpecified;
            }
            set {
                this.earring_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint earring_level {
            get {
                return this.earring_levelField;
            }
            set {
                this.earring_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool earring_levelSpecified {
            get {
                return this.earring_levelFieldSpecified;
            }
            set {
                this.earring_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint necklace_code {
            get {
                return this.necklace_codeField;
            }
            set {
                this.necklace_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool necklace_codeSpecified {
            get {
                return this.necklace_codeFieldSpecified;
            }
            set {
                this.necklace_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint necklace_level {
            get {
                return this.necklace_levelField;
            }
            set {
                this.necklace_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool necklace_levelSpecified {
            get {
                return this.necklace_levelFieldSpecified;
            }
            set {
                this.necklace_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint leftring_code {
            get {
                return this.leftring_codeField;
            }
            set {
                this.leftring_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool leftring_codeSpecified {
            get {
                return this.leftring_codeFieldSpecified;
            }
            set {
                this.leftring_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint leftring_level {
            get {
                return this.leftring_levelField;
            }
            set {
                this.leftring_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool leftring_levelSpecified {
            get {
                return this.leftring_levelFieldSpecified;
            }
            set {
                this.leftring_levelFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint rightring_code {
            get {
                return this.rightring_codeField;
            }
            set {
                this.rightring_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rightring_codeSpecified {
            get {
                return this.rightring_codeFieldSpecified;
            }
            set {
                this.rightring_codeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint rightring_level {
            get {
                return this.rightring_levelField;
            }
            set {
                this.rightring_levelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rightring_levelSpecified {
            get {
                return this.rightring_levelFieldSpecified;
            }
            set {
                this.rightring_levelFieldSpecified = value;
            }
        }
    }
}
