/*
 * Holds a land mine projectile, a fire wall skill and player movement sync, plus serializable test
 * setup data. A FlashMine snaps to the ground when it hits. It then scans nearby every 0.2 seconds
 * for an entity, for about ten seconds at most, and explodes through its stored callback.
 * SouthernCross sets its damage timing from the skill step and, when processed, explodes using the
 * next step. PlayerMovementSyncInSquare sends the local player's destination every 0.2 seconds
 * while moving, and applies incoming moves and evades to the player.
 */
using UnityEngine;
using System;

namespace Rs2 {
	//=====================================
	// FlashMine
	//=====================================
	public class FlashMine:Projectile {
		public IProjectileCallback explodeCallback = null;
		
		//	------------------------------
		//	초기화
		//	------------------------------
		public override void start(int layer) {
			base.start(layer);
			
			// Moves the callback set by base.start into explodeCallback and clears callback, so
			// the explosion goes only through explodeCallback after detection.
			explodeCallback = callback; callback = null;
		}
        
		//	------------------------------
		//	충돌
		//	------------------------------
		protected override void impacted() {
			// 지면보정
			Vector3 ground_position = Position.raycastToGround(cachedTransform.position, 2048, 2.0f, 100.0f);
			// Lifts the mine 0.02 above the ground hit point before detection starts.
			ground_position.y += 0.02f;
			cachedTransform.position = ground_position;
			
			StartCoroutine(doDetectEnemy());
        }
        private System.Collections.IEnumerator doDetectEnemy() {
        	// Deadline falls between 9.7 and 10.3 seconds of game time after landing.
        	float t_stop = TimeManager.gameTime + 10.0f + UnityEngine.Random.Range(-0.3f, 0.3f);   
        	
            var waitForSeconds = new WaitForSeconds(0.2f);
 
            int opponent_layers = Layers.getCollisionLayerMaskOfWeapon(gameObject.layer);
            // Clears bit 0, so layer 0 is dropped from the detection mask.
            opponent_layers &= ~1;
            bool detected = false;
            while(   detected==false   ) {
                // The wait comes before the scan, so the first check runs 0.2 seconds after
                // landing.
                yield return waitForSeconds;

            	//	------------------------------
            	//	검색
            	//	------------------------------
            	Collider[] colliders;
            	int n = PhysicsUtil.overlapSphere(out colliders, cachedTransform.position, 1.0f, opponent_layers);
                
                for(int i=0;i<n;++i) {
                    Collider collider = colliders[i];
					
					BaseEntity baseEntity = collider.gameObject.GetComponent<BaseEntity>();
					// Any collider carrying a BaseEntity ends the search; other colliders are
					// ignored.
					if(   baseEntity!=null   ) {
						detected = true;
						break;
					}
                }
                
                // On timeout the loop exits undetected, and the mine still explodes below.
                if(   TimeManager.gameTime>=t_stop   ) {
                	break;
                }
            }
			
            // 폭발(Explode!!!)
            explodeCallback.projectileExplode(this);
            base.impacted();
        }
	}
	
	//	------------------------------
	//	Fire Wall)게임시간에 맞춰 Damage 처리
	//	------------------------------
	public class SouthernCross:FireWall {
		public override void start(BaseEntity caster, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate) {
			startDelay = 0.0f;
			dotDuration = skillStepTemplate.entry.dot_duration;
			dotInterval = skillStepTemplate.entry.dot_tick;
			// Lifetime covers the damage period plus one second, e.g. dot_duration 5 gives 6.
			lifeTime = startDelay+dotDuration+1.0f; 
			
			base.start(caster, skillTemplate, skillStepTemplate);
		}
		
		private void expolde() {
			BaseCharacter baseCharacter = caster as BaseCharacter;
			// The explosion uses the following step's template, e.g. step 1 explodes with step 2.
			int nextStep = skillStepTemplate.step+1;
			SkillStepTemplate skillStepTemplate_ = skillTemplate.getStepTemplate(nextStep);
			baseCharacter.cachedCharacterSkill.explode(cachedTransform, skillTemplate, skillStepTemplate_); 
		}
		
		protected override void processed() {
			expolde();
		}
	}
	
	//=====================================
	// PlayerMovement
	//=====================================
	public class PlayerMovementSyncInSquare:MonoBehaviour {
		public interface ICallback {
			void moveTo(Vector3 destination, Quaternion rotation);
		}
		
		private Player _player;
		private ICallback _callback;
		
		private void Awake() {
			_player = GetComponent<Player>();
		  	// Only the local player starts the sync loop; other instances just receive movedTo and
		  	// evaded.
		  	if(_player.isLocalPlayer()==true) {
       			StartCoroutine(doSyncMovement());
       		}
		}
		
		public void setCallback(ICallback callback) {
			_callback = callback;
		}
		
		public void movedTo(Vector3 position) {
			if(   _player.canMove()==true   ) {
				_player.cachedPlayerMovement.moveAgentTo(position);
			}
		}
		
        public void evaded(int angle, bool backward) {
			_player.cachedPlayerMovement.stop();

        	// 이동처리
            float radian = ((float)angle)*Mathf.Deg2Rad;

            Vector3 movePosition = Vector.zero3;
            movePosition.z += Mathf.Cos(radian);
            movePosition.x += Mathf.Sin(radian);

			_player.cachedPlayerMovement.lookTowardNow(movePosition, false);

            Vector3 toPosition = _player.cachedTransform.position;
            if(   backward!=false   ) {
            	toPosition -= movePosition;
            } else {
                toPosition += movePosition;
            }
            	
			_player.cachedPlayerMovement.evade(toPosition);
        }
        
        private System.Collections.IEnumerator doSyncMovement() {
            var waitForSeconds = new WaitForSeconds(0.2f);
            
            for(;;) {
           		yield return waitForSeconds;

	           	// Sends nothing while idle; setCallback must have been called before the first
	           	// tick.
	           	if(   _player.currentState.isMoving()==true   ) {
	           		_callback.moveTo(_player.cachedCharacterMovement.navMeshAgent.destination, _player.cachedTransform.rotation);
	           	}
           	}
        }
    }
    
    //	------------------------------
    //	TestFrame 
    //	------------------------------
	[System.Serializable]
	public class TestAvatarInfo {
		public int avatarIndex;
		public int mainSupporterIndex;
		public int subSupporterIndex;
		public int[] partySupporterIndexes;
		public int mainPetIndex;
		public int subPetIndex;
	};
	
	/// <summary>
	/// Serializable so Unity can store and edit these index lists as data.
	/// </summary>
	[System.Serializable]
	public class TestTotalWarInfo {
		public int[] allySupporterIndice;
		public int[] enemySupporterIndice;
	};
	
	[System.Serializable]
	public class TestGuildTotalWarInfo {
		public int[] supporterIndice1;
		public int[] supporterIndice2;
		public int[] supporterIndice3;
	};
	
	[System.Serializable]
	public class TestPetPassiveSkill {
		public UInt64 petId;
		public byte slot;
		public uint skillCode;
	};
}
