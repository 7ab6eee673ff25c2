/*
 * Character state for fishing: on entry it hides the owner's weapons, starts fishing effects,
 * moves the weapon for emotion and shows a rod for the player's job type, and on exit it undoes
 * each of these.
 */
using UnityEngine;

namespace Rs2
{
	public class CharacterFishingState : CharacterState
	{
		Rs2.Player _player;
		GameObject _rod;
		
		public CharacterFishingState() : base() {}
		
		public static CharacterFishingState create( BaseCharacter owner )
		{
			CharacterFishingState returnedObject = new CharacterFishingState();
			
			return returnedObject;
		}
		
		public override CharacterState.Code getCode()
		{
			return CharacterState.Code.fishing;
		}
		
		public override void onEnter()
		{
			base.onEnter();
			
			// The owner must be a Player, since the as cast yields null otherwise; onExit also
			// relies on this field being set here first.
			_player = this.owner as Player;
			
			_player.cachedCharacterEquipment.showOrHideWeapons( false );
			
			_player.cachedFishingFXCtrl.setFisingFX();
			
			_player.changeWeaponPositionForEmotion();
			
			_rod = _player.cachedCharacterEquipment.getOrLoadRod( _player.avatar.jobType );
			
			if( _rod != null )
			{
				_rod.SetActive(true);
			}
		}
		
		public override void onUpdate()
		{
			base.onUpdate();
		}
		
		public override void onExit()
		{
			base.onExit();
			
			_player.cachedCharacterEquipment.showOrHideWeapons( true );
			_player.cachedFishingFXCtrl.releaseFishingFX();
			
			_player.revertWeaponPositionFromEmotion();
			
			if( _rod != null )
			{
				_rod.SetActive( false );
			}
		}
	}
}
