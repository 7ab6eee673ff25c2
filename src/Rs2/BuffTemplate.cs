/*
 * Wraps each buff_t row in a BuffTemplate that exposes its columns as typed enum values, and
 * builds BuffTable, which indexes the templates by data code and by label. Loading has two phases:
 * the table constructor first creates and registers every template, then calls initialize on each
 * one. initialize parses the three effect columns through DataTableUtil.initEffect, splits the
 * slash-separated act_buffs and act_skills columns, and builds the per-level rate object. It then
 * looks up each effect script in EffectScriptTable to set the expedition and mez flags, which
 * getActRate, canActTo and hasActBuff read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Schemas;

namespace Rs2 {
	//----------------------------------------------------
	// class : BuffTemplate
	//----------------------------------------------------
	public class BuffTemplate : BaseDataTemplate<buff_t> {
		/// <summary>
		/// Empty after construction and filled only by initialize, from up to three effect columns.
		/// </summary>
		private List<string> _effectScriptCodes;
		private List<ElementType> _effectScriptElementTypes;
		private List<BuffTemplate> _buffs;
		/// <summary>
		/// Stays null when the act_buffs column is empty. As a set, it collapses duplicate entries
		/// and gives hasActBuff hash lookups.
		/// </summary>
		private HashSet<string> _actBuffs;
		private List<int> _actBuffGroupCodes;

		// The effect codes may name other buffs by label, so the table calls initialize once every
		// buff is in it.
		public BuffTemplate(buff_t entry)
			: base(entry) {
			_effectScriptCodes = new List<string>();
			_effectScriptElementTypes = new List<ElementType>();
			_buffs = new List<BuffTemplate>();
			// Derived from the code in the constructor, so unlike the parsed lists it is valid
			// before initialize runs.
			buffGroupCode = BuffCode.getBuffGroup(buffCode);
		}

		//=======[ getters & setters ]=====================================================

		public DataCode.Value buffCode { get { return (DataCode.Value)entry.code; } }
		public string label { get { return entry.label; } }
		public int buffGroupCode { get; private set; }
		public BuffCategory.Value buffCategory { get { return (BuffCategory.Value)entry.category; } }
		public BuffType.Value buffType { get { return (BuffType.Value)entry.type; } }
		public BuffActType.Value buffActType { get { return (BuffActType.Value)entry.act_type; } }
		public BuffActTarget.Value buffActTarget { get { return (BuffActTarget.Value)entry.act_target; } }
		public BuffActTargetType.Value buffActTargetType { get { return (BuffActTargetType.Value)entry.act_target_type; } }
		public EffectApplyType.Value effectApplyType { get { return (EffectApplyType.Value)entry.effect_apply_type; } }
		public BuffLevelRate buffLevelRate { get; private set; }
		public bool isActive { get { return buffType == BuffType.Value.Active; } }
		public bool isPassive { get { return buffType == BuffType.Value.Passive; } }
		public bool isExpedition { get; private set; }
		public bool isMezBuff { get; private set; }
		public bool isDebuff { get { return buffCategory == BuffCategory.Value.Debuff; } }
		public bool isBuffUnreleasable { get { return buffCategory == BuffCategory.Value.BuffUnreleasable; } }
		// 레이드 이벤트 버프인지 여부
		public bool isRaidEvent { get { return buffGroupCode == 20000 || buffGroupCode == 20001; } }
		public BuffOverlapType.Value overlapType { get { return (BuffOverlapType.Value)entry.overlap_type; } }
		public List<string> effectScriptCodes { get { return _effectScriptCodes; } }
		public List<ElementType> effectScriptElementTypes { get { return _effectScriptElementTypes; } }
		public List<BuffTemplate> buffs { get { return _buffs; } }
		public List<int> actBuffGroupCodes {
			get {
				// Built lazily on first read and cached: each act_buffs entry goes through
				// Convert.ToInt32, in set enumeration order. For example, "12/30/12" becomes the
				// set {12, 30}. Returns null when the column was empty or initialize has not run,
				// and nothing is cached in that case. A non-numeric entry throws a FormatException
				// here rather than at load time.
				if(_actBuffGroupCodes == null && _actBuffs != null) {
					_actBuffGroupCodes = new List<int>(_actBuffs.Count);
					foreach(string actBuff in _actBuffs) _actBuffGroupCodes.Add(Convert.ToInt32(actBuff));
				}
				return _actBuffGroupCodes;
			}
		}
		public PortraitFxType partraitFxType { get { return (PortraitFxType)entry.fx_portarit; } }
		public List<DataCode.Value> actSkillGroupCodes { get; private set; }

		//=======[ public functions ]=====================================================

		//--------------------------------------------- initialize --------
		public void initialize() {
			// effect code 1
			DataTableUtil.initEffect(entry.effect_code_1, _buffs, _effectScriptCodes, _effectScriptElementTypes);

			// effect code 2
			DataTableUtil.initEffect(entry.effect_code_2, _buffs, _effectScriptCodes, _effectScriptElementTypes);

			// effect code 3
			DataTableUtil.initEffect(entry.effect_code_3, _buffs, _effectScriptCodes, _effectScriptElementTypes);

			// buffLevelRate
			buffLevelRate = new BuffLevelRate(this);

			// For example, "a/b" yields {"a","b"}. A doubled slash adds an empty string to the
			// set.
			if(!string.IsNullOrEmpty(entry.act_buffs)) {
				// act_buffs
				string[] actBuffs = entry.act_buffs.Split('/');
				_actBuffs = new HashSet<string>(actBuffs);
			}

			// Each segment must parse as an int, or Convert.ToInt32 throws during load. For
			// example, "101/202" yields codes 101 and 202. When the column is empty,
			// actSkillGroupCodes stays null.
			if(!string.IsNullOrEmpty(entry.act_skills)) {
				string[] actSkillCodes = entry.act_skills.Split('/');
				actSkillGroupCodes = new List<DataCode.Value>(actSkillCodes.Length);
				for(int i = 0; i < actSkillCodes.Length; ++i) {
					int actSkillCode = Convert.ToInt32(actSkillCodes[i]);
					actSkillGroupCodes.Add((DataCode.Value)actSkillCode);
				}
			}

			checkInvariant();

			// EffectScriptTable must already be loaded, because a script that isn't found is
			// skipped silently. The flags only ever change from false to true, so one matching
			// script is enough. Because of the else-if, a script marked as expedition never sets
			// the mez flag.
			int effectScriptCount = _effectScriptCodes.Count;
			for(int i = 0; i < effectScriptCount; ++i) {
				EffectScriptTemplate effectScript = EffectScriptTable.instance.getTemplate(_effectScriptCodes[i]);
				if(effectScript == null) continue;

				// 원정전 용도로만 사용하는 스킬인지
				if(effectScript.isExpedition) isExpedition = true;
				else if(effectScript.isMezEffect) isMezBuff = true;
			}
		}
		//. initialize()
		//--------------------------------------------- getActRate --------
		public float getActRate(int skillLevel) {
			// Grows linearly from level 1. For example, act_rate 0.2, actLevelRate 0.05 and level
			// 3 give 0.2 + 0.05 × 2 = 0.3. Level 1 returns act_rate unchanged. Calling this before
			// initialize fails, because buffLevelRate is still null.
			return entry.act_rate + buffLevelRate.actLevelRate * (skillLevel - 1);
		}
		//. getActRate()
		//--------------------------------------------- canActTo --------
		// 버프 발동 대상이 특정 직업을 가질 수 있는지 여부
		public bool canActTo(RoleType.Value roleType) {
			// All matches every role, including roles that have no branch below.
			if(buffActTargetType == BuffActTargetType.Value.All) {
				return true;
			}

			if(roleType == RoleType.Value.dealer) {
				return buffActTargetType == BuffActTargetType.Value.Dealder;
			}
			else if(roleType == RoleType.Value.supporter) {
				return buffActTargetType == BuffActTargetType.Value.Healder;
			}
			else if(roleType == RoleType.Value.tanker) {
				return buffActTargetType == BuffActTargetType.Value.Tanker;
			}
			else {
				// Any other role is accepted only through All, which was checked above.
				return false;
			}
		}
		//. canActTo()

		//--------------------------------------------- canActTo --------
		public bool canActTo(JobType.Value jobType) {
			if(buffActTargetType == BuffActTargetType.Value.All) {
				return true;
			}

			// The target type must name exactly this job. Jobs without a case return false unless
			// the target is All.
			switch (jobType) {
				case JobType.Value.Swordsman: return buffActTargetType == BuffActTargetType.Value.Swordsman;
				case JobType.Value.Mercenary: return buffActTargetType == BuffActTargetType.Value.Mercenary;
				case JobType.Value.Magician: return buffActTargetType == BuffActTargetType.Value.Magician;
				case JobType.Value.Priest: return buffActTargetType == BuffActTargetType.Value.Priest;
				case JobType.Value.Archer: return buffActTargetType == BuffActTargetType.Value.Archer;
				case JobType.Value.Fighter: return buffActTargetType == BuffActTargetType.Value.Fighter;
				case JobType.Value.Bard: return buffActTargetType == BuffActTargetType.Value.Bard;
				case JobType.Value.Secretary: return buffActTargetType == BuffActTargetType.Value.Secretary;
				default: return false;
			}
		}
		//. canActTo()

		//--------------------------------------------- hasActBuff --------
		public bool hasActBuff(string buffLabel) {
			// A buff with no act_buffs column never matches.
			if(_actBuffs == null) return false;

			// The match uses the default string comparer, so it is exact and case-sensitive.
			return _actBuffs.Contains(buffLabel);
		}
		//. hasActBuff()

		//--------------------------------------------- canActToBoss --------
		public bool canActToBoss() {
			return buffActTargetType == BuffActTargetType.Value.Boss;
		}
		//. canActToBoss()
		
		//=======[ private functions ]=====================================================

		//--------------------------------------------- checkInvariant --------
		private void checkInvariant() {
		}
		//. checkInvariant()

	}
	//. class BuffTemplate



	//----------------------------------------------------
	// class : BuffTable
	//----------------------------------------------------
	[Beebyte.Obfuscator.Skip]
	public class BuffTable : DataTableByDataCode<BuffTable, BuffTemplate> {
		private Dictionary<string, BuffTemplate> _mapByLabel;

		/// <summary>
		/// The base capacity is the row count, or 0 when the schema has no rows.
		/// </summary>
		public BuffTable(Schemas.buff_table table)
			: base(table.buff_template?.Length ?? 0) {
			_mapByLabel = new Dictionary<string, BuffTemplate>();

			if (table.buff_template == null)
				return;

			foreach (var entry in table.buff_template) {
				var template = new BuffTemplate(entry);
				add(entry.code, template);
				// Dictionary.Add throws on a duplicate or null label, so labels must be unique
				// across the table.
				_mapByLabel.Add(template.label, template);
			}

			// Buffs name other buffs by label, so they are initialized once all of them are in.
			foreach(var template in _map.Values) {
				// This runs only after the first loop has registered every row.
				template.initialize();
			}
		}

		//=======[ public functions ]=====================================================

		// getTemplateByLabel()
		public BuffTemplate getTemplateByLabel(string label) {
			BuffTemplate ret = null;
			// Returns null for an unknown label. A null label makes TryGetValue throw.
			_mapByLabel.TryGetValue(label, out ret);
			return ret;
		}
	}
	//. class BuffTable
}
