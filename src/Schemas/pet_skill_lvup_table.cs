namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class pet_skill_lvup_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("pet_skill_lvup_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pet_skill_lvup_t[] pet_skill_lvup_template;
    }
}
