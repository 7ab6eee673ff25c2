/*
 * Runs a breakable scene object. A hit credited to a player, directly or through the player's
 * summoner, goes to the base class, marks this object as dead on the local player's radar, and
 * raises eventBreak. breakNow breaks the object once: it swaps to the broken visuals, plays the
 * break effect, sound and animation, disables collision and the nav obstacle, and spawns drop
 * items now or after coinFxDelay. initialize must run before breakNow, because it sets the
 * template that setFx and playBreakSound read. With shouldDestroy set, the object deactivates
 * itself once every drop's landing coroutine has finished.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{

	public class BreakableEntity : BaseEntity
	{
		public delegate void BreakDelegate(BreakableEntity entity, BaseEntity breaker);
		/// <summary>
		/// Raised only from applyEffectResult, and only when the credited attacker is a player.
		/// </summary>
		public event BreakDelegate eventBreak;

		public int breakableEntityCode;

		public Transform optionalUnbrokenGameobject;
		public bool shouldDestroy=false;

		public Animation animationBreak;
		[SerializeField] private float coinFxDelay;
		[SerializeField] private float waitTimeCoinDrop = 0.5f;
		/// <summary>
		/// Each drop's activation delay is drawn from waitTimeCoinDrop to waitTimeCoinDrop plus
		/// waitRandTime, so the defaults give 0.5 to 1.0 seconds.
		/// </summary>
		[SerializeField] private float waitRandTime = 0.5f;				

		public float colliderHeight { get; private set; }
		public float sensingDistance;
		private BreakableEntityTemplate _breakableEntityTemplate;

		private Particle _baseEffect;

		private bool _isBroken;

		int dropedCount;

		public BreakableEntityDropInfo dropItemInfo;        

		protected override void Awake()
		{
			base.Awake();
			cachedRenderer = GetComponentInChildren<MeshRenderer>();
			setBaseLayer(12);
			setEntityType(EntityType.Value.BreakableEntity);

			// Needs a BoxCollider on this same GameObject, or reading its size throws.
			BoxCollider collider = GetComponent<BoxCollider>();
			Vector3 size = collider.size;
			colliderHeight = size.y;

			reset();
		}

		protected override void OnDisable()
		{
			if (_baseEffect != null)
			{
				_baseEffect.release();
				_baseEffect = null;
			}
		}

		public override void applyEffectResult(BaseEntity attacker, EffectResult effectResult, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, string messagePrefixTxtId)
		{
			// Credit for a summoned attacker passes to its summoner before the player check.
			if (attacker.hasSummoner())
				attacker = attacker.summoner;

			// Effects from attackers that are not players are dropped entirely, and the base class
			// never sees them.
			if(attacker.isPlayer)
			{
				base.applyEffectResult(attacker, effectResult, skillTemplate, skillStepTemplate, messagePrefixTxtId);

				Player player = PlayManager.instance.localPlayer;
				player.radar.targetDied(this);

				if (eventBreak != null)	
					eventBreak(this, attacker);
			}
		}

		public override bool isDead()
		{
			// An inactive object counts as dead too, so canBreak is false while it is disabled.
			return !isActiveAndEnabled || _isBroken;
		}

		public override float getRadius()
		{
			// Half the local x scale; for example, a scale of 2 gives a radius of 1.
			return 0.5f * cachedTransform.localScale.x;
		}

		public void setBreakableEntityCode(DataCode.Value breakableEntityCode)
		{
			this.breakableEntityCode = (int)breakableEntityCode;
		}

		public void initialize(BreakableEntityTemplate breakableEntityTemplate)
		{
			entityCode = (int)breakableEntityTemplate.breakableEntityCode;			
			_breakableEntityTemplate = breakableEntityTemplate;
			breakableEntityCode = (int)_breakableEntityTemplate.breakableEntityCode;

			//드랍에 관한 랜덤확률값 세팅 및 Pool 추가
			dropItemInfo = new BreakableEntityDropInfo(breakableEntityTemplate, MonoSingleton<SceneManager>.instance.currentSceneTemplate);

			if (dropItemInfo.isValid())
			{
				// A pool of one drop item is created only when the drop info is valid.
				MonoSingleton<ObjectPoolManager>.instance.createEntityPool(EntityType.Value.DropItem, dropItemInfo.dropItemCode, 1, 1);
			}			

			setFx(_breakableEntityTemplate.entry.effect_name);		
		}

		public void breakNow(List<DropItemInfo> dropItemInfos, BaseEntity breaker)
		{
			// This guard makes repeat calls do nothing.
			if (_isBroken)
				return;

			_isBroken = true;

			// A zero or negative delay spawns the drops at once, in this same call.
			if (0.0f < coinFxDelay)
			{

				StartCoroutine(setUpDropItems(coinFxDelay, dropItemInfos, breaker));
			}
			else
				setUpDropItems(dropItemInfos, breaker);          

			setFx(_breakableEntityTemplate.entry.break_effect_name);
			setVisibleUnbroken(false);
			setVisibleBroken(true);
			playBreakSound();
			animationBreak.Play();
			cachedCollider.enabled = false;
			NavMeshObstacle obs = GetComponent<NavMeshObstacle>();
			if (obs != null)
			{
				obs.enabled = false;
			}
		}

		public bool canBreak()
		{
			return !isDead();
		}

		private void reset()
		{
			setVisibleUnbroken(true);
			_isBroken = false;

			// The broken visual shows from the start only when there is no separate unbroken
			// object, so the animation object is then the only model.
			setVisibleBroken(optionalUnbrokenGameobject == null);
		}

		private void playBreakSound()
		{
			cachedFx.playSound(_breakableEntityTemplate.entry.broken_sound, null);
		}

		private void setVisibleUnbroken(bool visible)
		{
			if (optionalUnbrokenGameobject == null)
				return;
			optionalUnbrokenGameobject.gameObject.SetActive(visible);
		}

		private void setVisibleBroken(bool visible)
		{
			animationBreak.gameObject.SetActive(visible);
		}

		private IEnumerator setUpDropItems(float delay, List<DropItemInfo> dropItemInfos, BaseEntity owner)
		{
			yield return new WaitForSeconds(delay);
			setUpDropItems(dropItemInfos, owner);   
		}

		private void setUpDropItems(List<DropItemInfo> dropItemInfos, BaseEntity owner)
		{
			// On a null or empty list dropedCount is left as it was, so this path never
			// deactivates the object.
			if (dropItemInfos == null || 0 >= dropItemInfos.Count)
				return;         

			// Counts every entry, including those whose item cannot be acquired, because
			// waitLanding still calls landed for them.
			dropedCount = dropItemInfos.Count;

			for (int index = 0, count = dropItemInfos.Count; index < count; ++index)
			{
				DropItemInfo dropItemInfo = dropItemInfos[index];
				DropItem dropItem = DropItemManager.instance.acquireDropItem(dropItemInfo);
				if (dropItem != null)
				{
					dropItem.name = dropItemInfo.getUniqueName(gameObject.name + index.ToString());
					DropItemManager.instance.spawnDropItem(dropItem, dropItemInfo, owner);

					dropItem.setPosition(cachedTransform.position);
					dropItem.setRotation(cachedTransform.rotation);
				}

				float randomDelayTime = Random.Range(waitTimeCoinDrop, waitTimeCoinDrop + waitRandTime);
				// Started even when dropItem is null, so that its landed call keeps the count
				// balanced.
				StartCoroutine(waitLanding(dropItem,randomDelayTime));		
			}
		}

		private IEnumerator waitLanding(DropItem dropItem, float delayEach)
		{
			if (null != dropItem)
			{
				yield return new WaitForSeconds(delayEach);

				// An "endPos" child, if present, gives the final landing position.
				Transform landingPos = dropItem.transform.Find("endPos");

				if(null != landingPos)
				{					
					landingPos.rotation = Quaternion.LookRotation(dropItem.cachedTransform.forward);
					dropItem.setPosition(landingPos.position);
				}

				dropItem.activate();
			}

			if (shouldDestroy)
				landed();
		}

		private void landed()
		{
			dropedCount--;

			// Any drop count at or below zero deactivates the object, which then runs OnDisable
			// and releases the held effect.
			if(0 >= dropedCount)
			{									
				gameObject.SetActive(false);
			}

		}

		private void setFx(string fxName)
		{
			if (false == string.IsNullOrEmpty(fxName))
			{
				// Only one effect is held at a time, so the break effect replaces the idle effect
				// set in initialize.
				if (null != _baseEffect)
				{
					_baseEffect.release();
					_baseEffect = null;
				}				

				_baseEffect = cachedFx.playEffectAt(fxName, effectPosition, 0f, 1f, true);
			}
		}
      
  
    }
}
