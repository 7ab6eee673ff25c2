/*
 * Seats a player and hides their weapons; a local player in front of a bonfire in a square also
 * starts charging, using the guild-hall variant when the square is a guild hall, and exiting stops
 * charging and shows the weapons again.
 */
namespace Rs2
{
	/// <summary>
	/// 앉기 캐릭터 상태 FSM
	/// </summary>
	public class CharacterSitState : CharacterState
	{
		private Player _player;

		/// <summary>
		/// 생성자
		/// </summary>
		public CharacterSitState() : base() { }
		public static CharacterSitState create(BaseCharacter owner) { return new CharacterSitState(); }

		/// <summary>
		/// 코드 반환
		/// </summary>
		public override CharacterState.Code getCode()
		{
			return CharacterState.Code.sit;
		}

		/// <summary>
		/// 상태 진입
		/// </summary>
		public override void onEnter()
		{
			base.onEnter();
			_player = owner as Player;

			_player.cachedCharacterAnimation.sit();
			_player.cachedCharacterEquipment.showOrHideWeapons(false);

			// All four checks must pass; a player marked as respawned into the sit state starts no
			// charging on this entry.
			if(_player.isLocalPlayer() && _player.isFrontOfBonfire && _player.isRespawnedWhenSitState == false && MonoSingleton<SquareManager>.hasInstance())
			{
				if(MonoSingleton<SquareManager>.instance.isGuildHall)
				{
					_player.startChargeGuildBonfire();
				}
				else
				{
					_player.startChargeBonfire();
				}
			}

			// Called on every entry, whether or not charging started.
			_player.respawnWhenSitState(false);
		}

		/// <summary>
		/// 상태 이탈
		/// </summary>
		public override void onExit()
		{
			base.onExit();

			// Stopping skips the bonfire and respawn checks used on entry, so it also runs when no
			// charging was started.
			if(_player.isLocalPlayer() && MonoSingleton<SquareManager>.hasInstance())
			{
				if(MonoSingleton<SquareManager>.instance.isGuildHall)
				{
					_player.stopChargeGuildBonfire();
				}
				else
				{
					_player.stopChargeBonfire();
				}
			}

			_player.cachedCharacterEquipment.showOrHideWeapons(true);
		}
	}
}
