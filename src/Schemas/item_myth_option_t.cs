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
public class item_myth_option_t
{
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint index;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint equip_category;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint group_id;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint info_equip_option_code;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint addition_rate;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint addition_material1;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint material_amount1;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint addition_material2;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint material_amount2;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint gold_cost;
}
}
