namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class pet_movement_table {
        
        private pet_movement_t[] pet_movement_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("pet_movement_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pet_movement_t[] pet_movement_template {
            get {
                return this.pet_movement_templateField;
            }
            set {
                this.pet_movement_templateField = value;
            }
        }
    }
}
