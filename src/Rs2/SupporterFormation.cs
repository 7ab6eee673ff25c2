/*
 * Keeps a leader Player's supporter NPCs in a formation around it. It spawns them through
 * PlayManager or SquareManager at set angles and distance from the leader, and passes leader
 * events (movement, aggro, revival, buffs, host migration) to each supporter in _supporters.
 * leaderMoved, teleportSupporters and playFinished pick each supporter's angle from
 * _currentSupportersFormAngle by its position in that list, so formUp or addSupporter must set the
 * table first. When the owner controls the NPCs, a coroutine per supporter runs on the owner and
 * teleports strays back; dismiss despawns everyone and stops those coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
	public class SupporterFormation
	{
		/// <summary>
		/// Angles used when a friend supporter is present: index 0 main, 1 sub, 2 friend. Each is
		/// passed with _keepDistanceToLeader to Position.getDestination.
		/// </summary>
		private static readonly float[] friendSupportersFormAngle = new float[3]{ 230f, 120f, 180f };
		/// <summary>
		/// Used without a friend supporter and for raid parties; its five entries cover member
		/// indices 0 to 4.
		/// </summary>
		private static readonly float[] normalSupportersFormAngle = new float[5]{225f, 135f, -80f, 80f, 180f};

		private Player _owner;
		/// <summary>
		/// Set to 2.5 for normal and remote supporters and 3 for raid parties. followLeader uses it
		/// as is, shouldTeleport doubles it and a forced teleport halves it.
		/// </summary>
		private float _keepDistanceToLeader;
		private List<Npc> _supporters = new List<Npc>();
		private float[] _currentSupportersFormAngle;
		/// <summary>
		/// Npc code spawned for each normal slot, which spawnNotFormedUpSupporters compares against
		/// _supporters to find supporters to respawn. A slot already present is never overwritten,
		/// and dismiss leaves these entries in place.
		/// </summary>
		private Dictionary<NormalPartySlot, DataCode.Value> _spawnedSupporters = new Dictionary<NormalPartySlot, DataCode.Value>();
		/// <summary>
		/// Handles returned by the owner's StartCoroutine, kept so dismiss can stop the follow
		/// checks on the same MonoBehaviour.
		/// </summary>
		private List<Coroutine> _checkSupporterCoroutines = new List<Coroutine>();

		public SupporterFormation(Player leader)
		{
			_owner = leader;
		}


		public Npc mainSupporterNpc { get; private set; }
		public Npc subSupporterNpc { get; private set; }
		public Npc friendSupporterNpc { get; private set; }

		/// <summary>
		/// Returns a List enumerator over the live list, so adding or removing supporters during
		/// enumeration makes MoveNext throw InvalidOperationException.
		/// </summary>
		public List<Npc>.Enumerator supporters
		{ 
			get{ 
				return _supporters.GetEnumerator(); 
			}
		}

		public void formUp(Supporter mainSupporter, Supporter subSupporter, Supporter friendSupporter = null)
		{
			// A friend supporter switches to the three-angle table so that the friend takes index
			// 2.
			_currentSupportersFormAngle = friendSupporter == null? normalSupportersFormAngle: friendSupportersFormAngle;

			spawnSupporters(mainSupporter, subSupporter, friendSupporter);
			// Runs after spawning so the new NPCs get the leader-based speed.
			updateSupportersMoveSpeed();
		}

		public void formUp(RaidParty raidParty)
		{
			_currentSupportersFormAngle = normalSupportersFormAngle;

			spawnParty(raidParty);
			updateSupportersMoveSpeed();
		}

		public void dismiss()
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];

				// Under PlayManager, each supporter's summonees are despawned before the supporter
				// itself; under SquareManager only the supporter is despawned.
				if (MonoSingleton<PlayManager>.hasInstance())
				{
					supporterNpc.despawnSummoness();
					MonoSingleton<PlayManager>.instance.despawn(supporterNpc);
				}
				else if (MonoSingleton<SquareManager>.hasInstance())
					MonoSingleton<SquareManager>.instance.despawn(supporterNpc);
			}

			_supporters.Clear();

			// The follow checks of the dismissed supporters end with them.
			for (int i = 0, max = _checkSupporterCoroutines.Count; i < max; i++)
				_owner.StopCoroutine(_checkSupporterCoroutines[i]);
			_checkSupporterCoroutines.Clear();

			mainSupporterNpc = null;
			subSupporterNpc = null;
		}

		public void addSupporter(Npc npcSupporter, Supporter supporter, int memberIndex)
		{
			// Leaves _currentSupportersFormAngle as it is, so an earlier formUp must have chosen
			// the table that memberIndex reads.
			_keepDistanceToLeader = 2.5f;

			spawnRemoteSupporter(npcSupporter, supporter, memberIndex);
			updateSupportersMoveSpeed();
		}

		public void reviveSupporters(float hpRate)
		{
			// Brings back any formed-up main or sub supporter that is no longer in the list before
			// reviving.
			spawnNotFormedUpSupporters();

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				if (supporterNpc.isDead())
				{
					supporterNpc.revive(hpRate);

					if (_owner.isLocalPlayer())
						supporterNpc.showAllyMark();
				}
				else
				{
					supporterNpc.summonerRevived();
				}
			}

			// A forced teleport skips canTeleport and uses half the keep distance, so 2.5 becomes
			// 1.25, pulling everyone close to the revived leader.
			teleportSupporters(force: true);
		}

		public void refillPoints()
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				if (!supporterNpc.isDead())
					supporterNpc.refillPoints(1f, true);
			}
		}

		public void teleportSupporters(bool force = false, bool shouldTeleportCorpse = false)
		{
			// Only the side that controls the owner moves supporters.
			if (!_owner.shouldControl())
				return;

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				teleportSupporter(supporterNpc, _currentSupportersFormAngle[i], force, shouldTeleportCorpse);
			}
		}

		public void suicideAll()
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				supporterNpc.suicide(false);
			}
		}

		public void applyPassiveBuff(PassiveSkillTemplate passiveSkillTemplate, BaseEntity caster = null)
		{
			// Without an explicit caster the buff counts as the leader's.
			if (caster == null)
				caster = _owner;

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				// When one of the supporters is the caster, it is skipped, so it does not apply
				// its passive to itself.
				if (_owner != caster && supporterNpc == caster)
					continue;

				supporterNpc.cachedSkill.buffController.applyPassiveSkillBuffFrom(caster, passiveSkillTemplate, false);
			}
		}

		public void applyConsumableItemEffect(ConsumableItemTemplate itemTemplate)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				if (supporterNpc.isDead())
					continue;

				supporterNpc.cachedCharacterSkill.applyConsumableItemEffect(itemTemplate);
			}
		}

		public void fillSupporters(HashSet<BaseEntity> entities)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				if (!entities.Contains(npc))
					entities.Add(npc);
			}
		}

		public void leaderMoved()
		{
			if (!_owner.shouldControl())
				return;

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				followLeader(supporterNpc, _currentSupportersFormAngle[i]);
			}
		}

		public void leaderAggroGotFrom(BaseEntity entity)
		{
			if (!_owner.shouldControl())
				return;

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				// Only tanker and dealer supporters gain threat on the leader's attacker, 1 point
				// each.
				if (!npc.isTankerType && !npc.isDealerType)
					continue;

				npc.cachedNpcAI.addThreatWhenLeaderGotAggro(entity, 1);
			}
		}

		public void leaderTransformActivated()
		{
			updateSupportersMoveSpeed();
		}

		public void leaderTransformDeactivated()
		{
			updateSupportersMoveSpeed();
		}

		public void leaderLeft()
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				supporterNpc.suicide(true);
			}
		}

		public void supporterDied(BaseEntity diedSupporter)
		{
			// Assumes PlayManager exists whenever the owner is the local player.
			if (_owner.isLocalPlayer())
				MonoSingleton<PlayManager>.instance.clearResultAnalysis.supporterDied();

			// Strips buffs the dead supporter gave to the leader and to each other living
			// supporter.
			_owner.cachedCharacterSkill.buffController.unapplyBuffsFrom(diedSupporter);

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				if (npc != diedSupporter && !npc.isDead())
					npc.cachedCharacterSkill.buffController.unapplyBuffsFrom(diedSupporter);
			}
		}

		public void applyPassiveSkillsEachOther(BaseEntity revivedSupporter)
		{
			BaseCharacter revivedCharacter = revivedSupporter as BaseCharacter;

			int max = _supporters.Count;
			for (int i = 0; i < max; i++)
			{
				Npc npc = _supporters[i];
				if (npc == revivedSupporter)
					continue;

				if (npc.isDead())
					continue;

				// Passives are activated both ways between the revived supporter and each other
				// living supporter.
				revivedCharacter.cachedCharacterSkill.activatePassiveSkillsTo(npc);
				npc.cachedCharacterSkill.activatePassiveSkillsTo(revivedSupporter);
			}
		}

		public void playFinished()
		{
			if (!_owner.shouldControl())
				return;

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc supporterNpc = _supporters[i];
				if (supporterNpc.isDead())
					continue;

				supporterNpc.headMessage.hide();

				NpcAiState aiState = supporterNpc.cachedNpcAI.currentState;
				// Living supporters still busy in their AI are sent a rest trigger before they are
				// sent back to formation.
				if (!aiState.isIdling() && !aiState.isDead())
					supporterNpc.cachedNpcAI.trigger(NpcAiTriggerId.rest);

				followLeader(supporterNpc, _currentSupportersFormAngle[i]);
			}
		}

		public void hostMigrated()
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				npc.hostMigrated();
			}
		}

		public void aiReplaced(bool hasAuthority)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				npc.aiReplaced(hasAuthority);
			}
		}

		public bool hasMember()
		{
			return _supporters.Count > 0;
		}

		public bool isSupporter(BaseEntity entity)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				if (npc == entity)
					return true;
			}

			return false;
		}

		public bool isSupporter(DataCode.Value npcCode)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				if (npc.npcTemplate.npcCode == npcCode)
					return true;
			}

			return false;
		}

		public bool isHpRateBelow(float hpRate)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				if (npc.isDead())
					continue;

				// The threshold is inclusive and dead supporters are ignored. An empty list
				// returns false.
				if (npc.getHpRate() <= hpRate)
					return true;
			}

			return false;
		}

		public int getMainSupporterGroupCode()
		{
			// 0 means no main supporter has been spawned.
			if (null == mainSupporterNpc)
				return 0;

			return mainSupporterNpc.npcTemplate.npcGroupCode;
		}

		public int getSubSupporterGroupCode()
		{
			if (null == subSupporterNpc)
				return 0;

			return subSupporterNpc.npcTemplate.npcGroupCode;
		}

		private void spawnParty(RaidParty raidParty)
		{
			_keepDistanceToLeader = 3f;

			Supporter[] members = raidParty.getMembers();
			for (int i = 0; i < members.Length; i++)
			{
				Supporter supporter = members[i];
				if (supporter == null)
					continue;

				// The array index is the member index, so null slots leave gaps and index i still
				// picks angle i from the five-entry table.
				spawnSupporter(supporter, i, isRaidParty: true);
			}
		}

		private void spawnSupporters(Supporter mainSupporter, Supporter subSupporter, Supporter friendSupporter)
		{
			_keepDistanceToLeader = 2.5f;

			if (mainSupporter != null)
			{
				// Fixed indices 0, 1 and 2 pick the angles. With a friend: main 230, sub 120,
				// friend 180.
				mainSupporterNpc = spawnSupporter(mainSupporter, 0, false);
				addSpawnedSupporter(mainSupporterNpc, NormalPartySlot.Main);
			}

			if (subSupporter != null)
			{
				subSupporterNpc = spawnSupporter(subSupporter, 1, false);
				addSpawnedSupporter(subSupporterNpc, NormalPartySlot.Sub);
			}

			if (friendSupporter != null)
			{
				friendSupporterNpc = spawnSupporter(friendSupporter, 2, false);
				addSpawnedSupporter(friendSupporterNpc, NormalPartySlot.Friend);
			}
		}

		private Npc spawnSupporter(Supporter supporter, int memberIndex, bool isRaidParty)
		{
			Npc supporterNpc = null;
			// Supporters face the same way as the leader when they spawn.
			Quaternion spawnRotation = _owner.cachedTransform.rotation;
			float formationAngle = _currentSupportersFormAngle[memberIndex];
			if (MonoSingleton<PlayManager>.hasInstance())
			{
				Vector3 spawnPosition = Position.getDestination(_owner.cachedTransform, formationAngle, _keepDistanceToLeader);
				supporterNpc = MonoSingleton<PlayManager>.instance.spawnSupporter(supporter, spawnPosition, spawnRotation, _owner);
			}
			else if (MonoSingleton<SquareManager>.hasInstance())
			{
				Vector3 spawnPosition = Position.getDestination(_owner.cachedTransform, formationAngle, _keepDistanceToLeader);
				supporterNpc = MonoSingleton<SquareManager>.instance.spawnSupporter(supporter, spawnPosition, spawnRotation, _owner);
			}

			supporterSpawned(supporterNpc, supporter, memberIndex, formationAngle, isRaidParty);
			return supporterNpc;
		}

		/// <summary>
		/// For an NPC already spawned elsewhere, only its position and rotation are set before it
		/// is registered.
		/// </summary>
		private void spawnRemoteSupporter(Npc supporterNpc, Supporter supporter, int memberIndex)
		{
			float formationAngle = _currentSupportersFormAngle[memberIndex];
			supporterNpc.setPosition(Position.getDestination(_owner.cachedTransform, formationAngle, _keepDistanceToLeader));
			supporterNpc.setRotation(_owner.cachedTransform.rotation);

			supporterSpawned(supporterNpc, supporter, memberIndex, formationAngle);
		}

		private void supporterSpawned(Npc supporterNpc, Supporter supporter, int memberIndex, float formationAngle, bool isRaidParty = false)
		{
			_supporters.Add(supporterNpc);

			// Follow checks only run where this side controls the owner; other sides only mirror
			// positions.
			if (_owner.shouldControl())
				_checkSupporterCoroutines.Add(_owner.StartCoroutine(doCheckSupporter(supporterNpc, formationAngle)));

			if (!MonoSingleton<HudController>.hasInstance())
				return;

			if (isRaidParty)
			{
				if (_owner.isLocalPlayer())
					MonoSingleton<HudController>.instance.partySupporterSpawned(supporterNpc, memberIndex);
			}
			else
			{
				// Outside raid parties, the HUD is told with index -1 and without checking for the
				// local player.
				MonoSingleton<HudController>.instance.supporterSpawned(supporterNpc, -1);
			}
		}

		private void followLeader(Npc member, float formationAngle)
		{
			NpcAiState aiState = member.cachedNpcAI.currentState;

			// Supporters fighting, retreating or unable to move are left alone.
			if (aiState.isCombating())
				return;

			if (aiState.isRetreating())
				return;

			if (!member.canMove())
				return;

			float keepDistance = _keepDistanceToLeader;
			float sqrDistanceLeader = Vector.getSqrDistanceXZ(_owner.cachedTransform, member.cachedTransform);
			// Comparing squared XZ distances avoids a square root. With a keep distance of 2.5, a
			// supporter 2 away stays put and one 3 away walks to its formation point.
			if (sqrDistanceLeader < keepDistance * keepDistance)
				return;

			Vector3 destination = Position.getDestination(_owner.cachedTransform, formationAngle, _keepDistanceToLeader);
			member.cachedNpcMovement.moveAgentTo(destination);
		}

		private void teleportSupporter(Npc member, float formationAngle, bool force = false, bool shouldTeleportCorpse = false)
		{
			// A forced teleport only skips corpses, unless shouldTeleportCorpse is set; a normal
			// teleport needs canTeleport.
			if (force)
			{
				if (!shouldTeleportCorpse && member.isDead())
					return;
			}
			else if (!canTeleport(member))
			{
				return;
			}

			float keepDistanceToLeader = _keepDistanceToLeader;
			if (force)
				keepDistanceToLeader *= 0.5f;

			member.cachedCharacterMovement.teleportToward(_owner, formationAngle, keepDistanceToLeader);

			if (member.summonees == null)
				return;

			List<BaseEntity>.Enumerator enumerator = member.summonees.GetEnumerator();
			while (enumerator.MoveNext())
			{
				BaseEntity summonee = enumerator.Current;
				if (summonee.isDead())
					continue;

				if (!summonee.hasMovement())
					continue;

				// Living, mobile summonees land 0.7 from their summoner at a random angle between
				// -80 and 80.
				float randomAngle = Random.Range(-80f, 80f);

				BaseCharacter summoneeCharacter = summonee as BaseCharacter;
				summoneeCharacter.cachedCharacterMovement.teleportToward(member, randomAngle, 0.7f);
			}
		}

		private void updateSupportersMoveSpeed()
		{
			// Supporters run 1% faster than the leader so they can catch up, and they copy its
			// current speed rate.
			float moveSpeed = _owner.cachedCharacterMovement.runSpeed * 1.01f;
			float speedRate = _owner.cachedCharacterMovement.speedRate;

			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				Npc npc = _supporters[i];
				CharacterMovement npcMovement = npc.cachedCharacterMovement;
				npcMovement.setSpeed(moveSpeed, speedRate);
			}
		}

		private bool canTeleport(Npc member)
		{
			// Teleport needs control of the owner, a living supporter that is not standing by, and
			// an AI that is idling or returning home.
			if (!_owner.shouldControl())
				return false;

			if (member.isDead())
				return false;
			
			if (member.currentState.isStandingBy())
				return false;

			NpcAiState supporterAiState = member.cachedNpcAI.currentState;
			if (supporterAiState.isReturningToHome())
				return true;

			if (supporterAiState.isIdling())
				return true;

			return false;
		}

		private bool shouldTeleport(Npc member)
		{
			if (!canTeleport(member))
				return false;

			if (MonoSingleton<GameManager>.instance.isCinemaPlaying)
				return false;

			// Only supporters beyond twice the keep distance qualify: with 2.5, more than 5 units
			// away on the XZ plane.
			float keepDistance = _keepDistanceToLeader * 2f;
			float sqrDistanceLeader = Vector.getSqrDistanceXZ(_owner.cachedTransform, member.cachedTransform);
			if (sqrDistanceLeader < keepDistance * keepDistance)
				return false;

			return true;
		}

		private void addSpawnedSupporter(Npc supporterNpc, NormalPartySlot slot)
		{
			if (null == supporterNpc)
				return;

			// The first NPC recorded for a slot wins; later formUps do not replace it.
			if (_spawnedSupporters.ContainsKey(slot))
				return;

			_spawnedSupporters.Add(slot, supporterNpc.npcTemplate.npcCode);
		}

		private bool isInSuppterList(DataCode.Value npcCode)
		{
			for (int i = 0, max = _supporters.Count; i < max; i++)
			{
				if (_supporters[i].npcTemplate.npcCode == npcCode)
					return true;
			}

			return false;
		}

		private void spawnNotFormedUpSupporters()
		{
			// Equal counts are taken to mean every formed-up supporter is still present.
			if (_spawnedSupporters.Count == _supporters.Count)
				return;

			Account account = Singleton<Account>.instance;	

			// Missing supporters are respawned from the account's current main and sub supporters,
			// not from the ones first formed up.
			Supporter mainSupporter = account.mainSupporter;
			Supporter subSupporter = account.subSupporter;
			
			var enumerator = _spawnedSupporters.GetEnumerator();
			while(enumerator.MoveNext())
			{
				var element = enumerator.Current;

				if (isInSuppterList(element.Value))
					continue;

				var slot = element.Key;
				// The slot's enum value, cast to byte, becomes the member index that selects the
				// formation angle. Only Main and Sub slots are respawned.
				if (slot == NormalPartySlot.Main)
					spawnSupporter(mainSupporter, (byte)slot, false);
				else if (slot == NormalPartySlot.Sub)
					spawnSupporter(subSupporter, (byte)slot, false);
			}

			updateSupportersMoveSpeed();
		}

		private IEnumerator doCheckSupporter(Npc member, float formationAngle)
		{
			float delay = 0f;
			WaitForSeconds delayTime = new WaitForSeconds(1f);

			while (true)
			{
				// Checks once per frame, adding that frame's time to a timer that only grows while
				// the supporter keeps qualifying for a teleport.
				yield return null;

				delay += Time.deltaTime;

				if (shouldTeleport(member))
				{
					// The supporter must stay far for 2.5 seconds in a row. At 60 fps that takes
					// about 150 frames, and any frame where it does not qualify resets the timer.
					bool hasReached = delay >= 2.5f;
					if (hasReached)
					{
						teleportSupporter(member, formationAngle, false, false);
						delay = 0f;

						// After a teleport, checks pause for one second so the supporter can
						// settle.
						yield return delayTime;
					}
				}
				else
				{
					delay = 0f;
				}

				// The loop only ends once PlayManager reports the play finished; under
				// SquareManager it runs until stopped by dismiss.
				if (MonoSingleton<PlayManager>.hasInstance() && MonoSingleton<PlayManager>.instance.isFinished)
					break;
			}

			yield return delayTime;

			// One last teleport a second after the finish pulls the supporter back into formation,
			// still subject to canTeleport.
			teleportSupporter(member, formationAngle, false, false);
		}
	}
}
