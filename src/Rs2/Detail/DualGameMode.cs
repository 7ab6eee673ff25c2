/*
 * Two-player duel mode against a single opponent whose data must be given through setPvpPlayer
 * beforehand. spawnOtherEntities puts that opponent on the red team and then continues through the
 * callback. decidePlayResult settles the outcome from deaths first and then from remaining HP
 * rates. Revival is disabled and play is capped at ten minutes.
 */
namespace Rs2.Detail
{
	using UnityEngine;
    
	public class DualGameMode : GameMode
	{
		private Protocol.MultiPlayUserInfo _pvpUserInfo;

		/// <summary>
		/// Returns true only when the dead character is a player.
		/// </summary>
		public override bool characterDied(BaseCharacter character)
		{
			return character.isPlayer;
		}

		public override StageType.Value getType()
		{
			return StageType.Value.Dual;
		}

		public override int getPlayLimitTime()
		{
			// The limit is 10 * 60 = 600 seconds; being nonzero, it makes
			// shouldApplyClearRankColor return false.
			return 10 * 60;
		}

		public override int getMaxPlayerCount()
		{
			return 2;
		}

		public override int getMinPlayerCount()
		{
			return 2;
		}

		public override SceneType getBaseScene()
		{
			return SceneType.Lobby;
		}

		public override void spawnOtherEntities(System.Action callback)
		{
			// Uses _pvpUserInfo, so setPvpPlayer must have run first.
			MonoSingleton<PlayManager>.instance.spawnPlayerAndSupporters(_pvpUserInfo, TeamType.red);
			callback();
		}

		public override PlayResult decidePlayResult()
		{
			var playManager = MonoSingleton<PlayManager>.instance;

			var player = playManager.localPlayer;
			if (player.isDead())
				return PlayResult.lose;

			// The first hostile entry found in players is taken as the opponent.
			Player opponent = null;
			foreach (var pair in MonoSingleton<PlayManager>.instance.players)
			{	
				var target = pair.Value;
				if (!player.isHostileTo(target))
					continue;

				opponent = target;
				break;
			}
			
			// With no hostile player present, the result is a win.
			if (opponent == null)
			{
				return PlayResult.win;
			}

			var playerHpRate = player.getHpRate();
			var targetHpRate = opponent.getHpRate();
			
			// For example, rates of 0.6 against 0.4 win, 0.4 against 0.6 lose, and equal rates
			// draw.
			if (playerHpRate > targetHpRate)
				return PlayResult.win;
			
			if (playerHpRate != targetHpRate)
				return PlayResult.lose;

			return PlayResult.draw;
		}

		public override bool canRevive()
		{
			return false;
		}

		public void setPvpPlayer(Protocol.MultiPlayUserInfo pvpUserInfo)
		{
			_pvpUserInfo = pvpUserInfo;
		}
	}
}
