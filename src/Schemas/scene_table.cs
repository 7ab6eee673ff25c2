namespace Schemas {


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class scene_table {
        
        private scene_t[] scene_templateField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("scene_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public scene_t[] scene_template {
            get {
                return this.scene_templateField;
            }
            set {
                this.scene_templateField = value;
            }
        }
    }
}
