/*
 * Keeps per-battle tallies of damage dealt and healing done, each grouped by entity and split into
 * ally and enemy sides, plus two ally-only meters. addDeal and addHeal credit a summoned entity's
 * amount to its summoner. addAllyDealtDamage and addAllyHealedDamage drop summoned entities
 * entirely. Every add call goes through addDamage, which builds one DamageMeterInfo per EntityId
 * the first time that id appears. The get methods return sorted copies of the meters, largest
 * first. Totals and meters keep growing until resetMeters clears them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2 {
	public class DamageMeterManager : Singleton<DamageMeterManager> {
		
		/// <summary>
		/// Each meter maps an entity id to its accumulated info, and the matching _total field
		/// below holds the sum over that meter's entries.
		/// </summary>
		private Dictionary<EntityId, DamageMeterInfo> _dealMeterAlly  = new Dictionary<EntityId, DamageMeterInfo>();
		private Dictionary<EntityId, DamageMeterInfo> _dealMeterEnemy = new Dictionary<EntityId, DamageMeterInfo>();
		private Dictionary<EntityId, DamageMeterInfo> _healMeterAlly  = new Dictionary<EntityId, DamageMeterInfo>();
		private Dictionary<EntityId, DamageMeterInfo> _healMeterEnemy = new Dictionary<EntityId, DamageMeterInfo>();
		/// <summary>
		/// These two meters hold only ally entities that have no summoner, and they are keyed by
		/// the entity itself rather than by a summoner.
		/// </summary>
		private Dictionary<EntityId, DamageMeterInfo> _allyDealtMeter  = new Dictionary<EntityId, DamageMeterInfo>();
		private Dictionary<EntityId, DamageMeterInfo> _allyHealedMeter = new Dictionary<EntityId, DamageMeterInfo>();
		
		/// <summary>
		/// Running sums kept alongside the meters, so reading a total never requires iterating a
		/// dictionary.
		/// </summary>
		private ulong _totalDealAlly          = 0;
		private ulong _totlaDealEnemy         = 0;
		private ulong _totalHealAlly          = 0;
		private ulong _totalHealEnemy         = 0;
		private ulong _totalAllyDealtDamage  = 0;
		private ulong _totalAllyHealedDamage = 0;


		//++ Properties
		
		public ulong totoaDealAlly {
			get {
				return _totalDealAlly;
			}
		}
		public ulong totalDealEnemy {
			get {
				return _totlaDealEnemy;
			}
		}
		public ulong totalHealAlly {
			get {
				return _totalHealAlly;
			}
		}
		public ulong totalHealEnemy {
			get {
				return _totalHealEnemy;
			}
		}
		public ulong totalAllyDealtDamage {
			get {
				return _totalAllyDealtDamage;
			}
		}
		public ulong totalAllyHealedDamage {
			get {
				return _totalAllyHealedDamage;
			}
		}
		

		//++ Method

		public void resetMeters() {
			
			// All six meters and all six totals are cleared together, which keeps each total equal
			// to the sum of its meter.
			_dealMeterAlly.Clear();
			_healMeterAlly.Clear();
			_dealMeterEnemy.Clear();
			_healMeterEnemy.Clear();
			_allyDealtMeter.Clear();
			_allyHealedMeter.Clear();
			
			_totalDealAlly          = 0;
			_totlaDealEnemy         = 0;
			_totalHealAlly          = 0;
			_totalHealEnemy         = 0;
			_totalAllyDealtDamage  = 0;
			_totalAllyHealedDamage = 0;
		}

		/// <summary>
		/// A null entity is ignored. A summoned entity's damage is booked under its summoner's id
		/// and name, so the summoner appears only once in the list.
		/// </summary>
		public void addDeal(BaseEntity entity, int deal) {
			
			if ( null == entity ) return;
			
			BaseEntity repEntity = getRepresentiveEntity(entity);
			
			// The side is decided by the representative, so a summon is counted on its summoner's
			// side.
			if ( repEntity.isAllyEntity() ) {
				_totalDealAlly += (ulong)deal;
				addDamage(ref _dealMeterAlly, repEntity, deal);
			}
			else {
				_totlaDealEnemy += (ulong)deal;
				addDamage(ref _dealMeterEnemy, repEntity, deal);
			}
		}

		public void addHeal(BaseEntity entity, int heal) {
			
			if ( null == entity ) return;
			
			BaseEntity repEntity = getRepresentiveEntity(entity);
			
			if ( repEntity.isAllyEntity() ) {
				_totalHealAlly += (ulong)heal;
				addDamage(ref _healMeterAlly, repEntity, heal);
			}
			else {
				_totalHealEnemy += (ulong)heal;
				addDamage(ref _healMeterEnemy, repEntity, heal);
			}
		}

		/// <summary>
		/// Unlike addDeal, an entity with a summoner is rejected here rather than redirected, and
		/// enemies are rejected as well.
		/// </summary>
		public void addAllyDealtDamage(BaseEntity entity, int dealtDamage) {
			
			if ( null == entity ) return;
			if ( !isRepresentiveEntity( entity ) ) return;
			if ( !entity.isAllyEntity() ) return;
			
			addDamage( ref _allyDealtMeter, entity, dealtDamage );
			// The total is updated only after all three guards pass, so it always matches the
			// meter.
			_totalAllyDealtDamage += (ulong)dealtDamage;
		}

		public void addAllyHealedDamage (BaseEntity entity, int healedDamage) {
			
			if ( null == entity ) return;
			if ( !isRepresentiveEntity( entity ) ) return;
			if ( !entity.isAllyEntity() ) return;
			
			addDamage ( ref _allyHealedMeter, entity, healedDamage );
			_totalAllyHealedDamage += (ulong)healedDamage;
		}
		
		
		public List<KeyValuePair<EntityId, DamageMeterInfo>> getDealMeterAlly() {
			
			return this.getSortedList( _dealMeterAlly );
		}

		public List<KeyValuePair<EntityId, DamageMeterInfo>> getDealMeterEnemy() {
			
			return this.getSortedList( _dealMeterEnemy );
		}

		public List<KeyValuePair<EntityId, DamageMeterInfo>> getHealMeterAlly() {
			
			return this.getSortedList( _healMeterAlly );
		}

		public List<KeyValuePair<EntityId, DamageMeterInfo>> getHealMeterEnemy() {
			
			return this.getSortedList( _healMeterEnemy );
		}
		
		public List<KeyValuePair<EntityId, DamageMeterInfo>> getAllyDealtDamage() {
			
			return this.getSortedList( _allyDealtMeter );
		}
		

		public List<KeyValuePair<EntityId, DamageMeterInfo>> getAllyHealedDamage() {
			
			return this.getSortedList( _allyHealedMeter );
		}


		/// <summary>
		/// The dictionary is copied into a new list before sorting, so callers can reorder the
		/// result without touching the stored meter. For damages 10, 30 and 20 the result is
		/// ordered 30, 20, 10. Order among equal damages is not fixed, because List.Sort is not a
		/// stable sort.
		/// </summary>
		public List<KeyValuePair<EntityId, DamageMeterInfo>> getSortedList(Dictionary<EntityId, DamageMeterInfo> meter) {
			var list = new List<KeyValuePair<EntityId, DamageMeterInfo>>(meter);

			list.Sort(sortTotalDamage);
			return list;
		}

		/// <summary>
		/// Writes both deal meters to the Unity console using rich-text color tags. The enemy block
		/// comes first, then the ally block. Each row shows a rank starting at 1, the entity name
		/// and its amount.
		/// </summary>
		public void logDealMeter() {
			
			string allyColor = "#88ff00";
			string enemyColor = "#ff8800";
			
			List<KeyValuePair<EntityId, DamageMeterInfo>> allyList;
			List<KeyValuePair<EntityId, DamageMeterInfo>> enemyList;

			Debug.Log("<color=" + enemyColor + ">★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●</color>");
			Debug.Log("<color=" + enemyColor + ">총대미지 : " + _totlaDealEnemy + "</color>");

			// The list is sorted, so rank 1 is the highest damage.
			enemyList = getDealMeterEnemy();

			int enemyCount = enemyList.Count;
			for(int i = 0; i < enemyCount; i++) {
				
				KeyValuePair<EntityId, DamageMeterInfo> enemyPair = enemyList[i];
				DamageMeterInfo enemyInfo = enemyPair.Value;
				
				Debug.Log("<color=" + enemyColor + ">" + (i + 1) + "위 - 이름 : " + enemyInfo.name + " 대미지 : " + enemyInfo.damage + "</color>");
			}

			Debug.Log("<color=" + enemyColor + ">◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼</color>");

			Debug.Log("<color=" + allyColor + ">★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●★●</color>");
			Debug.Log("<color=" + allyColor + ">총대미지 : " + _totalDealAlly + "</color>");
			
			allyList = getDealMeterAlly();
			
			int allyCount = allyList.Count;
			for(int i = 0; i < allyCount; i++) {
				
				KeyValuePair<EntityId, DamageMeterInfo> allyPair = allyList[i];
				DamageMeterInfo allyInfo = allyPair.Value;
				
				Debug.Log("<color=" + allyColor + ">" + (i + 1) + "위 - 이름 : " + allyInfo.name + " 대미지 : " + allyInfo.damage + "</color>");
			}

			Debug.Log("<color=" + allyColor + ">◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼◆▼</color>");
		}

		/// <summary>
		/// Has the same layout as logDealMeter, but reads the heal meters and totals and uses its
		/// own colors.
		/// </summary>
		public void logHealMeter() {

			string allyColor = "#ff88ff";
			string enemyColor = "#8888ff";
			
			List<KeyValuePair<EntityId, DamageMeterInfo>> allyList;
			List<KeyValuePair<EntityId, DamageMeterInfo>> enemyList;
			
			Debug.Log("<color=" + enemyColor + ">♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥</color>");
			Debug.Log("<color=" + enemyColor + ">총 힐량 : " + _totalHealEnemy + "</color>");
			
			enemyList = getHealMeterEnemy();
			
			int enemyCount = enemyList.Count;
			for(int i = 0; i < enemyCount; i++) {
				
				KeyValuePair<EntityId, DamageMeterInfo> enemyPair = enemyList[i];
				DamageMeterInfo enemyInfo = enemyPair.Value;
				
				Debug.Log("<color=" + enemyColor + ">" + (i + 1) + "위 - 이름 : " + enemyInfo.name + " 힐 : " + enemyInfo.damage + "</color>");
			}
			
			Debug.Log("<color=" + enemyColor + ">◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑</color>");
			
			Debug.Log("<color=" + allyColor + ">♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥♣♥</color>");
			Debug.Log("<color=" + allyColor + ">총 힐량 : " + _totalHealAlly + "</color>");
			
			allyList = getHealMeterAlly();
			
			int allyCount = allyList.Count;
			for(int i = 0; i < allyCount; i++) {
				
				KeyValuePair<EntityId, DamageMeterInfo> allyPair = allyList[i];
				DamageMeterInfo allyInfo = allyPair.Value;
				
				Debug.Log("<color=" + allyColor + ">" + (i + 1) + "위 - 이름 : " + allyInfo.name + " 힐 : " + allyInfo.damage + "</color>");
			}
			
			Debug.Log("<color=" + allyColor + ">◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑◐◑</color>");
		}
		
		
		//++ private
		
		private bool isRepresentiveEntity(BaseEntity entity) {
			// An entity counts as its own representative only when it has no summoner.
			if ( null == entity ) {
				return false;
			}
			
			if (entity.hasSummoner()) {
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Resolves only one level: it returns the direct summoner and does not follow that
		/// summoner's own summoner.
		/// </summary>
		private BaseEntity getRepresentiveEntity(BaseEntity entity) {
			
			if ( null == entity ) {
				return null;
			}
			
			if (entity.hasSummoner()) {
				return entity.summoner;
			}
			
			return entity;
		}
		
		private void addDamage(ref Dictionary<EntityId, DamageMeterInfo> meter, BaseEntity entity, int damage) {
			
			// For an existing entry, the amount is added to the stored info. The name and icon
			// stay as they were when the entry was first created.
			if ( meter.ContainsKey ( entity.entityId ) ) {
				meter[entity.entityId].damage += (ulong)damage;
			}
			else {
				// On first sight, the display fields are filled once from the entity and then
				// seeded with this amount. A first hit of 50 therefore creates an entry with
				// damage 50.
				DamageMeterInfo info = getDamageInfo(entity);
				info.damage += (ulong)damage;
				
				meter.Add(entity.entityId, info);
			}
		}

		/// <summary>
		/// Builds a fresh info with zero damage. The name and icon are filled only for players,
		/// from the player's name and portrait, or for NPCs, from the localized NPC code and
		/// template icon. Any other entity kind keeps default name and icon values.
		/// </summary>
		private DamageMeterInfo getDamageInfo(BaseEntity entity) {

			DamageMeterInfo info = new DamageMeterInfo();
			Player	player	= null;
			Npc		npc		= null;

			// The isPlayer and isNpc flags pick the cast, so an entity whose flag does not match
			// its runtime type yields a null cast and gets no name.
			if(entity.isPlayer) {
				player	= entity as Player;
			}
			else if(entity.isNpc) {
				npc		= entity as Npc;
			}
			
			if ( null != player ) {
				info.name		= player.name;
				info.iconName	= player.playerTemplate.portraitName;
			}
			else if ( null != npc ) {
				info.name		= L10n.getDataCodeName(npc.npcTemplate.npcCode);
				info.iconName	= npc.npcTemplate.iconName;
			}

			info.damage = 0;

			return info;
		}

		/// <summary>
		/// Comparison used for descending order: it returns a positive value when rhs has more
		/// damage, which places lhs after rhs.
		/// </summary>
		private int sortTotalDamage(KeyValuePair<EntityId, DamageMeterInfo> lhs, KeyValuePair<EntityId, DamageMeterInfo> rhs) {

			if(rhs.Value.damage > lhs.Value.damage) {
				return 1;
			}
			else if(rhs.Value.damage < lhs.Value.damage) {
				return -1;
			}

			return 0;
		}
	}
}
