namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class myth_option_enhance_table {
        
        private myth_option_enhance_t[] myth_option_enhance_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("myth_option_enhance_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public myth_option_enhance_t[] myth_option_enhance_template {
            get {
                return this.myth_option_enhance_templateField;
            }
            set {
                this.myth_option_enhance_templateField = value;
            }
        }
    }
}
