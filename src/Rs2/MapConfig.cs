/*
 * Tracks a stage position as nation, region, stage and difficulty, and converts it to and from a
 * packed scene code through SceneCode. The stepping methods move that position forward or back and
 * look up region counts and templates in SceneTable. Each step stops at the first or last nation
 * and leaves the fields unchanged when it can't move.
 */
using System;
using System.Collections.Generic;

namespace Rs2
{
	[Serializable]
	public partial class MapConfig
	{
		public class NationComparer : IEqualityComparer<StageNation>
		{
			public virtual bool Equals(StageNation x, StageNation y)
			{
				return x == y;
			}

			public virtual int GetHashCode(StageNation obj)
			{
				return obj.GetHashCode();
			}
		}//public class NationComparer : IEqualityComparer<StageNation>

		public StageNation			nation;
		public byte					region;
		public byte					stage;
		public StageDifficulty		difficulty;

		public MapConfig() : this( StageNation.First ) {}
		public MapConfig( StageNation n ) : this( n, 1, 1, StageDifficulty.Normal ) {}
		public MapConfig( StageNation n, byte r, byte s, StageDifficulty d )
		{
			nation		= n;
			region		= r;
			stage		= s;
			difficulty	= d;
		}

		/// <summary>
		/// Getting packs the four fields into one code; setting decodes a code and overwrites all
		/// four fields.
		/// </summary>
		public DataCode.Value sceneCode
		{
			get { return SceneCode.makeSceneCode( nation, region, stage, difficulty ); }
			set
			{
				nation		= SceneCode.getNation		( value );
				region		= SceneCode.getRegion		( value );
				stage		= SceneCode.getIndex		( value );
				difficulty	= SceneCode.getDifficulty	( value );
			}
		}

		public SceneTemplate sceneTemplate
		{
			get { return SceneTable.instance.getTemplate( sceneCode ); }
		}

		/// <summary>
		/// A code with no template returns false, so unknown codes never match any stage type.
		/// </summary>
		public static bool isInSceneTable( DataCode.Value stageCode, StageType.Value targetStageType )
		{
			SceneTemplate template = SceneTable.instance.getTemplate( stageCode );
			if( null == template ) return false;

			return targetStageType == template.stageType;
		}

		public bool nextNation()
		{
			if( nation >= (StageNation)PropertyTable.maxNationCount )
			{
				return false;
			}

			++nation;

			return true;
		}

		public bool prevNation()
		{
			if( nation <= StageNation.First )
			{
				return false;
			}

			--nation;

			return true;
		}

		/// <summary>
		/// Example: at region 3 of a nation with 3 regions, this moves to the next nation at region
		/// 1, stage 1, Normal. At the last nation it returns false and changes nothing.
		/// </summary>
		public bool nextRegion()
		{
			if( region < SceneTable.instance.getAllRegionCount( nation ) )
			{
				++region;
				stage		 = 1;
				return true;
			}

			if( !nextNation() ) return false;
			region		 = 1;
			stage		 = 1;
			difficulty	 = StageDifficulty.Normal;

			return true;
		}

		/// <summary>
		/// Difficulty is kept; stepping back into the previous nation lands on its last region.
		/// </summary>
		public bool prevRegion()
		{
			if( region > 1 )
			{
				--region;
				stage		= 1;
			}
			else
			{
				if( !prevNation() ) return false;
				region		= (byte)SceneTable.instance.getAllRegionCount( nation );
				stage		= 1;
			}

			return true;
		}

		public void nextStage()
		{
			byte		nation	= (byte) this.nation;
			byte		region	= this.region;
			byte		stage	= this.stage;

			// Stages run 1 to 7; past 7 the position rolls into the next region at stage 1.
			if( this.stage < 7 )
			{
				++this.stage;
			}
			else
			{
				if( !nextRegion() )
				{
					this.stage = stage;
					return;
				}
				this.stage = 1;
			}

			// A new position that isn't a Mission stage in the scene table is undone by restoring
			// the nation, region and stage saved above.
			if( isInSceneTable( sceneCode, StageType.Value.Mission ) )
			{
				return;
			}

			this.nation = (StageNation)nation;
			this.region = region;
			this.stage = stage;
		}

		public void prevDifficulty()
		{
			switch( difficulty )
			{
			case StageDifficulty.VeryHard:
			case StageDifficulty.Hard:
				--difficulty;
				region = (byte)SceneTable.instance.getAllRegionCount( nation );
				stage = 7;
				break;

			// From any other difficulty this steps back a nation and starts it at VeryHard, region
			// 1; at the first nation nothing changes.
			default:
				if( !prevNation() ) return;
				region = 1;
				stage = 1;
				difficulty = StageDifficulty.VeryHard;
				break;
			}
		}

		public void nextDifficulty()
		{
			switch( difficulty )
			{
			case StageDifficulty.VeryHard:
				if( nextNation() )
				{
					region = 1;
					stage = 1;
					difficulty = StageDifficulty.Normal;
				}
				break;

			default:
				++difficulty;
				stage = 1;
				region = 1;
				break;
			}
		}

		/// <summary>
		/// Only nation and region are compared; stage and difficulty are ignored.
		/// </summary>
		public bool isValidRegion( DataCode.Value value )
		{
			if( !DataCode.isValid( value ) ) return false;

			return ( nation == SceneCode.getNation( value ) ) && ( region == SceneCode.getRegion( value ) );
		}
	}//public class MapConfig
}
