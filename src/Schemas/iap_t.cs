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
public class iap_t
{
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string product_id;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string IOS_id;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string AOS_id;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte product_type;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte purchase_type;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint price;
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint price_kr;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint item_code;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint item_count;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
    public System.DateTime start_date;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool start_dateSpecified;

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
    public System.DateTime end_date;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool end_dateSpecified;
}
}
