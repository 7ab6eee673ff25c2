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
public class hidden_stage_t
{
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint hidden_stage_code;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint scene_code;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint time_limit;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public ushort dialog_id;
}
}
