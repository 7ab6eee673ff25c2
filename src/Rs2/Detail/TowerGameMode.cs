/*
 * Sets up a tower stage. It reads the tower code once from the game manager and uses it to look up
 * a tower template. The template's monster list fills the existing waves, and its time limit
 * replaces the default play time. Both values are cached lazily on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2.Detail
{
	public class TowerGameMode : GameMode
	{
		DataCode.Value _towerCode;
		TowerTemplate _towerTemplate;

		DataCode.Value towerCode
		{
			get
			{
				// A default code means it has not been loaded yet, so a manager that still returns
				// default is asked again on every access.
				if ( _towerCode == default( DataCode.Value ) )
					_towerCode = MonoSingleton< GameManager >.instance.currentTowerCode;

				return _towerCode;
			}
		}

		public TowerTemplate towerTemplate
		{
			get
			{
				if ( _towerTemplate == null )
					_towerTemplate = BaseDataTable< TowerTable, TowerTemplate, DataCode.Value >.instance.getTemplate( towerCode );

				return _towerTemplate;
			}
		}

		public override void setWaveWithTable()
		{
			if ( !MonoSingleton< WaveManager >.hasInstance() )
				return;

			if ( towerTemplate == null )
				return;

			Dictionary< string, Wave >.Enumerator waveEnumerator = MonoSingleton< WaveManager >.instance.dicWave.GetEnumerator();
			List < TowerMonsterInfo > monsterInfos = towerTemplate.getMonsterInfos();

			// Monster info i goes to the i-th wave in dictionary enumeration order. Once the waves
			// run out, the remaining infos are skipped, so 5 infos and 3 waves add only 3 spawns.
			for ( int i = 0; i < monsterInfos.Count; i++ )
			{
				if ( !waveEnumerator.MoveNext() )
					continue;

				Wave wave = waveEnumerator.Current.Value;
				// A null wave still uses up its monster info.
				if ( null == wave )
					continue;

				SpawnInfo info = new SpawnInfo();

				info.entityType = EntityType.Value.Monster;
				info.entityCode = ( int )monsterInfos[i].monsterCode;
				info.entityCount = monsterInfos[i].monsterAmount;
				info.entityLevel = monsterInfos[i].monsterLevel;

				wave.spawnInfos.Add( info );
			}
		}

		public override StageType.Value getType()
		{
			return StageType.Value.Tower;
		}

		public override SceneType getBaseScene()
		{
			return SceneType.Lobby;
		}

		public override bool canRevive()
		{
			return false;
		}

		public override int getPlayLimitTime()
		{
			// With no template, the base mode's limit applies.
			if ( towerTemplate == null )
				return base.getPlayLimitTime();

			return ( int )towerTemplate.timeLimitSec;
		}
	}
}
