using System.Xml.Serialization;

namespace Schemas {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class totalwar_target_t {
		
		private uint totalwar_target_codeField;
		
		private byte target_difficultyField;
		
		private uint win_expField;
		
		private uint defeat_expField;
		
		private uint win_reward_typeField;
		
		private uint win_reward_amountField;
		
		private uint defeat_reward_typeField;
		
		private uint defeat_reward_amountField;
		
		private uint target_level_minField;
		
		private uint target_level_maxField;
		
		private uint target_average_level_minField;
		
		private uint target_average_level_maxField;
		
		private string target_difficulty_icon_nameField;
		
		private string target_difficulty_icon_labelField;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint totalwar_target_code {
			get {
				return this.totalwar_target_codeField;
			}
			set {
				this.totalwar_target_codeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte target_difficulty {
			get {
				return this.target_difficultyField;
			}
			set {
				this.target_difficultyField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint win_exp {
			get {
				return this.win_expField;
			}
			set {
				this.win_expField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint defeat_exp {
			get {
				return this.defeat_expField;
			}
			set {
				this.defeat_expField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint win_reward_type {
			get {
				return this.win_reward_typeField;
			}
			set {
				this.win_reward_typeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint win_reward_amount {
			get {
				return this.win_reward_amountField;
			}
			set {
				this.win_reward_amountField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint defeat_reward_type {
			get {
				return this.defeat_reward_typeField;
			}
			set {
				this.defeat_reward_typeField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint defeat_reward_amount {
			get {
				return this.defeat_reward_amountField;
			}
			set {
				this.defeat_reward_amountField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint target_level_min {
			get {
				return this.target_level_minField;
			}
			set {
				this.target_level_minField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint target_level_max {
			get {
				return this.target_level_maxField;
			}
			set {
				this.target_level_maxField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint target_average_level_min {
			get {
				return this.target_average_level_minField;
			}
			set {
				this.target_average_level_minField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint target_average_level_max {
			get {
				return this.target_average_level_maxField;
			}
			set {
				this.target_average_level_maxField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string target_difficulty_icon_name {
			get {
				return this.target_difficulty_icon_nameField;
			}
			set {
				this.target_difficulty_icon_nameField = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string target_difficulty_icon_label {
			get {
				return this.target_difficulty_icon_labelField;
			}
			set {
				this.target_difficulty_icon_labelField = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class tower_table {
		
		[System.Xml.Serialization.XmlElementAttribute("tower_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public tower_t[] tower_template;
	}
    
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class tower_t {
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint tower_code;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort level_limit;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort fatigue_cost;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint scene_code;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint monster_1;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort monster_level_1;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort monster_amount_1;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint monster_2;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort monster_level_2;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort monster_amount_2;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint monster_3;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort monster_level_3;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort monster_amount_3;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint reward_code;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint reward_value_min;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint reward_value_max;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint post_reward_code;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint post_reward_mag_power;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint time_limit_sec;
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class tutorial_table {
		[System.Xml.Serialization.XmlElementAttribute("tutorial_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public tutorial_t[] tutorial_template;
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class tutorial_t {
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint tutorial_code;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string step_name;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte active_gui_step;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool active_gui_stepSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte display_type;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool display_typeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string guide_textures;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte pause;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool pauseSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte input_type;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool input_typeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte input_limit_to_move;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool input_limit_to_moveSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte input_limit_to_gui;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool input_limit_to_guiSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string drag_component;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string call_target_object;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string call_func;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string target_wave;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string target_gate;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte popup_position_type;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool popup_position_typeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte arrow_type;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool arrow_typeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint arrow_size;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool arrow_sizeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string target_widget_name;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string widget_size;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte input_indicator_pos_type;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool input_indicator_pos_typeSpecified;
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string input_indicator_offset;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte input_indicator_flip;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool input_indicator_flipSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public float indicator_show_delay;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool indicator_show_delaySpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint dialog_id;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool dialog_idSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte show_skip_btn;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool show_skip_btnSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public float message_time;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool message_timeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public float life_time;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool life_timeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string required_object;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte save_point;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool save_pointSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string input_data_codes;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint output_data_code;
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool output_data_codeSpecified;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string reward_item_data;
	}
    
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
	public class world_reward_table {
		
		[System.Xml.Serialization.XmlElementAttribute("world_reward_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public world_reward_t[] world_reward_template;
	}
    
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class world_reward_t {
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint world_reward_code;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public byte rewardType;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort nation;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort target_count;
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint reward;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public uint amount;
	}
}
