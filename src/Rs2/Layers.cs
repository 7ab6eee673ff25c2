using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// A container class for layers. Since Unity does not give us fine-grained layer access, this class provides that.
	/// We also provide masks for each layer, since most Unity APIs require a constant mask instead of layer.
	/// </summary>
	public static class Layers
	{
		public const int defaultLayer					= 0;
		public const int transparentFxLayer				= 1;
		public const int ignoreRaycastLayer				= 2;
		public const int waterLayer						= 4;
		public const int builtInUILayer					= 5;

		public const int bossLayer						= 8;

		public const int allyLayer						= 9;
		public const int enemyLayer						= 10;
		public const int worldLayer						= 11;

		public const int breakableLayer					= 12;
		public const int monsterLayer					= 13;
		public const int droppableLayer					= 14;
		public const int trapLayer						= 15;

		public const int forceCameraRatioLayer          = 18;
		public const int evadeLayer						= 19;

		public const int myWeaponLayer					= 21;
		public const int otherWeaponLayer				= 22;
		public const int monsterWeaponLayer				= 23;

		public const int skillLayer						= 25;
		public const int triggerLayer					= 26;
		public const int obstacleLayer					= 27;
		public const int colliderWallLayer				= 28;
		public const int noLightmapLayer				= 29;
		public const int guiLayer						= 30;
		public const int noCollissionLayer				= 31;
		
		public const int defaultMask					= 1 << defaultLayer;
		/// <summary>
		/// All 32 bits are set, so every layer is included.
		/// </summary>
		public const int allMask						= ~( 0 );
		public const int skillMask						= 1 << skillLayer;
		public const int triggerMask					= 1 << triggerLayer;
		public const int obstacleMask					= 1 << obstacleLayer;
		public const int colliderWallMask				= 1 << colliderWallLayer;
		public const int allyMask						= 1 << allyLayer;
		public const int enemyMask						= 1 << enemyLayer;
		public const int worldMask						= 1 << worldLayer;
		public const int breakableMask					= 1 << breakableLayer;
		public const int monsterMask					= 1 << monsterLayer;

		/// <summary>
		/// The floor uses the same bit as the world layer.
		/// </summary>
		public const int floorMask						= 1 << worldLayer;

		public const int evadeMask						= 1 << evadeLayer;

		public const int entityMask						= allyMask | enemyMask | breakableMask | monsterMask;
		public const int otherCharacterMask				= enemyMask | monsterMask;

		/// <summary>
		/// These masks list what each side's weapons can hit. Each side's own layer is left out,
		/// except in the player AoE mask, which adds allies back.
		/// </summary>
		public const int playerHittableMask				= enemyMask | breakableMask | monsterMask | evadeMask | skillMask;
		public const int otherHittableMask				= allyMask | breakableMask | monsterMask | evadeMask | skillMask;
		public const int monsterHittableMask			= allyMask | enemyMask | evadeMask | skillMask;

		public const int aoePlayerHittableMask			= playerHittableMask | allyMask;
		public const int aoeMonsterHittableMask			= monsterHittableMask;

		/// <summary>
		/// Allies target what player weapons hit, and enemies target what other weapons hit.
		/// </summary>
		public const int allyTargetingMask				= playerHittableMask;
		public const int enemyTargetingMask				= otherHittableMask;
		/// <summary>
		/// Creates a mask using all the layers given.
		/// </summary>
		/// <param name="layers">The layers to include in the mask</param>
		/// <returns>A mask that includes all provided layers</returns>
		static public LayerMask createInclusiveMask(int[] layers)
		{
			int mask = 0;

			for (int idx = 0; idx < layers.Length; idx++)
			{
				// A layer must be in 0..31. In C#, shift counts are masked to five bits, so 32
				// wraps around to layer 0. Example: layers {9,10} give 0x600.
				mask |= 1 << layers[idx];
			}

			return mask;
		}

		/// <summary>
		/// Create an inverse mask using all the layers given. This is useful for when we want
		/// most layers to be present, but only exclude a few.
		/// </summary>
		/// <param name="layers">The layers to exclude from the mask</param>
		/// <returns>A mask that does not include the provided layers</returns>
		static public LayerMask createExclusiveMask(
			int[] layers
		)
		{
			int mask = 0;

			for (int idx = 0; idx < layers.Length; idx++)
			{
				mask |= 1 << layers[idx];
			}

			// Every bit not listed is set, including the unused bits.
			return ~mask;
		}

		/// <summary>
		/// Whether a layer on this mask is included
		/// </summary>
		/// <param name="m"></param>
		/// <param name="layer"></param>
		/// <returns>Returns true if the layer is visible</returns>
		public static bool hasLayer(LayerMask m, int layer)
		{
			// The result is true when the layer bit is set in the mask.
			return 0 != ( m & ( 1 << layer ) );
		}

		/// <summary>
		/// Any other layer gets no character mask, but world and obstacle are always added, so
		/// weapons always collide with level geometry.
		/// </summary>
		public static int getCollisionLayerMaskOfWeapon(int layer)
		{
		    int mask = 0;
		    
			if (layer == myWeaponLayer)
			{
				mask = playerHittableMask;
			}
			else if (layer == otherWeaponLayer)
			{
				mask = otherHittableMask;
			}
			else if (layer == monsterWeaponLayer)
			{
				mask = monsterHittableMask;
			}

			mask |= worldMask | obstacleMask;
			return mask;
		}

		/// <summary>
		/// Local players get myWeaponLayer and remote players get otherWeaponLayer. A summoned
		/// entity uses its summoner's layer, resolved recursively. The final fallback returns 0,
		/// the default layer.
		/// </summary>
		public static int getWeaponLayer(BaseEntity owner)
		{
			if (owner.isPlayer)
			{
				if (owner.isLocalPlayer())
				{
					return myWeaponLayer;
				}
                return otherWeaponLayer;
			}
			else if (owner.isMonster)
			{
				return monsterWeaponLayer;
			}
			else if (null != owner.summoner)
			{
                return getWeaponLayer(owner.summoner);
			}
			else if (owner.isSupporter)
			{
                return noCollissionLayer;
			}
            else if ( !owner.isNpc )
            {
                return noCollissionLayer;
            }

            return 0;
		}
	}

	public class Tags
	{
		public const string playerTag					= "Player";
        public const string monsterTag					= "Monster";
		public const string guiTag						= "GUI";
		public const string lodTag						= "LOD";
		public const string levelConfigTag				= "Level_Config";
        public const string colliderTag					= "collider";
        public const string bakedLightsTag              = "baked_lights";
        public const string destination                 = "destination";
    }

    public static class CostumeWearType
    {
        public enum Value : byte
        {
            Replace, 
            Whole,   
            
            Boundary
        }

        public static bool isValid(Value value)
        {
            // Boundary marks the end of the valid range, so it is not a valid value itself.
            return Value.Replace <= value && value < Value.Boundary;
        }
    }
}
