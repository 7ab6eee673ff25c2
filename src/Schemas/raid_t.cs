namespace Schemas {


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class raid_t {
        
        private uint raid_codeField;
        
        private string button_spriteField;
        
        private string bg_textureField;
        
        private uint level_reommandField;
        
        private uint level_minField;
        
        private uint ticket_countField;
        
        private string scene_codeField;
        
        private uint pointField;
        
        private uint coin_minField;
        
        private string coin_maxField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint raid_code {
            get {
                return this.raid_codeField;
            }
            set {
                this.raid_codeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string button_sprite {
            get {
                return this.button_spriteField;
            }
            set {
                this.button_spriteField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bg_texture {
            get {
                return this.bg_textureField;
            }
            set {
                this.bg_textureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint level_reommand {
            get {
                return this.level_reommandField;
            }
            set {
                this.level_reommandField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint level_min {
            get {
                return this.level_minField;
            }
            set {
                this.level_minField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint ticket_count {
            get {
                return this.ticket_countField;
            }
            set {
                this.ticket_countField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scene_code {
            get {
                return this.scene_codeField;
            }
            set {
                this.scene_codeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint point {
            get {
                return this.pointField;
            }
            set {
                this.pointField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint coin_min {
            get {
                return this.coin_minField;
            }
            set {
                this.coin_minField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string coin_max {
            get {
                return this.coin_maxField;
            }
            set {
                this.coin_maxField = value;
            }
        }
    }
}
