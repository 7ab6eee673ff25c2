namespace Schemas {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class drone_t {
        
        private uint drone_codeField;
        
        private byte drone_typeField;
        
        private byte drone_loop_typeField;
        
        private bool drone_loop_typeFieldSpecified;
        
        private byte drone_directionField;
        
        private byte drone_lookat_typeField;
        
        private float duarationField;
        
        private float spawn_delayField;
        
        private byte max_countField;
        
        private byte waiting_typeField;
        
        private byte fixed_in_orbitField;
        
        private float rush_speedField;
        
        private bool rush_speedFieldSpecified;
        
        private float rotation_speedField;
        
        private bool rotation_speedFieldSpecified;
        
        private byte rotation_direction_orderField;
        
        private bool rotation_direction_orderFieldSpecified;
        
        private string rotation_z_angleField;
        
        private byte rotation_z_angle_orderField;

        private bool rotation_z_angle_orderFieldSpecified;
        
        private float connection_strengthField;
        
        private string spawn_heightField;
        
        private string spawn_distanceField;
        
        private float spawn_rotationField;
        
        private uint npc_codeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint drone_code {
            get {
                return this.drone_codeField;
            }
            set {
                this.drone_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte drone_type {
            get {
                return this.drone_typeField;
            }
            set {
                this.drone_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte drone_loop_type {
            get {
                return this.drone_loop_typeField;
            }
            set {
                this.drone_loop_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool drone_loop_typeSpecified {
            get {
                return this.drone_loop_typeFieldSpecified;
            }
            set {
                this.drone_loop_typeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte drone_direction {
            get {
                return this.drone_directionField;
            }
            set {
                this.drone_directionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte drone_lookat_type {
            get {
                return this.drone_lookat_typeField;
            }
            set {
                this.drone_lookat_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float duaration {
            get {
                return this.duarationField;
            }
            set {
                this.duarationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float spawn_delay {
            get {
                return this.spawn_delayField;
            }
            set {
                this.spawn_delayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte max_count {
            get {
                return this.max_countField;
            }
            set {
                this.max_countField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte waiting_type {
            get {
                return this.waiting_typeField;
            }
            set {
                this.waiting_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte fixed_in_orbit {
            get {
                return this.fixed_in_orbitField;
            }
            set {
                this.fixed_in_orbitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float rush_speed {
            get {
                return this.rush_speedField;
            }
            set {
                this.rush_speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rush_speedSpecified {
            get {
                return this.rush_speedFieldSpecified;
            }
            set {
                this.rush_speedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float rotation_speed {
            get {
                return this.rotation_speedField;
            }
            set {
                this.rotation_speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rotation_speedSpecified {
            get {
                return this.rotation_speedFieldSpecified;
            }
            set {
                this.rotation_speedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte rotation_direction_order {
            get {
                return this.rotation_direction_orderField;
            }
            set {
                this.rotation_direction_orderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rotation_direction_orderSpecified {
            get {
                return this.rotation_direction_orderFieldSpecified;
            }
            set {
                this.rotation_direction_orderFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string rotation_z_angle {
            get {
                return this.rotation_z_angleField;
            }
            set {
                this.rotation_z_angleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte rotation_z_angle_order {
            get {
                return this.rotation_z_angle_orderField;
            }
            set {
                this.rotation_z_angle_orderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rotation_z_angle_orderSpecified {
            get {
                return this.rotation_z_angle_orderFieldSpecified;
            }
            set {
                this.rotation_z_angle_orderFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float connection_strength {
            get {
                return this.connection_strengthField;
            }
            set {
                this.connection_strengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string spawn_height {
            get {
                return this.spawn_heightField;
            }
            set {
                this.spawn_heightField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string spawn_distance {
            get {
                return this.spawn_distanceField;
            }
            set {
                this.spawn_distanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float spawn_rotation {
            get {
                return this.spawn_rotationField;
            }
            set {
                this.spawn_rotationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_code {
            get {
                return this.npc_codeField;
            }
            set {
                this.npc_codeField = value;
            }
        }
    }
}
