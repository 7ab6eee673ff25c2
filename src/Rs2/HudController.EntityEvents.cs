/*
 * Routes game entity events (skill casts, buff changes, deaths, revivals, spawns, transforms and
 * pings) to the matching HUD widgets: skill buttons, player, supporter and pet portraits, buff
 * icon grids and the target portrait. Most handlers look up the entity's portrait and return
 * quietly when there is none. The buff handlers stop once PlayManager reports the stage finished,
 * and they also mirror the change into the target portrait's grid when the entity is the current
 * target. playerEntered assigns _localPlayer, which skillCasted reads for computed cooldowns, so
 * the local player must enter before its first non-fixed cast.
 */
using UnityEngine;




namespace Rs2
{
	public partial class HudController : MonoSingleton<HudController>
	{
		#region SkillCasted
		public void skillCasted(int skillNumber, SkillTemplate skillTemplate, int fixedCooldownTime = 0)
		{
			// Skill number 20 is recorded as a transformation in the clear result analysis, and
			// every other number as a skill use, even when no button below matches.
			if (skillNumber == 20)
			{
				(MonoSingleton<PlayManager>.instance).clearResultAnalysis.transformed();
			}
			else
			{
				(MonoSingleton<PlayManager>.instance).clearResultAnalysis.useSkill();
			}

			// Buttons are searched in order: grab button, then transform button, then the first
			// matching entry in skillButtons; with no match, no cooldown is shown.
			SkillButton skillButton = null;
			if (this.grabButton.skillNumber == skillNumber)
			{
				skillButton = this.grabButton;
				// A grab cast ends any held grab press.
				isGrabButtonPressing = false;
			}
			else if (this.transformButton.skillNumber == skillNumber)
			{
				skillButton = this.transformButton;
			}
			else
			{
				for (int i = 0; i < this.skillButtons.Length; i++)
				{
					SkillButton button = this.skillButtons[i];

					if (button.skillNumber == skillNumber)
					{
						skillButton = button;
						break;
					}
				}
			}
			if (skillButton != null)
			{
				// A positive fixedCooldownTime wins: 5 becomes 5f with the fixed flag set. A value
				// of 0 or less falls back to the local avatar's stats for this template.
				bool hasFixedCooldown = fixedCooldownTime > 0;
				float cooldownTime;
				if (hasFixedCooldown)
				{
					cooldownTime = fixedCooldownTime;
				}
				else
				{
					// Reads _localPlayer, which is only assigned in playerEntered for the local
					// player.
					cooldownTime = (this._localPlayer.avatarStats.getCooldownTime(skillTemplate));
				}
				skillButton.pressed(cooldownTime, hasFixedCooldown);
			}
		}
		#endregion

		#region supporterSkillCasted
		public void supporterSkillCasted(Npc supporter, SkillTemplate skillTemplate, int fixedCooldownTime)
		{
			Player owner = supporter.summoner as Player;
			// Casts by supporters of other players are ignored; a summoner that is not a Player
			// gives null and still passes.
			if (owner != null && owner != MonoSingleton<PlayManager>.instance.localPlayer)
			{
				return;
			}

			SupporterPortrait supporterPortrait = getSupporterPortrait(supporter);
			if (supporterPortrait == null)
			{
				return;
			}

			supporterPortrait.skillCasted(skillTemplate, fixedCooldownTime);
		}
		#endregion

		#region petSkillCasted
		public void petSkillCasted(PetEntity pet, SkillTemplate skillTemplate, int fixedCooldownTime)
		{
			PetPortrait petPortrait = this.getPetPortrait(pet);
			if (petPortrait == null)
			{
				return;
			}
			petPortrait.skillCasted(skillTemplate, fixedCooldownTime);
		}
		#endregion

		#region leveledUp
		public void leveledUp(Rs2.Player localPlayer)
		{
			MonoSingleton<HudController>.instance.showTopCenterMessage("LEVEL UP!", Colors.xpColor, 1f);
		}
		#endregion

		#region pong
		public void pong(Player player, uint pingTime)
		{
			PlayerPortrait playerPortrait = this.getPlayerPortrait(player);
			if (playerPortrait == null)
			{
				return;
			}
			playerPortrait.pong(pingTime);
		}
		#endregion

		#region buffAdded
		public void buffAdded(BaseEntity entity, Buff buff)
		{
			if (MonoSingleton<PlayManager>.instance.isFinished) return; // 스테이지 클리어 후에는 버프 UI 표시 하지 않음

			// The portrait effect is switched on even for buffs that never get an icon.
			this.setPortraitBuffFx(entity, buff.buffTemplate.partraitFxType, true);

			if (!buff.shouldDisplay)
			{
				return;
			}

			BuffIconGrid buffIconGrid = this.getBuffGrid(entity);
			if (buffIconGrid != null)
			{
				buffIconGrid.addBuff(buff);
			}
			// The target portrait keeps its own grid, so a targeted entity's buff is added both to
			// its own portrait and to the target view.
			if (this.shouldUpdateTarget())
			{
				if (entity == this.targetPortrait.currentTarget)
				{
					if (this.targetPortrait.buffGrid != null)
					{
						this.targetPortrait.buffGrid.addBuff(buff);
					}
				}
			}
		}
		#endregion

		#region buffRemoved
		public void buffRemoved(BaseEntity entity, Buff buff)
		{
			if (MonoSingleton<PlayManager>.instance.isFinished)
			{
				return;
			}

			// Mirrors buffAdded so the portrait effect turned on there is turned off here.
			setPortraitBuffFx(entity, buff.buffTemplate.partraitFxType, false);

			if (!buff.shouldDisplay)
			{
				return;
			}

			BuffIconGrid buffIconGrid = this.getBuffGrid(entity);
			if (buffIconGrid != null)
			{
				buffIconGrid.removeBuff(buff);
			}

			if (this.shouldUpdateTarget())
			{
				if (entity == this.targetPortrait.currentTarget)
				{
					this.targetPortrait.buffGrid.removeBuff(buff);
				}
			}
		}
		#endregion

		#region buffOverapped
		/// <summary>
		/// Only buffs flagged isNotOnce refresh their icon on overlap; portrait effects are left
		/// unchanged here.
		/// </summary>
		public void buffOverapped(BaseEntity entity, Buff buff)
		{
			if (MonoSingleton<PlayManager>.instance.isFinished)
			{
				return;
			}
			if (!buff.isNotOnce)
			{
				return;
			}
			BuffIconGrid buffIconGrid = this.getBuffGrid(entity);
			if (buffIconGrid != null)
			{
				buffIconGrid.overapBuff(buff);
			}
			if (this.shouldUpdateTarget())
			{
				if (entity == this.targetPortrait.currentTarget)
				{
					this.targetPortrait.buffGrid.overapBuff(buff);
				}
			}
		}
		#endregion

		#region getBuffGrid
		/// <summary>
		/// Only players and supporters have a grid; null, cinema entities and other NPCs give null,
		/// and the buff handlers then skip the portrait grid.
		/// </summary>
		private BuffIconGrid getBuffGrid(BaseEntity entity)
		{
			if (entity == null)
			{
				return null;
			}

			if (entity.isCinemaEntity)
			{
				return null;
			}

			if (!entity.isPlayer)
			{
				if (entity.isSupporter)
				{
					SupporterPortrait supporterPortrait = this.getSupporterPortrait(entity);
					return (supporterPortrait != null) ? supporterPortrait.buffGrid : null;
				}

				return null;
			}

			PlayerPortrait playerPortrait = this.getPlayerPortrait(entity as Player);
			return (playerPortrait != null) ? playerPortrait.buffGrid : null;
		}
		#endregion

		#region setPortraitBuffFx
		/// <summary>
		/// Uses the same entity routing as getBuffGrid, but toggles the portrait effect instead of
		/// returning a grid.
		/// </summary>
		private void setPortraitBuffFx(BaseEntity entity, PortraitFxType fxType, bool isOn)
		{
			if (entity == null)
			{
				return;
			}

			if (entity.isCinemaEntity)
			{
				return;
			}

			if (!entity.isPlayer)
			{
				if (entity.isSupporter)
				{
					SupporterPortrait supporterPortrait = this.getSupporterPortrait(entity);
					if (supporterPortrait != null)
					{
						supporterPortrait.setBuffEffect(fxType, isOn);
					}
				}
				return;
			}

			PlayerPortrait playerPortrait = this.getPlayerPortrait(entity as Player);
			if (playerPortrait != null)
			{
				playerPortrait.setBuffEffect(fxType, isOn);
			}
		}
		#endregion

		#region playerDied
		/// <summary>
		/// Returns true only when the local player's dead state was shown. A remote player's death
		/// marks its portrait and returns false. A local death in a duel or guild total war without
		/// revival hides the evade marker and then returns false.
		/// </summary>
		public bool playerDied(BaseEntity entity)
		{
			if (!entity.isPlayer)
			{
				return false;
			}

			if ((MonoSingleton<PlayManager>.instance).isFinished)
			{
				return false;
			}

			if (!entity.isLocalPlayer())
			{
				PlayerPortrait playerPortrait = this.getPlayerPortrait(entity as Player);
				if (playerPortrait != null)
				{
					playerPortrait.died();
				}
				return false;
			}

			// Runs before the game mode checks, so the evade marker is hidden even when the dead
			// state is not shown.
			this.hideEvadeMarker();

			GameMode currentGameMode = (MonoSingleton<PlayManager>.instance).currentGameMode;

			if (currentGameMode.canRevive() == false)
			{
				StageType.Value stageType = currentGameMode.getType();

				if (StageType.isDuals(stageType))
				{
					return false;
				}

				if (StageType.isGuildTotalWar(stageType))
				{
					return false;
				}
			}

			this.updateDeadState(true);
			return true;
		}
		#endregion

		#region revived
		public void revived(BaseEntity entity)
		{
			if (entity.isPlayer)
			{
				PlayerPortrait playerPortrait = this.getPlayerPortrait(entity as Player);
				if (playerPortrait != null)
				{
					playerPortrait.revived();
				}
			}
		}
		#endregion

		#region playerEntered
		/// <summary>
		/// Dummy players get no portrait, level or button setup, but still start the supporter turn
		/// coroutine below.
		/// </summary>
		public void playerEntered(Player player, TeamType teamType, string accountNick)
		{
			if (player.isDummy == false)
			{
				this.updateLevel(player);

				PlayerPortrait playerPortrait = this.getPlayerPortrait(player);
				playerPortrait.updatePortrait(player);
				playerPortrait.changeName(accountNick);

				StageType.Value stageType = MonoSingleton<SceneManager>.instance.currentStageType;

				if (player.isLocalPlayer())
				{
					// The drag attack controller is attached only in these stage types, using the
					// stage type from SceneManager.
					if (stageType == StageType.Value.Mission
						|| stageType == StageType.Value.DailyDungeon
						|| stageType == StageType.Value.Dual
						|| stageType == StageType.Value.Tower
						|| stageType == StageType.Value.GuildTotalWar
						|| stageType == StageType.Value.ExpeditionBattle
						|| stageType == StageType.Value.EventDungeon
						|| StageType.isMultiPlayRaid(stageType)
						|| StageType.isMultiPlayDual(stageType))
					{
						this.setDragAttackControllerForPlayer(player, teamType, playerPortrait);
					}

					_localPlayer = player;

					// Gold is checked against this controller's own currentStageType;
					// updateGold(0) refreshes the display without changing the amount.
					if (StageType.canGainGold(this.currentStageType) == true)
					{
						updateGold(0);
					}

					// Skill and potion buttons are rebuilt after _localPlayer is assigned.
					this.initSkillButtons();
					this.initPotionButtons();
				}
			}

			// Each call starts a new coroutine instance, one per entering player.
			base.StartCoroutine(this.updateSupporterTurnState());
		}
		#endregion

		#region supporterSpawned
		public void supporterSpawned(Npc npc, int raidPartyIndex = -1)
		{
			// A respawn of an NPC already in the map replaces its entry, so the map keeps one
			// portrait per NPC.
			SupporterPortrait supporterPortrait = getEmptySupporterPortrait(npc, raidPartyIndex);
			supporterPortrait.initialize(npc, raidPartyIndex);

			if (this._supporterPortraitMap.ContainsKey(npc))
			{
				this._supporterPortraitMap[npc] = supporterPortrait;
			}
			else
			{
				this._supporterPortraitMap.Add(npc, supporterPortrait);
			}
		}
		#endregion

		#region petSpawned
		public void petSpawned(PetEntity pet)
		{
			// Same replace-or-add rule as supporterSpawned, keyed by pet.
			PetPortrait petPortrait = getEmptyPetPortrait(pet);
			petPortrait.initialize(pet);

			if (this._petPortraitMap.ContainsKey(pet))
			{
				this._petPortraitMap[pet] = petPortrait;
			}
			else
			{
				this._petPortraitMap.Add(pet, petPortrait);
			}
		}
		#endregion

		#region partySupporterSpawned
		public void partySupporterSpawned(Npc npc, int raidPartyIndex)
		{
			// The party flag is set before the supporter portrait is filled.
			this._isPartyAvailable = true;
			this.supporterSpawned(npc, raidPartyIndex);
		}
		#endregion

		#region transformActivated
		public void transformActivated(Player player)
		{
			// Only the local player rebuilds its skill buttons and plays the cut scene; the
			// portrait refresh below runs for any player.
			if (player.isLocalPlayer())
			{
				this.initSkillButtons();
				playCutScene(player);
			}
			PlayerPortrait playerPortrait = this.getPlayerPortrait(player);
			playerPortrait.updatePortrait(player);
		}
		#endregion

		#region transformDeactivated
		public void transformDeactivated(Player player)
		{
			if (player.isLocalPlayer())
			{
				// Rebuilds the local skill buttons after the transform ends, without a cut scene.
				this.initSkillButtons();
			}
			PlayerPortrait playerPortrait = this.getPlayerPortrait(player);
			playerPortrait.updatePortrait(player);
		}
		#endregion
	}
}
