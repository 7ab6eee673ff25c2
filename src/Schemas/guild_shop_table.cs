namespace Schemas {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class guild_shop_table {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("guild_shop_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public guild_shop_t[] guild_shop_template;
    }
}
