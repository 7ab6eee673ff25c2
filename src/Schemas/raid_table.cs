namespace Schemas {
    using System.Xml.Serialization;
    
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class raid_table {

		private raid_t[] raid_templateField;

		public raid_table() {
		}

		/// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("raid_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public raid_t[] raid_template {
            get {
                return this.raid_templateField;
            }
            set {
                this.raid_templateField = value;
            }
        }
    }
}
