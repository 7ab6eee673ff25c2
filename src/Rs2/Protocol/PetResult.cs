/*
 * Serializable result shapes for pet operations: pet lists with passive skills, evolution outcomes
 * with a skill code, skill-combine outcomes with gold and skills, and attainment results pairing a
 * package code with an item.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rs2.Protocol
{
	[Serializable]
	public class PetResult{
		public List<PetInfo> pet_list;
		public List<PetPassiveSkill> skills;
	}

	/// <summary>
	/// ペット進化結果
	/// </summary>
	[Serializable]
	public class EvolutionPetResult{
		public DataCode.Value skillCode;	// スキルコード
		public int brightener;
	}

	/// <summary>
	/// ペットスキル合成結果
	/// </summary>
	[Serializable]
	public class CombineSkillPetResult {
		public long gold;
		public List<PetPassiveSkill> skills;
	}
	
	[System.Serializable]
	public class AttainmentResultData{
		public DataCode.Value packageCode;
		public ItemInfo item;
	}
}
