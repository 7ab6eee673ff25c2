/*
 * Wraps each costume_t row, and CostumeTable builds one template per row, keyed by costume_code.
 * The constructor parses option_1 to option_3 through DataTableUtil.initEffect, collecting the
 * results into optionBuffs and optionEffectScripts, with null as the element-type list. Every
 * other member returns a column unchanged or cast to an enum or DataCode: job and wear type,
 * asset, texture, atlas and icon names, up to three loop effects, and two upgrade payment methods,
 * each with its own cost. Each template is fully built when its constructor returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Schemas;

namespace Rs2 {
	//----------------------------------------------------
	// class : CostumeTemplate
	//----------------------------------------------------
	public class CostumeTemplate : BaseDataTemplate<costume_t> {
		/// <summary>
		/// Filled once in the constructor. The getters below hand out this same list instance, so
		/// any change a caller makes alters the template.
		/// </summary>
		private List<string> _optionEffectScripts;
		private List<BuffTemplate> _optionBuffs;

		public CostumeTemplate(costume_t entry)
			: base(entry) {
			_optionEffectScripts = new List<string>();
			_optionBuffs = new List<BuffTemplate>();

			// This runs from the constructor, so the option columns are parsed once for each row,
			// as soon as the table reads it.
			initialize();
		}

		//=======[ getters & setters ]=====================================================

		public DataCode.Value costumeCode { get { return (DataCode.Value)entry.costume_code; } }
		public JobType.Value jobType { get { return (JobType.Value)entry.job_type; } }
		public CostumeWearType.Value wearType { get { return (CostumeWearType.Value)entry.wear_type; } }
		/// <summary>
		/// Tests for a slash anywhere in asset_name. For example, "body/head" is true and "body" is
		/// false. A null asset_name throws.
		/// </summary>
		public bool isCostumeSeperated { get { return entry.asset_name.Contains("/"); } }

		//=======[ private functions ]=====================================================

		//--------------------------------------------- initialize --------
		private void initialize() {
			// option1
			DataTableUtil.initEffect(entry.option_1, _optionBuffs, _optionEffectScripts, null);

			// option2
			DataTableUtil.initEffect(entry.option_2, _optionBuffs, _optionEffectScripts, null);

			// option3
			DataTableUtil.initEffect(entry.option_3, _optionBuffs, _optionEffectScripts, null);
		}
		//. initialize()
		
		//=======[ public functions ]=====================================================

		//--------------------------------------------- upgradePaymentType1 --------
		// 강화 타입 1
		public DataCode.Value upgradePaymentType1 { get { return (DataCode.Value)entry.upgrade_payment_method_1; } }
		//. upgradePaymentType1

		//--------------------------------------------- upgradePaymentType2 --------
		// 강화 타입 2
		public DataCode.Value upgradePaymentType2 { get { return (DataCode.Value)entry.upgrade_payment_method_2; } }
		//. upgradePaymentType2

		//--------------------------------------------- upgradeCost1 --------
		// 강화 타입 1 의 비용
		public uint upgradeCost1 { get { return entry.upgrade_cost_1; } }
		//. upgradeCost1();

		//--------------------------------------------- upgradeCost2 --------
		// 강화 타입 2 의 비용
		public uint upgradeCost2 { get { return entry.upgrade_cost_2; } }
		//. upgradeCost2
		
		//--------------------------------------------- assetName --------
		public string assetName { get { return entry.asset_name; } }
		//. assetName

		//--------------------------------------------- textureName --------
		public string textureName { get { return entry.texture_name; } }
		//. textureName
		
		//--------------------------------------------- atlasName --------
		public string atlasName { get { return entry.atlas_name; } }
		//. atlasName

		//--------------------------------------------- iconName --------
		public string iconName { get { return entry.icon_name; } }
		//. iconName
		
		//--------------------------------------------- loopEffect1 --------
		public string loopEffect1 { get { return entry.loopeffect_1; } }
		//. loopEffect1

		//--------------------------------------------- loopEffect2 --------
		public string loopEffect2 { get { return entry.loopeffect_2; } }
		//. loopEffect2

		//--------------------------------------------- loopEffect3 --------
		public string loopEffect3 { get { return entry.loopeffect_3; } }
		//. loopEffect3
		
		//--------------------------------------------- optionEffectScripts --------
		public List<string> optionEffectScripts { get { return _optionEffectScripts; } }
		//. optionEffectScripts

		//--------------------------------------------- optionBuffs --------
		public List<BuffTemplate> optionBuffs { get { return _optionBuffs; } }
		//. optionBuffs


	}
	//. class CostumeTemplate

	//----------------------------------------------------
	// class : CostumeTable
	//----------------------------------------------------
	[Beebyte.Obfuscator.Skip]
	public class CostumeTable : DataTableByDataCode<CostumeTable, CostumeTemplate> {
		/// <summary>
		/// The base capacity is the row count, or 0 when the schema has no rows.
		/// </summary>
		public CostumeTable(Schemas.costume_table table)
			: base(table.costume_template?.Length ?? 0) {
			if (table.costume_template == null)
				return;

			foreach (var entry in table.costume_template) {
				// Each row is registered under its costume code.
				add(entry.costume_code, new CostumeTemplate(entry));
			}
		}
	}
	//. class CostumeTable
}
