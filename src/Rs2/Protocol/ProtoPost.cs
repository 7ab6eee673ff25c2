/*
 * Holds the mail protocol's data: single posts and post lists, the results of collecting posts of
 * each kind, and admin messages. PostData.getMessage chooses the text to show from messageType.
 * Each time value has a pair of properties that convert it between local time and UTC. PostData
 * keeps its times as local time, while the other classes here keep UTC and expose a local view.
 */
using System;
using System.Collections.Generic;

// 우편 관련 프로토콜

namespace Rs2.Protocol
{
	[Serializable] 
	public class PostData
	{
		public ulong 			id;				
		public string           senderName;		// 보내는 사람 닉네임
		public DateTime			sendTime;		// 보낸 시간
		public DateTime 		expireTime;		// 유효기간
		public PostMessageType	messageType;  	// 쪽지 타입
		public int				messageIdx;  	// 쪽지 메시지 코드
		public string           message;		// 패킷에 포함된 메시지.
		public DataCode.Value 	itemCode;      
		public int		   		itemCount;
		public int				categoryType;
		
		/// <summary>
		/// Casts the raw id both ways, so PostId and id always refer to the same stored value.
		/// </summary>
		public PostId postId
		{
			get { return (PostId)id; }
			set { id = (ulong)value; }
		}
		/// <summary>
		/// Custom messages return the sent text unchanged. Package messages return the localized
		/// name of messageIdx. Any other type returns the localized description of messageIdx, but
		/// only if that code's type is PostMessage; otherwise the result is an empty string.
		/// </summary>
		public string getMessage()
		{
			string msg = string.Empty;

			switch (messageType)
			{
				case PostMessageType.CustomMessage:
					msg	= message;
					break;

				case PostMessageType.PackageMessage:
					msg	= L10n.getDataCodeName((DataCode.Value)messageIdx);	// 패키지 이름 출력.
					break;

				default:
					if (DataCode.getCodeType((DataCode.Value)messageIdx) == CodeType.Value.PostMessage)
					{
						// For this one code, the localized description is used as a format string
						// with senderName passed as its argument; other codes use their
						// description unchanged.
						if (messageIdx == 771751947)
							msg = string.Format(L10n.getDataCodeDesc((DataCode.Value)messageIdx), senderName);
						else
							msg = L10n.getDataCodeDesc((DataCode.Value)messageIdx);
					}
					break;
			}
			return msg;
		}


		/// <summary>
		/// Setting a UTC value converts it to local time before it is stored, so reading it back
		/// gives a UTC value again.
		/// </summary>
		public DateTime sendTimeUTC
		{
			get { return sendTime.ToUniversalTime(); }
			set { sendTime = value.ToLocalTime(); }
		}
		public DateTime expireTimeUTC
		{
			get { return expireTime.ToUniversalTime(); }
			set { expireTime = value.ToLocalTime(); }
		}
	}


	[Serializable] 
	public class PostList
	{
		public uint				count; // 쪽지 개수.
		public List<PostData>   list;      	// 쪽지 배열.
	}


	[Serializable]
	public class ReceivedPostItem
	{
		public ulong 				id;
		public DataCode.Value		postedItemCode;
		public int 					totalCount;					// 누적개수
		public ItemInfo				item;						// 아이템
		public BuffInfo				buff;						// 버프정보		

		public PostId postId
		{
			get { return (PostId)id; }
			set { id = (ulong)value; }
		}
	}


	[Serializable]
	public class ReceivePostsAtOnce
	{
		public uint				addGold;					// 누적골드
		public uint				totalGold;
		public uint				addCash;
		public uint				totalCash;
		public uint				addSubCash;
		public uint				totalSubCash;
		public uint				addCashPoint;
		public uint				totalCashPoint;

		/// <summary>
		/// Kept in UTC; updateTime converts it to local time when read and back to UTC when set.
		/// </summary>
		public DateTime			updateTimeUTC;
		public int				addRaidTicket;				// 누적개수
		public int				totalRaidTicket;

		public DateTime updateTime
		{
			get { return updateTimeUTC.ToLocalTime(); }
			set { updateTimeUTC = value.ToUniversalTime(); }
		}
	}


	[Serializable]
	public class ReceiveGoldPosts
	{
		public int				addGold;					// 누적골드
		public int				totalGold;
	}


	[Serializable]
	public class ReceiveCashPosts
	{
		public int				addCash;					// 누적 다이아
		public int				totalCash;
		public int				addSubCash;					// 누적 다이아
		public int				totalSubCash;
		public int				addCashPoint;					// 누적 다이아
		public int				totalCashPoint;
		public DateTime			updateTimeUTC;

		public DateTime updateTime
		{
			get { return updateTimeUTC.ToLocalTime(); }
			set { updateTimeUTC = value.ToUniversalTime(); }
		}

	}


	[Serializable]
	public class ReceiveShoesPosts
	{
		public int				addFatigue;					// 누적 피로도
		public int				totalFatigue;
		public int				addRaidTicket;				// 누적 입장 티켓
		public int				totalRaidTicket;
		public ulong			uid;
		/// <summary>
		/// Unlike the uint uid fields in other results, uid is a ulong here, so itemId passes the
		/// value through without narrowing it.
		/// </summary>
		public ulong			itemId
		{
			get { return uid; }
			set { uid = value; }
		}
	}

	[Serializable]
	public class GmMessageData
	{
		public ulong  	messageId;		// 메시지 아이디
		public ulong   	accountId;		// 유저 아이디.
		public string	senderName;		// 보내는 사람		(string)
		public string	title;		// 제목				(string)
		public string	contents;		// 내용				(string)
		public byte		isRead;		// 읽었는지 여부.		(bool)
		public DateTime	expireDateUTC;		// 만료 시간		(datetime)

		/// <summary>
		/// Only a byte value of exactly 1 counts as read; 0 or any other value reads as unread.
		/// </summary>
		public bool		isReadMsg		{ get { return isRead == 1; } }
		public DateTime	expireDateTime	
		{ 
			get { return expireDateUTC.ToLocalTime(); }
			set { expireDateUTC = value.ToUniversalTime(); }
		}
	}

	[Serializable]
	public class GmMessageDataList
	{
		public List<GmMessageData> list; // 쪽지 배열.
	}

}
