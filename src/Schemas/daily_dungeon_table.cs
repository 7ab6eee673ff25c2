namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class daily_dungeon_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("daily_dungeon_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public daily_dungeon_t[] daily_dungeon_template;
    }
}
