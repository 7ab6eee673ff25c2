using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class L10n : Singleton<L10n>
	{
		/// <summary>
		/// Registered tables keyed by code type, compared with CodeTypeComparer; addTable uses
		/// Dictionary.Add, so registering the same code type twice throws until resetTables clears
		/// the map.
		/// </summary>
		private Dictionary<CodeType.Value, L10nTable>	_l10nTableMap = new Dictionary<CodeType.Value, L10nTable>(new CodeTypeComparer());
		
		/// <summary>
		/// Filled lazily by currentLanguageCode while null or empty, then reused on every later
		/// read.
		/// </summary>
		private string _currentLanguageCode;

		/// <summary>
		/// UI text keys named in code, for getText.
		/// </summary>
		public static class Key
		{
			public const string txt_msg_waiting_expedition = "txt_msg_waiting_expedition";
			public const string txt_ui_exp = "txt_ui_exp";
			public const string txt_ui_exp_gain = "txt_ui_exp_gain";
			public const string txt_ui_expedition_event_rate = "txt_ui_expedition_event_rate";
			public const string txt_ui_expedition_expedition_time = "txt_ui_expedition_expedition_time";
			public const string txt_ui_expedition_maxregist = "txt_ui_expedition_maxregist";
			public const string txt_ui_expedition_success_rate = "txt_ui_expedition_success_rate";
			public const string txt_ui_gold = "txt_ui_gold";
			public const string txt_ui_gold_gain = "txt_ui_gold_gain";
			public const string txt_ui_time_type_01 = "txt_ui_time_type_01";
			public const string txt_ui_title_recommend_level = "txt_ui_title_recommend_level";
			public const string txt_ui_title_reg_expedition = "txt_ui_title_reg_expedition";
		}

		public static SupportLanguages.Code defaultLanguage { [MethodImpl(MethodImplOptions.NoInlining)] get { return SupportLanguages.defaultLanguage; } }
		public string currentLanguage { [MethodImpl(MethodImplOptions.NoInlining)] get { return Settings.currentLanguage; } }
		/// <summary>
		/// Resolves the language name from Settings to a two-letter code on the first read and
		/// caches it, so later reads return the cached code.
		/// </summary>
		public string currentLanguageCode { [MethodImpl(MethodImplOptions.NoInlining)] get
		{
			if(string.IsNullOrEmpty(_currentLanguageCode) == true)
			{
				_currentLanguageCode	= getCultureByEnglishName(currentLanguage);
			}

			return _currentLanguageCode;
		} }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getCultureByEnglishName(string englishName)
		{
			var	cultures	= System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.NeutralCultures);
			System.Globalization.CultureInfo	culture	= null;

			for (var i = 0; i < cultures.Length; i++)
			{
				if(cultures[i].EnglishName == englishName)
				{
					culture	= cultures[i];
					break;
				}
			}

			if(culture != null)
			{
				return culture.TwoLetterISOLanguageName;
			}

			return "en";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getText(string key)
		{
			return Localization.Get(key);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getDataCodeName(DataCode.Value dataCode)
		{
			var codeType = DataCode.getCodeType(dataCode);
			if(CodeType.isValid(codeType) == true)
			{
				var template = Singleton<L10n>.instance.getL10nTemplate(codeType, dataCode);
				return template != null? template.name : string.Format("TODO({0})", (int)dataCode);
			}

			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getDataCodeDesc(DataCode.Value dataCode)
		{
			var codeType = DataCode.getCodeType(dataCode);
			if(CodeType.isValid(codeType) == true)
			{
				var template	= Singleton<L10n>.instance.getL10nTemplate(codeType, dataCode);
				if(template != null && template.isDescDirty == false)
				{
					template.desc	= replaceLinebreakTag(template.desc);
				}

				return template != null? template.desc : string.Format("TODO({0})", (int)dataCode);
			}
			
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool hasDataCodeDesc(DataCode.Value dataCode)
		{
			var codeType = DataCode.getCodeType(dataCode);
			if(CodeType.isValid(codeType) == false)
				return false;

			return Singleton<L10n>.instance.hasL10nTemplate(codeType, dataCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getDataCodeSubDesc(DataCode.Value dataCode)
		{
			var codeType = DataCode.getCodeType(dataCode);
			if(CodeType.isValid(codeType) == true)
			{
				var template = Singleton<L10n>.instance.getL10nTemplate(codeType, dataCode);
				if(template != null && template.isSubDescDirty == false)
				{
					template.subDesc	= replaceLinebreakTag(template.subDesc);
				}

				return template != null? template.subDesc : string.Format("TODO({0})", (int)dataCode);
			}
			
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool getDataCodeNameAndDesc(ref string name, ref string desc, DataCode.Value dataCode)
		{
			var codeType = DataCode.getCodeType(dataCode);
			if(CodeType.isValid(codeType) == false)
				return false;

			var template	= Singleton<L10n>.instance.getL10nTemplate(codeType, dataCode);
			if(template == null)
				return false;
			
			name	= template.name;

			if(template.isDescDirty == false)
				template.desc	= replaceLinebreakTag(template.desc);

			desc			= template.desc;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getJobName(JobType.Value job)
		{
			switch(job)
			{
			case JobType.Value.Swordsman:	return getText("txt_job_Swordsman");
			case JobType.Value.Mercenary:	return getText("txt_job_Mercenary");
			case JobType.Value.Magician:	return getText("txt_job_Magician");
			case JobType.Value.Priest:		return getText("txt_job_Priest");
			case JobType.Value.Archer:		return getText("txt_job_Archer");
			case JobType.Value.Fighter:		return getText("txt_job_Fighter");
			case JobType.Value.Bard:		return getText("txt_job_Bard");
			case JobType.Value.Secretary:	return getText("txt_job_Secretary");
			}
			
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getGainableEquipmentGrade(SceneTemplate sceneTemplate)
		{
			var minGainableEquip	= sceneTemplate.minGainableEquip;
			var maxGainableEquip	= sceneTemplate.maxGainableEquip;
			var minGained			= Colors.makeColorNGUIText(ItemGrade.getText(minGainableEquip), Colors.getGradeColor(minGainableEquip));
			var maxGained			= Colors.makeColorNGUIText(ItemGrade.getText(maxGainableEquip), Colors.getGradeColor(maxGainableEquip));
			var levelString			= string.Empty;

			if(sceneTemplate.entry.attainable_reward_level != null)
			{
				var levels	= sceneTemplate.entry.attainable_reward_level.Split('/');
				var minLv	= (levels.Length > 0)? int.Parse(levels[0]) : 0;
				var maxLv	= (levels.Length > 1)? int.Parse(levels[1]) : 0;
				
				if(maxLv == 0)
				{
					levelString	= string.Format("[Lv{0}]", minLv);
				}
				else
				{
					levelString	= string.Format("[Lv{0} ~ Lv{1}]", minLv, maxLv);
				}
			}
			
			return string.Format("{0} ~ {1} {2}", minGained, maxGained, levelString);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getGainableEquipmentGradeDaily(SceneTemplate sceneTemplate, string typeName)
		{
			var levelString = getGainableEquipmentLevel(sceneTemplate);
			return string.Format(getText("txt_ui_daily_dungeon_gainable_equip_level"), typeName, levelString);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getGainableEquipmentLevel(SceneTemplate sceneTemplate)
		{
			var levelString = string.Empty;
			if (sceneTemplate.entry.attainable_reward_level != null)
			{
				var levels = sceneTemplate.entry.attainable_reward_level.Split('/');
				var minLv = (levels.Length > 0) ? int.Parse(levels[0]) : 0;
				var maxLv = (levels.Length > 1) ? int.Parse(levels[1]) : 0;

				if (maxLv == 0)
				{
					levelString = string.Format("[Lv{0}]", minLv);
				}
				else
				{
					levelString = string.Format("[Lv{0} ~ Lv{1}]", minLv, maxLv);
				}
			}
			return levelString;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getGainableGold(SceneTemplate sceneTemplate)
		{
			var entry	= sceneTemplate.entry;
			return string.Format("{0} ~ {1}", entry.clear_gold_min, entry.clear_gold_max);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getUpperArrowNumber<T>(T number)
		{
			return string.Format("▲ {0:N0}", number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getLowerArrowNumber<T>(T number)
		{
			return string.Format("▼ {0:N0}", number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string toIntString<T>(T number)
		{
			return string.Format("{0:N0}", number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string toFloatString(float number)
		{
			return string.Format("{0:N}", number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void resetTables()
		{
			_l10nTableMap.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addTable(CodeType.Value codeType, L10nTable table)
		{
			_l10nTableMap.Add(codeType, table);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public L10nTable getL10nTable(CodeType.Value codeType)
		{
			L10nTable	value	= null;
			_l10nTableMap.TryGetValue(codeType, out value);
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private L10nTemplate getL10nTemplate(CodeType.Value codeType, DataCode.Value dataCode)
		{
			L10nTable	table	= null;
			if(_l10nTableMap.TryGetValue(codeType, out table) == false)
				return null;

			return table.getTemplate(dataCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool hasL10nTemplate(CodeType.Value codeType, DataCode.Value dataCode)
		{
			L10nTable	table	= null;
			if(_l10nTableMap.TryGetValue(codeType, out table) == false)
				return false;

			return table.hasTemplate(dataCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string replaceLinebreakTag(string source)
		{
			if(string.IsNullOrEmpty(source))
				return string.Empty;

			return source.Replace(@"\n", "\n");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string parseDescText(DataCode.Value dataCode, int level, Color color)
		{
			var source = getDataCodeDesc(dataCode);

			return parseDescText(source, level, color);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string parseSubDescText(DataCode.Value dataCode, int level, Color color, int entityLevel = 0, int fixedCount = 0)
		{
			var source = getDataCodeSubDesc(dataCode);
	
			return parseDescText(source, level, color, entityLevel, fixedCount);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string parseDescText(string source, int level, Color color, int entityLevel = 0, int fixedCount = 0)
		{
			if(string.IsNullOrEmpty(source) == true)
				return string.Empty;

			var text = source;
			var currentIndex = 0;

            while (currentIndex <= text.Length)
            {
                var startIndex = text.IndexOf('<', currentIndex);
                if (startIndex == -1)
                    break;

                var endIndex = text.IndexOf('>', startIndex);
                if (endIndex == -1)
                    break;


                // The tag text including its angle brackets; splitting "<10/2>" on '<', '/' and
                // '>' yields "", "10", "2", "", hence four parts for the base/upgrade form.
                var startString = text.Substring(startIndex, endIndex - startIndex + 1);
                var arrStr	= startString.Split('<', '/', '>');


                if (arrStr.Length == 4)
                {
                    try
                    {
                        // Parsed with the invariant culture so "1.5" reads the same in any locale;
                        // a non-numeric part raises FormatException, which the catch swallows,
                        // leaving the tag unchanged.
                        float baseValue = Convert.ToSingle(arrStr[1], System.Globalization.CultureInfo.InvariantCulture);
                        float upgrade = Convert.ToSingle(arrStr[2], System.Globalization.CultureInfo.InvariantCulture);
                        float value = baseValue + level * upgrade;
                        // Whole results print as integers, e.g. "<10/2>" at level 3 gives 16; a
                        // result of 2.5 takes the getFixedText path instead.
                        bool hasFraction = !(value % (int)value == 0f);

                        string fixedText = hasFraction? getFixedText(value, fixedCount) : toIntString(value);
                        if (upgrade != 0f)
                        {
                            fixedText = Colors.makeColorNGUIText(fixedText, color);
                        }

                        // Replace swaps every occurrence of this exact tag text, so repeated
                        // identical tags are expanded in one pass.
                        text = text.Replace(startString, fixedText);
                    }
                    catch (FormatException) { }
                }
				else if (arrStr.Length == 5)
                {
					// "<lv/2/1>" splits into "", "lv", "2", "1", "", so with entityLevel 5 and
					// level 3 the value is 5 + 2 + 1 * 3 = 10.
					if(arrStr[1] == "lv")
					{
						int	fixedBonus		= Convert.ToInt32(arrStr[2]);
						int	levelUpBonus	= Convert.ToInt32(arrStr[3]);
						int	value	= Mathf.Max(entityLevel + fixedBonus + levelUpBonus * level, 1);

						var replaceString = Colors.makeColorNGUIText(value.ToString(), color);
						text = text.Replace(startString, replaceString);
					}
                }

                currentIndex = endIndex + 1;
            }

            return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string getFixedText(float value, int fixedCount)
		{
			if(fixedCount == 0)
				return string.Format("{0:F1}", value);

			string	valueString	= string.Format("{0}", value);
			string[]	sp	= valueString.Split('.');

			// No '.' in the default string, as for whole numbers, returns it unchanged.
			if(sp.Length < 2)
				return valueString;
			
			if(sp[1].Length < fixedCount)
			{
				fixedCount		= sp[1].Length;
			}

			sp[1]			= sp[1].Substring(0, fixedCount);

			{
				int availableIndex	= -1;
				int i	= -1;
				// Walks the kept fraction digits from the end while they are '0', leaving
				// availableIndex at the leftmost zero of that trailing run, or -1 if the last
				// digit is not zero.
				for(++i ; i < sp[1].Length ; i++)
				{
					int reverseIndex	= sp[1].Length - i - 1;
					if(sp[1][reverseIndex].CompareTo('0') == 0)
					{
						availableIndex	= reverseIndex;
					}
					else
					{
						break;
					}
				}

				// Index 0 means every kept fraction digit was zero, so only the integer part is
				// returned.
				if(availableIndex == 0)
					return sp[0];
				else if(availableIndex != -1)
					sp[1]			= sp[1].Substring(0, availableIndex);
			}

			return string.Format("{0}.{1}", sp[0], sp[1]);
		}
	}
}
