/*
 * Serializable holder that pairs a scene object with a monster display which receives NPC
 * templates.
 */
using UnityEngine;

namespace Rs2
{	
	[System.Serializable]
	public struct GUIMonsterInfo{
		
		public GameObject rootObject;
		public GUIMonster monster;
		
		
		public void setInfo( NpcTemplate template)
		{
			
			monster.setInfo(template);
			
		}
		
	}
}
