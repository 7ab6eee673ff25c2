/*
 * Base class for stage rules: each subclass supplies getType, and that type drives the team,
 * party, supporter and multiplay queries through StageType. Virtual hooks for spawning, combat
 * events and results default to no-ops or single-player values (one player, no time limit, a win,
 * revival allowed) for subclasses to override. TotalWar is special-cased to skip spawning the
 * local player and killing surviving entities.
 */
namespace Rs2
{
	public abstract class GameMode 
	{
		public bool isNeedTeam
		{
			get { return StageType.isTeamPlay(getType()) || StageType.isDuals(getType()); }
		}
	    
		public bool hasInitialCutScene
		{
			get { return StageType.isDuals(getType()); }
		}

		public abstract StageType.Value getType();

		public virtual void setWaveWithTable()
		{
		}

		public virtual void spawnLocalEntities(TeamType teamType)
		{
			// For TotalWar, shouldSpawnLocalPlayer is false, so nothing is spawned here.
			if (shouldSpawnLocalPlayer())
				MonoSingleton<PlayManager>.instance.spawnLocalPlayerAndSupporters(teamType);
		}

		public virtual void spawnOtherEntities(System.Action callback)
		{
			// Both this base version and DualGameMode invoke callback after spawning.
			callback();
		}

		public virtual PlayResult decidePlayResult()
		{
			return PlayResult.win;
		}

		public virtual void bossSpawned(Npc npc)
		{
		}

		public virtual void characterDamaged(BaseCharacter character, int hp)
		{
		}

		public virtual bool characterDied(BaseCharacter character)
		{
			return false;
		}

		public virtual void characterRevived(BaseCharacter character)
		{
		}

		public virtual void teamScoreChanged(int blueTeamScore, int redTeamScore)
		{
		}

		public virtual void timeElapsed(float time)
		{
		}

		public virtual int getPlayLimitTime()
		{
			// A limit of 0 makes shouldApplyClearRankColor return true; any positive limit, such
			// as Dual's 600, makes it return false.
			return 0;
		}

		public virtual bool shouldApplyClearRankColor()
		{
			return getPlayLimitTime() <= 0;
		}

		public virtual int getMaxPlayerCount()
		{
			return 1;
		}

		public virtual int getMinPlayerCount()
		{
			return 1;
		}

		public virtual SceneType getBaseScene()
		{
			return SceneType.Lobby;
		}

		public virtual int getCurrentRoundIndex()
		{
			return 0;
		}

		public virtual float getAllyRemainedHpRate()
		{
			return 0.0f;
		}

		public virtual float getEnemyRemainedHpRate()
		{
			return 0.0f;
		}

		public virtual bool shouldApplyBulletTime()
		{
			return true;
		}

		public virtual bool canRevive()
		{
			return true;
		}

		public virtual bool isNextRoundRemained()
		{
			return false;
		}

		public bool shouldSpawnParty()
		{
			return StageType.canSpawnParty(getType());
		}

		public bool shouldSpawnSupporters()
		{
			return StageType.canSpawnSupporters(getType());
		}

		public bool shouldKillAlivedEntities()
		{
			return getType() != StageType.Value.TotalWar;
		}

		public bool isMultiPlay()
		{
			return StageType.isMultiPlay(getType());
		}

		public bool shouldSpawnLocalPlayer()
		{
			return getType() != StageType.Value.TotalWar;
		}
	}
}
