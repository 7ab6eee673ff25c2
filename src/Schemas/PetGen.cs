namespace Schemas {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class pet_movement_t {
        private int pet_group_codeField;
        
        private float spawn_distanceField;
        
        private bool spawn_distanceFieldSpecified;
        
        private float spawn_heightField;
        
        private bool spawn_heightFieldSpecified;
        
        private byte pet_skill_typeField;
        
        private bool pet_skill_typeFieldSpecified;
        
        private byte movement_typeField;
        
        private bool movement_typeFieldSpecified;
        
        private float connection_strengthField;
        
        private bool connection_strengthFieldSpecified;
        
        private float rotation_strengthField;
        
        private bool rotation_strengthFieldSpecified;
        
        private float floatingtype_rotation_start_distanceField;
        
        private bool floatingtype_rotation_start_distanceFieldSpecified;
        
        private float groundtype_movespeedField;
        
        private bool groundtype_movespeedFieldSpecified;
        
        private float groundtype_passedby_rotation_start_distanceField;
        
        private bool groundtype_passedby_rotation_start_distanceFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int pet_group_code {
            get {
                return this.pet_group_codeField;
            }
            set {
                this.pet_group_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float spawn_distance {
            get {
                return this.spawn_distanceField;
            }
            set {
                this.spawn_distanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool spawn_distanceSpecified {
            get {
                return this.spawn_distanceFieldSpecified;
            }
            set {
                this.spawn_distanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float spawn_height {
            get {
                return this.spawn_heightField;
            }
            set {
                this.spawn_heightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool spawn_heightSpecified {
            get {
                return this.spawn_heightFieldSpecified;
            }
            set {
                this.spawn_heightFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte pet_skill_type {
            get {
                return this.pet_skill_typeField;
            }
            set {
                this.pet_skill_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pet_skill_typeSpecified {
            get {
                return this.pet_skill_typeFieldSpecified;
            }
            set {
                this.pet_skill_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte movement_type {
            get {
                return this.movement_typeField;
            }
            set {
                this.movement_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool movement_typeSpecified {
            get {
                return this.movement_typeFieldSpecified;
            }
            set {
                this.movement_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float connection_strength {
            get {
                return this.connection_strengthField;
            }
            set {
                this.connection_strengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connection_strengthSpecified {
            get {
                return this.connection_strengthFieldSpecified;
            }
            set {
                this.connection_strengthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float rotation_strength {
            get {
                return this.rotation_strengthField;
            }
            set {
                this.rotation_strengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rotation_strengthSpecified {
            get {
                return this.rotation_strengthFieldSpecified;
            }
            set {
                this.rotation_strengthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float floatingtype_rotation_start_distance {
            get {
                return this.floatingtype_rotation_start_distanceField;
            }
            set {
                this.floatingtype_rotation_start_distanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool floatingtype_rotation_start_distanceSpecified {
            get {
                return this.floatingtype_rotation_start_distanceFieldSpecified;
            }
            set {
                this.floatingtype_rotation_start_distanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float groundtype_movespeed {
            get {
                return this.groundtype_movespeedField;
            }
            set {
                this.groundtype_movespeedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool groundtype_movespeedSpecified {
            get {
                return this.groundtype_movespeedFieldSpecified;
            }
            set {
                this.groundtype_movespeedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float groundtype_passedby_rotation_start_distance {
            get {
                return this.groundtype_passedby_rotation_start_distanceField;
            }
            set {
                this.groundtype_passedby_rotation_start_distanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool groundtype_passedby_rotation_start_distanceSpecified {
            get {
                return this.groundtype_passedby_rotation_start_distanceFieldSpecified;
            }
            set {
                this.groundtype_passedby_rotation_start_distanceFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class pet_skill_combine_table {
        
        [System.Xml.Serialization.XmlElementAttribute("pet_skill_combine_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pet_skill_combine_t[] pet_skill_combine_template;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class pet_skill_combine_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Index;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint LockCount;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint PetGrade;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint LockPrice;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class pet_skill_lvup_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Index;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint PetGrade;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint FromLevel;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float success_prob;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class pet_table {
        
        [System.Xml.Serialization.XmlElementAttribute("pet_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pet_t[] pet_template;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class pet_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint pet_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_skill_group_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte open_char_skill;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int char_skill;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int passive_skill;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort max_ap;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string grade_effect;
    }
}
