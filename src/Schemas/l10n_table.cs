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
public class l10n_table
{
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("l10n_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public l10n_t[] l10n_template;
}
}
