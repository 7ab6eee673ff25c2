using System.Xml.Serialization;

namespace Schemas {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class guild_totalwar_t {
    
    private uint guild_totalwar_codeField;
    
    private uint scene_codeField;
    
    private byte day_typeField;

    private uint reward1_typeField;

    private uint reward1_amountField;

    private uint reward2_typeField;

    private uint reward2_amountField;


    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint guild_totalwar_code {
        get {
            return this.guild_totalwar_codeField;
        }
        set {
            this.guild_totalwar_codeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint scene_code {
        get {
            return this.scene_codeField;
        }
        set {
            this.scene_codeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte day_type {
        get {
            return this.day_typeField;
        }
        set {
            this.day_typeField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward1_type {
        get {
            return this.reward1_typeField;
        }
        set {
            this.reward1_typeField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward1_amount {
        get {
            return this.reward1_amountField;
        }
        set {
            this.reward1_amountField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward2_type {
        get {
            return this.reward2_typeField;
        }
        set {
            this.reward2_typeField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward2_amount {
        get {
            return this.reward2_amountField;
        }
        set {
            this.reward2_amountField = value;
        }
    }
}
}
