namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class sales_popup_table {
        
        private sales_popup_t[] sales_popup_templateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("sales_popup_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public sales_popup_t[] sales_popup_template {
            get {
                return this.sales_popup_templateField;
            }
            set {
                this.sales_popup_templateField = value;
            }
        }
    }
}
