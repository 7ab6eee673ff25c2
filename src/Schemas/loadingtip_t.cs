namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class loadingtip_t {
        
        private uint loadingtip_codeField;
        
        private float rateField;
        
        private string textureField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint loadingtip_code {
            get {
                return this.loadingtip_codeField;
            }
            set {
                this.loadingtip_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float rate {
            get {
                return this.rateField;
            }
            set {
                this.rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string texture {
            get {
                return this.textureField;
            }
            set {
                this.textureField = value;
            }
        }
    }
}
