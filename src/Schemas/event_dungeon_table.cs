namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class event_dungeon_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("event_dungeon_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public event_dungeon_t[] event_dungeon_template;
    }
}
