using System.Xml.Serialization;

namespace Schemas {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class guildhall_table {
    
    private guildhall_t[] guildhall_templateField;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("guildhall_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public guildhall_t[] guildhall_template {
        get {
            return this.guildhall_templateField;
        }
        set {
            this.guildhall_templateField = value;
        }
    }
}
}
