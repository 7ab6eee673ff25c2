using System.Xml.Serialization;

namespace Schemas {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class guild_totalwar_coop_reward_t {
    
    private uint reward_codeField;
    
    private uint total_damageField;
    
    private uint reward1_typeField;
    
    private uint reward1_amountField;
    
    private uint reward2_typeField;
    
    private uint reward2_amountField;
    
    private uint reward3_typeField;
    
    private bool reward3_typeFieldSpecified;
    
    private uint reward3_amountField;
    
    private bool reward3_amountFieldSpecified;
    
    private string idle_icon_nameField;

    private string received_icon_nameField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward_code {
        get {
            return this.reward_codeField;
        }
        set {
            this.reward_codeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint total_damage {
        get {
            return this.total_damageField;
        }
        set {
            this.total_damageField = value;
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
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward3_type {
        get {
            return this.reward3_typeField;
        }
        set {
            this.reward3_typeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool reward3_typeSpecified {
        get {
            return this.reward3_typeFieldSpecified;
        }
        set {
            this.reward3_typeFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint reward3_amount {
        get {
            return this.reward3_amountField;
        }
        set {
            this.reward3_amountField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool reward3_amountSpecified {
        get {
            return this.reward3_amountFieldSpecified;
        }
        set {
            this.reward3_amountFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string idle_icon_name {
        get {
            return this.idle_icon_nameField;
        }
        set {
            this.idle_icon_nameField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string received_icon_name {
        get {
            return this.received_icon_nameField;
        }
        set {
            this.received_icon_nameField = value;
        }
    }
}
}
