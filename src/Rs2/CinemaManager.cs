/*
 * Directs a scene's cutscenes and the temporary characters they use. Init either switches off the
 * scene's cutscene triggers and stops, or creates an "Entities" child and a spawner. After that,
 * Initialize hands the trigger object to every trigger and the local player to the spawner.
 * playCutScene steps through the cutscene array and keeps a one-shot finish callback.
 * cutSceneFinishHandler runs that callback, can despawn the characters marked for removal, and
 * clears the playing state. Spawned characters are tracked in _entities, keyed by instance ID, and
 * those to remove at the end are also kept in removeEndList.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector;

namespace Rs2
{
	[RequireComponent(typeof(Fader))]
	public class CinemaManager : MonoSingleton<CinemaManager>, IEntitySpawnerEvents
	{
		[SerializeField]
		private Cutscene[] _cutScenes;
		public Cutscene[] cutScenes
		{
			get { return _cutScenes; }
			set { _cutScenes = value;}
		}

		[SerializeField]
		private CutsceneTrigger[] _triggers;
		/// <summary>
		/// Live view of the tracked entities; callers get the dictionary itself, not a copy.
		/// </summary>
		public Dictionary<EntityId, BaseEntity> entities	{get{return _entities;}}
		private Transform _entitiesParent;
		
		/// <summary>
		/// Index of the last cutscene started. It starts at 0 and playCutScene pre-increments it,
		/// so playCutScene never plays slot 0.
		/// </summary>
		int currIndex = 0;

		private Cutscene _currCutScene = null;
		public Cutscene currCutScene
		{
			get
			{ return _currCutScene; }
			set
			{ _currCutScene = value; }
		}
		
		private Fader _fader;
		public Fader fader
		{
			// Fetched on first use; RequireComponent guarantees a Fader sits on this object.
			get
			{
				if(null == _fader)
					_fader = GetComponent<Fader>();
				return _fader;
			}
			set{_fader=value;}
		}

		private EntitySpawner _spawner;
		private Dictionary<EntityId, BaseEntity> _entities = new Dictionary<EntityId, BaseEntity>();
		/// <summary>
		/// Spawned characters marked removeEnd, keyed by instance ID. removeCutSceneEntities
		/// despawns them.
		/// </summary>
		private Dictionary<EntityId, BaseEntity> removeEndList = new Dictionary<EntityId, BaseEntity>();
		
		
		private bool _effectuating;
		public bool effectuating { get { return _effectuating; } private set { _effectuating = value; } }
		public CutsceneHandler onFinishCutScene;
		
		
		public override void Init()
		{
			Avatar activeAvatar = Account.instance.activeAvatar;
			Account.instance.wasContinuousBattleActivated = false;
			if(MonoSingleton<SceneManager>.hasInstance() && null != activeAvatar)
			{
				// If the dialog event for this scene should not show, the triggers are disabled
				// and Init returns before the spawner is created. The same early return happens
				// when _triggers is null.
				if(!Account.instance.shouldShowDialogEvent(MonoSingleton<SceneManager>.instance.currentSceneCode))
				{
					if(null == _triggers)
						return;
					for(int i=0; i < _triggers.Length; ++i)
					{
						CutsceneTrigger trigger = _triggers[i].GetComponent<CutsceneTrigger>();
						if ( null != trigger)
							trigger.enabled = false;
						
						BoxCollider boxCollider = _triggers[i].GetComponent<BoxCollider>();
						if( null != boxCollider)
							boxCollider.enabled = false;
					}
					return;
				}
			}
			
			GameObject entities = NGUITools.AddChild(gameObject);
			entities.name = "Entities";
			_entitiesParent = entities.transform;
			_spawner = new EntitySpawner(this, _entitiesParent);
		}
		
		public virtual void entitySpawned(BaseEntity entity)
		{
			addEntity(entity);
		}
		
		public virtual int getPlayerLayer( Player player, bool isLocalPlayer )
		{
			return 9;
		}
		
		public void Initialize(GameObject triggerObject)
		{
			if(null != _triggers)
			{
				for(int i = 0; i<_triggers.Length; ++i)
				{
					_triggers[i].TriggerObject = triggerObject;
				}
			}
			if(MonoSingleton<PlayManager>.hasInstance())
			{
				Player localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
				// Uses the spawner from Init, so Init must have gone past its early return.
				_spawner.setLocalPlayer(localPlayer);
			}
		}
		
		public void playCutScene(CutsceneHandler finishHandler)
		{
			// Example with three cutscenes: currIndex 0 plays slot 1, then 1 plays slot 2, then
			// 2+1<3 fails and finishHandler is called at once.
			if (_cutScenes != null && currIndex + 1 < _cutScenes.Length)
			{
				if (null != _currCutScene)
				{
					// Stops the previous cutscene only when its state is not the enum's default
					// value.
					if (default(Cutscene.CutsceneState) != _currCutScene.State)
						_currCutScene.Stop();
				}
				
				_currCutScene = _cutScenes[++currIndex];
				// currIndex has already moved past an empty slot, so the next call tries the
				// following one.
				if(null == _currCutScene)
				{
					if (null != finishHandler)
					{
						finishHandler(this.gameObject, new CutsceneEventArgs());
					}
					return;
				}
				effectuating = true;
				
				// A null handler leaves any earlier stored callback in place.
				if (null != finishHandler)
					onFinishCutScene = finishHandler;
				
				// Each played cutscene needs a CutSceneOption component; it is initialized before
				// Play.
				CutSceneOption option = _currCutScene.GetComponent<CutSceneOption>();
				option.initialize();
				checkHudPetSkillBalloons();
				
				_currCutScene.Play ();
				return;
			}
			
			if (null != finishHandler)
			{
				finishHandler(this.gameObject, new CutsceneEventArgs());
			}
		}
		
		public void pauseCutScene()
		{
			if(null == _currCutScene)
				return;
			
			_currCutScene.Pause();
		}
		
		
		public void resumeCutScene()
		{
			if(null == _currCutScene)
				return;
			
			// Resuming calls Play, which continues a paused cutscene.
			_currCutScene.Play();
		}
		
		
		
		
		
		public void addEntity(BaseEntity entity, EntityId entityId = EntityId.Invalid)
		{
			// If no id is passed, or the id equals the enum's default, the Unity instance ID
			// becomes the key. Dictionary.Add throws if the key is already present.
			if(entityId == default(EntityId))
				entityId = (EntityId)entity.GetInstanceID();
			_entities.Add(entityId, entity);
		}
		
		public Player spawnPlayer(Avatar avatar, Vector3 spawnPosition, Quaternion spawnRotation, bool removeEnd, bool isAlly)
		{
			Player player = _spawner.spawnPlayerCinematic(avatar, spawnPosition, spawnRotation, isAlly);
			// Keyed by instance ID, the same key addEntity falls back to.
			if(removeEnd)
				removeEndList.Add((EntityId)player.GetInstanceID(), player);
			return player;
		}
		
		public Npc spawnSupporter(Supporter supporter, Vector3 position, Quaternion rotation, bool removeEnd, bool isAlly)
		{
			Npc npc = _spawner.spawnSupporterCinematic(supporter, position, rotation, isAlly, null);
			if(removeEnd) 
				removeEndList.Add((EntityId)npc.GetInstanceID(), npc);
			return npc;
		}
		
		public Npc spawnNpc(DataCode.Value npcCode, EntityType.Value entityType, int level, Vector3 position, Quaternion rotation, bool removeEnd, bool isAlly)
		{
			Npc npc = _spawner.spawnSupporterCinematic(npcCode, entityType, level, position, rotation, isAlly);
			if(removeEnd)
				removeEndList.Add((EntityId)npc.GetInstanceID(), npc);
			return npc;
		}
		
		public bool isLocalPlayer(Player player)
		{
			if(false == MonoSingleton<GameManager>.hasInstance())
				return false;
			
			var localPlayer = MonoSingleton<GameManager>.instance.getLocalPlayer();
			if( null == localPlayer)
				return false;
			return player.GetInstanceID() == localPlayer.GetInstanceID();
		}
		
		public void transitStateAll(CharacterTriggerId triggerId)
		{
			foreach(var item in _entities)
			{
				BaseCharacter character = item.Value as BaseCharacter;
				
				if(null == character)
					continue;
				
				// Only characters get the trigger; other entity types are skipped.
				character.trigger(triggerId);
			}
		}
		
		public void cutSceneFinishHandler(object sender, CutsceneEventArgs e)
		{
			if(null != onFinishCutScene)
			{
				// The callback runs once and is then cleared, so a later finish cannot call it
				// again.
				onFinishCutScene(sender, e);
				onFinishCutScene = null;
			}
			
			CutSceneOption option = sender as CutSceneOption;
			
			if(null != option)
			{
				if(option.clearEntities)
				{
					removeCutSceneEntities();
				}
			}
			
			_currCutScene = null;
			
			// Needs a GameManager instance; unlike other calls here, hasInstance is not checked
			// first.
			MonoSingleton<GameManager>.instance.cinemaCutSceneStopped();
			
			effectuating = false;
		}
		
		/// <summary>
		/// Only removes the entity from tracking. Nothing is despawned here.
		/// </summary>
		public void removeCutSceneEntity(int instanceId)
		{
			if(removeEndList.ContainsKey((EntityId)instanceId))
			{
				removeEndList.Remove((EntityId)instanceId);
				
				_entities.Remove((EntityId)instanceId);
				return;
			}
			
			if(_entities.ContainsKey((EntityId)instanceId))
			{
				_entities.Remove((EntityId)instanceId);
			}
		}
		
		public void removeCutSceneEntities()
		{
			if(0 < removeEndList.Count)
			{
				foreach(var item in removeEndList)
				{
					// Entries already gone from _entities are skipped, but they are still dropped
					// by the Clear below.
					if(_entities.ContainsKey(item.Key) == false)
						continue;
					
					if(MonoSingleton<TargetIndicator>.hasInstance())
						MonoSingleton<TargetIndicator>.instance.removeEntity(item.Value);

					(item.Value as BaseCharacter).hideAllyMark();
					item.Value.despawned();
					_entities.Remove(item.Key);
				}
				removeEndList.Clear();
			}
		}
		
		/// <summary>
		/// True while any listed cutscene, or any cutscene assigned to a trigger, is Playing. A
		/// Paused one does not count.
		/// </summary>
		public bool canDisable()
		{
			if(null != _cutScenes)
			{
				for(var i=0; i<_cutScenes.Length; ++i)
				{
					if (_cutScenes[i].State == Cutscene.CutsceneState.Playing)
					{
						return true;
					}
				}
			}
			if (_triggers != null)
			{
				for(int i=0; i < _triggers.Length; ++i)
				{
					if(null != _triggers[i].Cutscene)
					{
						if(_triggers[i].Cutscene.State == Cutscene.CutsceneState.Playing)
							return true;
					}
				}
			}
			
			return false;
		}
		
		public bool isPlayingCutScene()
		{
			if (null == _currCutScene)
				return false;
			// Unlike canDisable, this also treats Paused as still playing.
			if (_currCutScene.State != Cutscene.CutsceneState.Playing && _currCutScene.State != Cutscene.CutsceneState.Paused)
			{
				return false;
			}
			return true;
		}
		private void checkHudPetSkillBalloons()
		{
			if(false == MonoSingleton<HudController>.hasInstance())
				return;
			
			// Pet skill balloons are hidden before each cutscene starts.
			MonoSingleton<HudController>.instance.hideAllPetSkillBalloons();
		}
	}
}
