using System.Xml.Serialization;

namespace Schemas {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class guildhall_t {
    
    private uint guildhall_codeField;
    
    private byte object_typeField;
    
    private byte object_levelField;
    
    private byte levelup_termsField;
    
    private uint levelup_costField;
    
    private uint levelup_timeField;
    
    private string guildhall_buff1Field;
    
    private uint guildhall_buff1_valueField;
    
    private bool guildhall_buff1_valueFieldSpecified;
    
    private string guildhall_buff2Field;
    
    private uint guildhall_buff2_valueField;
    
    private bool guildhall_buff2_valueFieldSpecified;
    
    private string asset_nameField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint guildhall_code {
        get {
            return this.guildhall_codeField;
        }
        set {
            this.guildhall_codeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte object_type {
        get {
            return this.object_typeField;
        }
        set {
            this.object_typeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte object_level {
        get {
            return this.object_levelField;
        }
        set {
            this.object_levelField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public byte levelup_terms {
        get {
            return this.levelup_termsField;
        }
        set {
            this.levelup_termsField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint levelup_cost {
        get {
            return this.levelup_costField;
        }
        set {
            this.levelup_costField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint levelup_time {
        get {
            return this.levelup_timeField;
        }
        set {
            this.levelup_timeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string guildhall_buff1 {
        get {
            return this.guildhall_buff1Field;
        }
        set {
            this.guildhall_buff1Field = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint guildhall_buff1_value {
        get {
            return this.guildhall_buff1_valueField;
        }
        set {
            this.guildhall_buff1_valueField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool guildhall_buff1_valueSpecified {
        get {
            return this.guildhall_buff1_valueFieldSpecified;
        }
        set {
            this.guildhall_buff1_valueFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string guildhall_buff2 {
        get {
            return this.guildhall_buff2Field;
        }
        set {
            this.guildhall_buff2Field = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public uint guildhall_buff2_value {
        get {
            return this.guildhall_buff2_valueField;
        }
        set {
            this.guildhall_buff2_valueField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool guildhall_buff2_valueSpecified {
        get {
            return this.guildhall_buff2_valueFieldSpecified;
        }
        set {
            this.guildhall_buff2_valueFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string asset_name {
        get {
            return this.asset_nameField;
        }
        set {
            this.asset_nameField = value;
        }
    }
}
}
