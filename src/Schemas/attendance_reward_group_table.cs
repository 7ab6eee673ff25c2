namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class attendance_reward_group_table {
        
        private attendance_reward_group_t[] attendance_reward_group_templateField;

        [System.Xml.Serialization.XmlElementAttribute("attendance_reward_group_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public attendance_reward_group_t[] attendance_reward_group_template {
            get {
                return this.attendance_reward_group_templateField;
            }
            set {
                this.attendance_reward_group_templateField = value;
            }
        }
    }
}
