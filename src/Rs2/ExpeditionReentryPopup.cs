/*
 * Fills and shows a popup summarizing an avatar's fit for one expedition region. It sets the
 * level, name, card and experience bar, then builds multi-line text for duration, success rate,
 * event rate, experience and gold, each tagged with any passive-skill bonus. setInfo looks up the
 * region template and stores it in _curSelectRegion before building the text, since the rate
 * helpers read that field. Bonuses come from analyzing a fixed range of the avatar's passive
 * skills into one stats object. The button handlers hide the popup or forward the re-entry click
 * to eventClicked.
 */
using UnityEngine;

namespace Rs2 {
	public class ExpeditionReentryPopup : MonoBehaviour {
		public delegate void dClickReentryExpedition();

		public GUISelectAvatarInfo guiSelectInfo;

		public dClickReentryExpedition eventClicked;

		private ExpeditionTemplate _curSelectRegion;

		/// <summary>
		/// Shared by every instance and set once, on the first Awake, to the empty handler, so the
		/// depth object's close event does nothing.
		/// </summary>
		private static System.Action _emptyCloseEvent;

		private void Awake() {
			GUIDepthObject depthObject = base.gameObject.GetComponent<GUIDepthObject>();
			if (_emptyCloseEvent == null) {
				_emptyCloseEvent = onCloseEvent;
			}
			depthObject.closeEvent = _emptyCloseEvent;
		}

		/// <summary>
		/// If the code has no template, this returns without refreshing the text or activating the
		/// object, leaving the popup as it was.
		/// </summary>
		public void setInfo(AvatarBase avatarBase, DataCode.Value expeditionCode) {
			_curSelectRegion = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate(expeditionCode);
			if (_curSelectRegion == null) {
				return;
			}
			setExpeditionSelectInfo(avatarBase);
			base.gameObject.SetActive(true);
		}

		private void setExpeditionSelectInfo(AvatarBase avatarBase) {
			guiSelectInfo.characterLevel.text = string.Format("Lv{0}", avatarBase.currentLevel);
			guiSelectInfo.characterName.text = avatarBase.name;
			guiSelectInfo.characterCard.setAvatarCard(avatarBase, false, PartyType.None, true);
			guiSelectInfo.characterCard.enableLevelLabel(false);
			guiSelectInfo.expBar.initialize(avatarBase, false);
			ExpeditionEffectStats expeditionEffectStats = analyzeExpeditionEffectStats(avatarBase);
			guiSelectInfo.regionName.text = L10n.getDataCodeName(_curSelectRegion.expeditionCode);
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			Schemas.expedition_t entry = _curSelectRegion.entry;
			string infoText = string.Empty;
			long time = entry.time;
			// Any nonzero rate shortens the time, and a negative one lengthens it; for example,
			// 7200 seconds at 0.25 subtracts the converted 1800.
			if (expeditionEffectStats.timeDownRate != 0f) {
				time -= Stats.toInteger((float)entry.time * expeditionEffectStats.timeDownRate);
			}
			// Whole hours come from truncating division and the remainder is rounded to minutes,
			// so 5400 seconds shows 1 hour 30 minutes.
			uint hours = (uint)time / 3600u;
			uint minutes = (uint)UnityEngine.Mathf.RoundToInt(((float)(time % 3600) / 60f));
			infoText = string.Format(L10n.getText("txt_ui_time_type_01"), hours, minutes);
			stringBuilder.Append(getBonusRate(L10n.getText("txt_ui_expedition_expedition_time"), infoText, expeditionEffectStats.timeDownRate, true));
			stringBuilder.AppendLine();
			float successRate = getExpeditionSuccessRate(avatarBase.currentLevel, expeditionEffectStats.successRate);
			infoText = string.Format("{0:F2}%", successRate);
			stringBuilder.Append(getBonusRate(L10n.getText("txt_ui_expedition_success_rate"), infoText, expeditionEffectStats.successRate, false));
			stringBuilder.AppendLine();
			float eventRate = getExpeditionEventSuccessRate(avatarBase.currentLevel, expeditionEffectStats.eventRate);
			infoText = string.Format("{0:F2}%", eventRate);
			stringBuilder.Append(getBonusRate(L10n.getText("txt_ui_expedition_event_rate"), infoText, expeditionEffectStats.eventRate, false));
			stringBuilder.AppendLine();
			long exp = entry.clear_exp;
			// Experience and gold bonuses are added only when positive, unlike the time rate,
			// which applies at any nonzero value.
			if (0f < expeditionEffectStats.completeExpRate) {
				exp += Stats.toInteger(exp * expeditionEffectStats.completeExpRate);
			}
			infoText = string.Format("{0:N0}", L10n.toIntString(exp));
			stringBuilder.Append(getBonusRate(L10n.getText("txt_ui_exp_gain"), infoText, expeditionEffectStats.completeExpRate, false));
			stringBuilder.AppendLine();
			uint gold = entry.clear_gold;
			if (0f < expeditionEffectStats.getGoldRate) {
				gold += (uint)Stats.toInteger(gold * expeditionEffectStats.getGoldRate);
			}
			infoText = string.Format("{0:N0}", L10n.toIntString(gold));
			stringBuilder.Append(getBonusRate(L10n.getText("txt_ui_gold_gain"), infoText, expeditionEffectStats.getGoldRate, false));
			guiSelectInfo.characterBonusInfo.text = stringBuilder.ToString();
		}

		private ExpeditionEffectStats analyzeExpeditionEffectStats(AvatarBase avatarBase) {
			ExpeditionEffectStats expeditionEffectStats = new ExpeditionEffectStats();
			Skill[] passiveSkills = avatarBase.passiveSkills;
			// Only non-null skills in slots 10 through 14 feed the analysis; all other slots are
			// skipped.
			for (int i = 0; i < passiveSkills.Length; i++) {
				Skill skill = passiveSkills[i];
				if (i < 10 || 15 <= i || skill == null) {
					continue;
				}
				bool isPassive = true;
				BuffTemplate buffTemplate = skill.passiveSkillTemplate.buffTemplate;
				Singleton<EffectScriptManager>.instance.analyzeBuffEffects(expeditionEffectStats, buffTemplate, skill.level, isPassive, null, null);
			}
			return expeditionEffectStats;
		}

		private float getExpeditionSuccessRate(int avatarLevel, float extraOffset) {
			// Each level the region's level exceeds the avatar's costs 3 points before the offset
			// is added; region 20, avatar 15 and offset 0 give 85, and the result is clamped to 5
			// through 100.
			float rate = (1f - (float)(_curSelectRegion.entry.level - avatarLevel) * 0.03f + extraOffset) * 100f;
			if (rate < 5f) {
				rate = 5f;
			}
			if (100f < rate) {
				rate = 100f;
			}
			return rate;
		}

		private float getExpeditionEventSuccessRate(int avatarLevel, float extraOffset) {
			float rate = (1f - (float)(_curSelectRegion.entry.level - avatarLevel) * 0.03f + extraOffset) * 100f;
			if (rate < 5f) {
				rate = 5f;
			}
			if (100f < rate) {
				rate = 100f;
			}
			return rate;
		}

		/// <summary>
		/// A zero rate yields plain "title : text". Otherwise the absolute percent is appended with
		/// an arrow and colored by sign, so 0.1 gives "▲10%" in the upper color. decreaseIsBetter
		/// swaps only the arrow, not the color.
		/// </summary>
		private string getBonusRate(string infoTitle, string infoText, float rate, bool decreaseIsBetter = false) {
			if (rate == 0f) {
				return string.Format("{0} : {1}", infoTitle, infoText);
			}
			float percent = rate * 100f;
			bool isPositive = 0f < percent;
			if (!isPositive) {
				percent = 0f - percent;
			}
			string marker;
			if (isPositive) {
				string arrow = "▲";
				if (decreaseIsBetter) {
					arrow = "▼";
				}
				marker = arrow;
				infoText = Colors.makeColorNGUIText(string.Format("{0} {1}{2}%", infoText, marker, percent), Colors.itemUpper);
			} else {
				string arrow = "▼";
				if (decreaseIsBetter) {
					arrow = "▲";
				}
				marker = arrow;
				infoText = Colors.makeColorNGUIText(string.Format("{0} {1}{2}%", infoText, marker, percent), Colors.itemLower);
			}
			return string.Format("{0} : {1}", infoTitle, infoText);
		}

		/// <summary>
		/// Forwards the click to the subscriber, if any, without hiding the popup.
		/// </summary>
		public void gevReentryExpedition() {
			if (eventClicked != null) {
				eventClicked();
			}
		}

		public void gevClose() {
			base.gameObject.SetActive(false);
		}

		private static void onCloseEvent() {
		}
	}
}
