using System.Xml.Serialization;

namespace Schemas {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class guild_totalwar_table {
    
    private guild_totalwar_t[] guild_totalwar_templateField;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("guild_totalwar_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public guild_totalwar_t[] guild_totalwar_template {
        get {
            return this.guild_totalwar_templateField;
        }
        set {
            this.guild_totalwar_templateField = value;
        }
    }
}
}
