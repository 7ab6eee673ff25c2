namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class event_dungeon_reward_group_t {
        
        private uint event_dungeon_codeField;
        
        private uint event_payment_codeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_dungeon_code {
            get {
                return this.event_dungeon_codeField;
            }
            set {
                this.event_dungeon_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint event_payment_code {
            get {
                return this.event_payment_codeField;
            }
            set {
                this.event_payment_codeField = value;
            }
        }
    }
}
