/*
 * Adds player steps to skill casting. For a Bard the two active skill slots exclude each other:
 * casting one stops the other's dot and despawns the drones the other summoned. In multiplayer
 * raids the skill name goes to the HUD, and on exit the local player's camera distance is reset.
 * Each slot's drone codes come from step 1's caster effects and are cached in a list per slot.
 */
using System.Collections.Generic;

namespace Rs2
{
	/// <summary>
	/// 유저 스킬 캐릭터 상태 FSM
	/// </summary>
	public class PlayerSkillState : CharacterSkillState
	{
		private Player _player;
		/// <summary>
		/// Drone codes for active slot 0, with the next list for slot 1; they are filled only while
		/// empty and reused by later casts of this instance.
		/// </summary>
		private List<DataCode.Value> _droneCodes1 = new List<DataCode.Value>();
		private List<DataCode.Value> _droneCodes2 = new List<DataCode.Value>();

		/// <summary>
		/// 상태 진입
		/// </summary>
		public override void onEnter()
		{
			base.onEnter();
			_player = owner as Player;

			if(_player.avatar.jobType == JobType.Value.Bard)
			{
				processBardSkill();
			}

			if(MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
			{
				MonoSingleton<HudController>.instance.showPlayerSkillName(_player, _player.cachedPlayerSkill.currentSkillTemplate.skillGroupCode);
			}
		}

		/// <summary>
		/// 상태 이탈
		/// </summary>
		public override void onExit()
		{
			base.onExit();
			
			if(owner.isLocalPlayer())
			{
				_player.setCameraDistanceToDefault();
			}
		}

		/// <summary>
		/// 현재 스킬이 아닌 다른 액티브 스킬의 도트를 멈추고 Spawn한 드론 제거
		/// </summary>
		private void processBardSkill()
		{
			var playerSkill = _player.cachedPlayerSkill;
			var currentTemplate = playerSkill.currentSkillTemplate;
			var activeTemplate1 = playerSkill.activeSkills[0];
			var activeTemplate2 = playerSkill.activeSkills[1];

			if(_player.shouldControl())
			{
				// A step whose effects summon no drone leaves its list empty, so it is scanned
				// again on each controlled cast.
				if(_droneCodes1.Count == 0)
				{
					fillDroneCodes(_droneCodes1, activeTemplate1.getStepTemplate(1));
				}

				if(_droneCodes2.Count == 0)
				{
					fillDroneCodes(_droneCodes2, activeTemplate2.getStepTemplate(1));
				}
			}

			// Matches by skill group; a skill in neither slot stops nothing. Example: casting slot
			// 0's group stops slot 1's dot and despawns slot 1's drones, and the reverse for slot
			// 1.
			if(currentTemplate.skillGroupCode == activeTemplate1.skillGroupCode)
			{
				playerSkill.stopDot(activeTemplate2.skillGroupCode);
				despawnBardSkillDrones(_droneCodes2);
			}
			else if(currentTemplate.skillGroupCode == activeTemplate2.skillGroupCode)
			{
				playerSkill.stopDot(activeTemplate1.skillGroupCode);
				despawnBardSkillDrones(_droneCodes1);
			}
		}

		/// <summary>
		/// 스킬 단계에 적용된 효과 중 드론 소환 효과를 찾아 드론 코드를 리스트에 추가
		/// </summary>
		private void fillDroneCodes(List<DataCode.Value> droneCodes, SkillStepTemplate skillStepTemplate)
		{
			var casterEffectScripts = skillStepTemplate.casterEffectScripts;
			for(int i = 0, size = casterEffectScripts.Count; i < size; ++i)
			{
				var effectScript = casterEffectScripts[i];
				var effectScriptTemplate = BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance.getTemplate(effectScript);
				if(effectScriptTemplate.effectType == EffectType.Value.SummonDrone)
				{
					// The first effect string of a SummonDrone effect is read as an unsigned
					// integer and cast to a drone code; Convert.ToUInt32 throws on non-numeric
					// text.
					var droneCode = (DataCode.Value)System.Convert.ToUInt32(effectScriptTemplate.getEffectString(0));
					droneCodes.Add(droneCode);
				}
			}
		}

		/// <summary>
		/// 스킬 적용으로 생성된 드론 제거
		/// </summary>
		private void despawnBardSkillDrones(List<DataCode.Value> droneCodes)
		{
			// Only the controlling side despawns drones; otherwise nothing happens.
			if(_player.shouldControl() == false)
			{
				return;
			}

			for(int i = 0, size = droneCodes.Count; i < size; ++i)
			{
				var droneCode = droneCodes[i];
				// Codes that have no drone controller are skipped.
				var droneController = _player.getDroneController(droneCode);
				if(droneController != null)
				{
					droneController.despawnDrone(droneCode);
				}
			}
		}
	}
}
