using System; 
using System.Diagnostics; 
using System.Xml.Serialization; 
using System.Xml.Schema; 
using System.ComponentModel;

namespace Schemas {
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class l10n_t
{
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint data_code;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string desc;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string sub_desc;
}
}
