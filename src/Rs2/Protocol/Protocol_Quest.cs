/*
 * QuestData holds the raw quest fields, and its properties cast them to typed codes and enums.
 * getInfo first looks up the quest template in QuestTable by quest code. If the table has none, it
 * builds a template from the raw fields, then creates a QuestInfo from the template entry, the
 * progress count, the accept and clear flags and the end time. QuestClearResult reports rewards
 * and the next quest code in the same cast style.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// 서버에서 내리는 퀘스트 데이터
	/// 클라이언트에서 스키마 변환 전에 서버에서 가공을 한 뒤에 내려주는 데이터
	/// 클라이언트에서는 스키마 변환을 하고나서 Quest객체를 생성한다.
	/// </summary>
	[System.Serializable]
	public class QuestData
	{
		public uint quest_code;
		public byte quest_type;
		public short target_type;
		public uint target_value;
		public uint reward_item_1;
		public uint reward_amount_1;
		public uint reward_item_2;
		public uint reward_amount_2;
		public uint currentCount;
		public byte is_accepted;
		public byte is_cleared;
		public DateTime end_Time;
		
		public DataCode.Value questDataCode
		{
			get { return (DataCode.Value)quest_code; }
			set { quest_code = (uint)value; }
		}
		public QuestType questType
		{
			get { return (QuestType)quest_type; }
			set { quest_type = (byte)value; }
		}
		public QuestTargetType targetType
		{
			get { return (QuestTargetType)target_type; }
			set { target_type = (byte)value; }
		}
		public DataCode.Value rewardItem1
		{
			get { return (DataCode.Value)reward_item_1; }
			set { reward_item_1 = (uint)value; }
		}
		public DataCode.Value rewardItem2
		{
			get { return (DataCode.Value)reward_item_2; }
			set { reward_item_2 = (uint)value; }
		}
		public DateTime e_time
		{
			// For a Local or Unspecified end_Time, reads return UTC; writes convert the incoming
			// value to local time before storing it.
			get { return end_Time.ToUniversalTime(); }
			set { end_Time = value.ToLocalTime(); }
		}
		
		public QuestInfo getInfo()
		{
			QuestTemplate template = QuestTable.instance.getTemplate(this.questDataCode);
			if( template == null )
			{
				// The fallback schema carries only the code, type, target and reward fields.
				// Nothing else on the schema is set here.
				Schemas.quest_t schema = new Schemas.quest_t();
				schema.quest_code = this.quest_code;
				schema.quest_type = this.quest_type;
				schema.target_type = this.target_type;
				schema.target_value = this.target_value;
				schema.reward_item_1 = this.reward_item_1;
				schema.reward_amount_1 = this.reward_amount_1;
				schema.reward_item_2 = this.reward_item_2;
				schema.reward_amount_2 = this.reward_amount_2;
				template = new QuestTemplate(schema);
			}
			// Only is_accepted equal to 1 means accepted, while any nonzero is_cleared means
			// cleared. For example, 2 for both gives false and true. The raw end_Time is passed,
			// not e_time.
			return new QuestInfo( template.entry, this.quest_type, this.currentCount, (this.is_accepted==1), !(this.is_cleared==0), this.end_Time);
		}
	}
	
	/// <summary>
	/// 퀘스트 리스트
	/// </summary>
	[System.Serializable]
	public class QuestDataList
	{
		/// <summary>
		/// 현재 받은 퀘스트 리스트
		/// </summary>
		public List<QuestData> quest_list;
	}
	
	[System.Serializable]
	public class QuestBaseResult
	{
		/// <summary>
		/// 퀘스트 코드
		/// </summary>
		public uint quest_code;
		
		public DataCode.Value questDataCode
		{
			get { return (DataCode.Value)quest_code; }
			set { quest_code = (uint)value; }
		}
	}
	
	/// <summary>
	/// 퀘스크 클리어 결과
	/// </summary>
	[System.Serializable]
	public class QuestClearResult
	{
		public uint quest_code;
		public List<ItemInfo> reward_list;
		public uint next_quest_code;
		
		public DataCode.Value questDataCode
		{
			get { return (DataCode.Value)quest_code; }
			set { quest_code = (uint)value; }
		}
		
		public DataCode.Value nextQuestDataCode
		{
			get { return (DataCode.Value)next_quest_code; }
			set { next_quest_code = (uint)value; }
		}
	}
}
