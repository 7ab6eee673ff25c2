/*
 * Saves the hp and cp of the local player's living supporters when enabled, then dismisses the
 * formation. When disabled, it forms the party up again with only those survivors, gives back
 * their saved hp and cp, and lets them fight. Whether the party is a raid party or a normal party
 * is decided on enable and stored in supporterType. Enable fills the two dictionaries and disable
 * reads them, so disable only works after an enable has recorded the survivors.
 */
using UnityEngine;
using System.Collections.Generic;

using Rs2.Protocol;

namespace Rs2
{
	internal class SupporterDismissAgent : MonoBehaviour
	{
		/// <summary>
		/// A copy of a supporter's current hp and cp, taken as int values.
		/// </summary>
		private struct VitalPoints
		{
			public int hp;
			public int cp;

			public VitalPoints( 
				AvatarStats stats
			)
			{
                hp = (int) stats.currentHp; 
                cp = (int) stats.currentCp;
			}
		}

		/// <summary>
		/// Raid party slots are read by index 0 to 4 on disable.
		/// </summary>
		private const int raidPartyMemberCount = 5;

		private TutorialManager.BasicTutorialSupporterType	supporterType;

		/// <summary>
		/// Living normal-party supporters, keyed by slot.
		/// </summary>
		private Dictionary<NormalPartySlot, VitalPoints>	aliveNormalSupporters = new Dictionary<NormalPartySlot, VitalPoints>();
		/// <summary>
		/// Living raid supporters, keyed by their data code.
		/// </summary>
		private Dictionary<DataCode.Value, VitalPoints>		aliveRaidSupporters = new Dictionary<DataCode.Value, VitalPoints>();

		private void OnEnable()
		{
			// In the basic tutorial the party kind comes from the property table. If neither
			// game-mode check below is true, supporterType keeps its old value, which is the enum
			// default on the first enable.
			if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.Basic))
			{
				supporterType = (TutorialManager.BasicTutorialSupporterType) PropertyTable.getUint32("type.tutorial.supporters");
			}
			else
			{
				GameMode gameMode = MonoSingleton<PlayManager>.instance.currentGameMode;
				if (gameMode.shouldSpawnSupporters())
				{
					supporterType = TutorialManager.BasicTutorialSupporterType.NormalParty;
				}
				else if (gameMode.shouldSpawnParty())
				{
					supporterType = TutorialManager.BasicTutorialSupporterType.RaidParty;
				}
			}

			if (!MonoSingleton<PlayManager>.hasInstance() || null == MonoSingleton<PlayManager>.instance.localPlayer)
				return;

			SupporterFormation formation = MonoSingleton<PlayManager>.instance.localPlayer.supporterFormation;
			if (null == formation)
				return;

			// Only the supporters that are alive now are recorded. Dead ones are left out, so
			// disable will not bring them back.
			if (supporterType == TutorialManager.BasicTutorialSupporterType.RaidParty)
			{
				foreach (var supporter in formation.supporters)
				{
					if (supporter.isDead()) continue;

					addAliveSupporter(supporter.supporter.dataCode, supporter.avatarStats);
				}
			}
			else if (supporterType == TutorialManager.BasicTutorialSupporterType.NormalParty)
			{
				Npc mainSupporter = formation.mainSupporterNpc;
				if (null != mainSupporter && !mainSupporter.isDead())
				{
					addAliveSupporter(NormalPartySlot.Main, mainSupporter.avatarStats);
				}

				Npc subSupporter = formation.subSupporterNpc;
				if (null != subSupporter && !subSupporter.isDead())
				{
					addAliveSupporter(NormalPartySlot.Sub, subSupporter.avatarStats);
				}

				Npc friendSupporter = formation.friendSupporterNpc;
				if (null != friendSupporter && !friendSupporter.isDead())
				{
					addAliveSupporter(NormalPartySlot.Friend, friendSupporter.avatarStats);
				}
			}

			// Dismissing comes after recording, because the recorded stats are read from the
			// formation's npcs.
			formation.dismiss();
		}

		private void OnDisable()
		{
			// If this returns early, the dismissed supporters are not formed up again and the
			// saved vitals are kept.
			if (!MonoSingleton<CinemaManager>.hasInstance() || !MonoSingleton<CinemaManager>.instance.canDisable())
				return;

			if (!MonoSingleton<PlayManager>.hasInstance() || null == MonoSingleton<PlayManager>.instance.localPlayer)
				return;

			SupporterFormation formation = MonoSingleton<PlayManager>.instance.localPlayer.supporterFormation;
			if (null == formation)
				return;

			if (supporterType == TutorialManager.BasicTutorialSupporterType.RaidParty)
			{
				RaidParty raidParty = Singleton<SupporterManager>.instance.getCurrentRaidParty();
				// Removes each raid member that was not recorded as alive, so formUp only spawns
				// survivors. Empty slots or slots with the default data code are skipped.
				for (int index = 0; index < raidPartyMemberCount; ++index)
				{
					Supporter raidMember = raidParty.getMember(index);
					if (null == raidMember || raidMember.dataCode == default(DataCode.Value))
						continue;

					DataCode.Value dataCode = raidMember.dataCode;
					if (!aliveRaidSupporters.ContainsKey(dataCode))
					{
						raidParty.removeMember(dataCode);
					}
				}

				formation.formUp(raidParty);

				// Survivors get their saved vitals back. Turning off pacifism and aggro-ignoring
				// lets them fight and draw aggro again.
				foreach (var supporter in formation.supporters)
				{
					if (!aliveRaidSupporters.ContainsKey(supporter.supporter.dataCode))
						continue;

					applySuppoterVital(supporter, aliveRaidSupporters[supporter.supporter.dataCode]);
					supporter.isPacifist = false;
					supporter.cachedNpcAI.ignoreAggro(false);
				}
			}
			else if (supporterType == TutorialManager.BasicTutorialSupporterType.NormalParty)
			{
				// A slot that was not recorded passes null to formUp, so that slot stays empty.
				Supporter mainSupporter = aliveNormalSupporters.ContainsKey(NormalPartySlot.Main) ? Singleton<Account>.instance.mainSupporter : null;
				Supporter subSupporter = aliveNormalSupporters.ContainsKey(NormalPartySlot.Sub) ? Singleton<Account>.instance.subSupporter : null;
				Supporter friendSupporter = aliveNormalSupporters.ContainsKey(NormalPartySlot.Friend) ? Singleton<Account>.instance.friendSupporter : null;

				formation.formUp(mainSupporter, subSupporter, friendSupporter);

				if (aliveNormalSupporters.ContainsKey(NormalPartySlot.Main))
				{
					applySuppoterVital(NormalPartySlot.Main, formation.mainSupporterNpc, aliveNormalSupporters[NormalPartySlot.Main]);
					Npc npc = formation.mainSupporterNpc;
					npc.isPacifist = false;
					npc.cachedNpcAI.ignoreAggro(false);
				}

				if (aliveNormalSupporters.ContainsKey(NormalPartySlot.Sub))
				{
					applySuppoterVital(NormalPartySlot.Sub, formation.subSupporterNpc, aliveNormalSupporters[NormalPartySlot.Sub]);
					Npc npc = formation.subSupporterNpc;
					npc.isPacifist = false;
					npc.cachedNpcAI.ignoreAggro(false);
				}

				if (aliveNormalSupporters.ContainsKey(NormalPartySlot.Friend))
				{
					applySuppoterVital(NormalPartySlot.Friend, formation.friendSupporterNpc, aliveNormalSupporters[NormalPartySlot.Friend]);
					Npc npc = formation.friendSupporterNpc;
					npc.isPacifist = false;
					npc.cachedNpcAI.ignoreAggro(false);
				}
			}

			// Both records are cleared here, so a second enable starts from empty records.
			aliveNormalSupporters.Clear();
			aliveRaidSupporters.Clear();
		}

		private void addAliveSupporter( NormalPartySlot slot, AvatarStats stats )
		{
			// A slot still recorded from an enable whose disable was refused takes the new vitals.
			aliveNormalSupporters[slot] = new VitalPoints(stats);
		}
		private void addAliveSupporter( DataCode.Value dataCode, AvatarStats stats )
		{
			aliveRaidSupporters[dataCode] = new VitalPoints(stats);
		}
		
		private void applySuppoterVital(NormalPartySlot  slot, Npc npcSupporter, VitalPoints  points)
		{
			applySuppoterVital (npcSupporter, points);
		}
		
		/// <summary>
		/// Both gaps are measured from max, not from current values. Example: maxHp 1000 and saved
		/// 600 decreases hp by 400. Saved 1200 raises maxHp to 1200 and increases hp by 200. If
		/// they are equal, nothing changes. Cp follows the same steps.
		/// </summary>
		private void applySuppoterVital(Npc npcSupporter, VitalPoints points)
		{
            // Hp
			if (npcSupporter.avatarStats.maxHp > points.hp)
			{
				npcSupporter.avatarStats.decreaseHp(npcSupporter.avatarStats.maxHp - points.hp, false);
			}
			else if (npcSupporter.avatarStats.maxHp < points.hp)
			{
				int hp = points.hp - npcSupporter.avatarStats.maxHp;

				npcSupporter.avatarStats.maxHp = points.hp;
				npcSupporter.avatarStats.increaseHp(hp);
			}
            
            // Cp
			if (npcSupporter.avatarStats.maxCp > points.cp)
			{
				npcSupporter.avatarStats.decreaseCp(npcSupporter.avatarStats.maxCp - points.cp);
			}
			else if (npcSupporter.avatarStats.maxCp < points.cp)
			{
				int cp = points.cp - npcSupporter.avatarStats.maxCp;

				npcSupporter.avatarStats.maxCp = points.cp;
				npcSupporter.avatarStats.increaseCp(cp);
			}
		}
	}
}
