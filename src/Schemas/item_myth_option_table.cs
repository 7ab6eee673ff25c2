using System; 
using System.Diagnostics; 
using System.Xml.Serialization; 
using System.Xml.Schema; 
using System.ComponentModel;

namespace Schemas {
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class item_myth_option_table
{
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("item_myth_option_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public item_myth_option_t[] item_myth_option_template;
}
}
