namespace Schemas {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute("totalwar_shop_table", Namespace="", IsNullable=false)]
    public class totalwar_shop_table {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("totalwar_shop_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public totalwar_shop_t[] totalwar_shop_template;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public totalwar_shop_table() {
        }
    }
}
