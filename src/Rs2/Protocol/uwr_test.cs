/*
 * HTTP status helpers and serializable response shapes for version checks, terms, notices, the
 * notice board, chat notices and the quit prompt. HttpStatus treats 200, 201 and 304 as success,
 * and httpStatusCodeMessages maps failure codes to fixed English text. UDWOutput classifies its
 * string Code, while NoticeBoardInfoOutput falls back to defaults when its nested data is null.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Rs2.Protocol
{
public static class HttpStatus
{
	public enum Code
	{
		Ok = 200,			// 成功
		Created = 201,		// 作成された
		NotModified = 304,  // 変更なし(キャッシュした情報が古くない時に返ってくる数値)
		RequestTimeout = 408, // タイムアウト
		ConnectionFailed = 599, // 接続できなかった
	}

	/// <summary>
	/// Any int is cast to the enum, so codes not declared in Code compare unequal and give false.
	/// </summary>
	public static bool isSucceeded (int code)
	{
		return isSucceeded((HttpStatus.Code)code);
	}

	public static bool isSucceeded (HttpStatus.Code code)
	{
		// 304 counts as success because the cached copy is still current.
		return (code == HttpStatus.Code.Ok) || (code == HttpStatus.Code.Created) || (code == HttpStatus.Code.NotModified);
	}
}

public class httpStatusCodeMessages
{
    public static string getErrorMessage(int statusCode)
    {
        // Only 408 and 599 get specific text. Every other code, successful ones included, gets the
        // generic message.
        switch ((HttpStatus.Code)statusCode)
        {
            case HttpStatus.Code.RequestTimeout:
                return "Request Timeout";
            case HttpStatus.Code.ConnectionFailed:
                return "Connect Failed";
            default:
                return "Connection Error";
        }
    }
}


[Serializable]
public class UDWOutput
{
    public string Code;
    public string Url;
    public string Msg;

    // 独自拡張項目
    public string ext;
    
    public Data data;
    [Serializable]
    public class Data
    { 
        public string versionStatus;
    }

    public bool isOk()
    {
        // Code is compared as a string, so "0" matches but "00" or null does not.
        return Code == "0";
    }

    // 工事中
    public bool isUnderConstruction()
    {
        return Code == "1";
    }

    // アプリ更新
    public bool isAppUpdated()
    {
        return Code == "2";
    }
    
    // 告知文を非表示フラグ
    public bool isNoticeDisabled()
    {
        // Returns false when data is missing instead of dereferencing null.
        return (data!=null && data.versionStatus == "5");
    }
}

[Serializable]
public class TermsOutput
{
    public string Terms;
    public string Privacy;
    public string Cancel;
}

[Serializable]
public class NoticeOutput
{
    public NoticeList Text;
    public NoticeList Banner;

    public bool hasNotice()
    {
        // Text is always dereferenced, but Banner only when Text has no notice.
        return Text.hasNotice() || Banner.hasNotice();
    }
}
[Serializable]
public class NoticeList
{
    public int Count;
    public List<NoticeData> List;

    public bool hasNotice()
    {
        // Uses the Count field, not the length of List.
        return (Count > 0);
    }
}

[Serializable]
public class NoticeBoardInfoOutput
{
    [Serializable]
    public class FrontData {
        public int campId;
        public string content;
        public int frontViewOrder;
		public string frontImageUrl;
    }
    [Serializable]
    public class Data
    {
        public int latest_stamp;
		public bool lobby;
		public FrontData[] front_data;
    }
    public int code;
    public string message;
    public string debug;
    public Data data;
    
    public bool isSucceeded()
    {
        return code == 0;
    }

    // 最終更新時刻
    public int getLastestTimestamp()
    {
        // With no data, the timestamp reads as 0, lobby display as false and front data as null.
        if (data == null)
        {
            return 0;
        }
        return data.latest_stamp;
    }
	public bool shouldShowLobbyNotice(){
		if (data == null){
			return false;
		}
		return data.lobby;
	}

	public FrontData[] getFrontDatas(){
		if (data == null){
			return null;
		}
		return data.front_data;
	}
}


[Serializable]
public class chatNoticeData
{
    public int order_number;
    public string message;
    
    public DateTime start_at_utc;
    public DateTime end_at_utc;
    public DateTime start_at { get { return start_at_utc.ToLocalTime(); } }
    public DateTime end_at { get { return end_at_utc.ToLocalTime(); } }
};
[Serializable]
public class chatNoticeList
{
    public List<chatNoticeData> list;
    public bool hasNotice()
    {
        // Dereferences list directly, so list must be non-null.
        return (list.Count > 0);
    }
};

[Serializable]
public class NoticeData
{
    public string URL;
    public string Link;

    public bool hasLink()
    {
        // A null or empty Link means there is no link.
        return !string.IsNullOrEmpty(Link);
    }
}

[Serializable]
public class QuitOutput
{
    public string ImageUrl;
    public string LinkUrl;
}
}
