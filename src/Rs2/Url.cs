/*
 * Gathers the web addresses and fixed query values the client uses, and builds full request URLs
 * from them. Url holds page and API endpoints plus midx codes, and reads live server addresses
 * from a singleton manager at call time. Pelvedex formats query strings for the service info list,
 * the customer-center page and the unit forum, escaping user-supplied text, and signs forum
 * requests with an MD5 hex fingerprint.
 */
using System;

namespace Rs2
{
	public class Url
	{
		// 약관 페이지
		public const string termsUrl = "http://service.example/webview/terms/service.aspx";
		// 개인정보 취급방침 페이지
		public const string privacyUrl = "http://service.example/webview/terms/privacy.aspx";
		// 고객센터 웹페이지 URL
		public const string serviceCenterUrl = "http://service.example/webview/qna/qna.aspx";
		// udw 파일 리스트
		public const string udwUrl = "http://service.example/api/service_info.aspx";
		// 공지사항 리스트
		public const string noticeUrl = "http://service.example/api/notice_list.aspx";
		// 종료 안내 리스트
		public const string quitUrl = "http://service.example/api/ending_info.aspx";
		// 구독 해지 방법 페이지
		public const string subscriptionWithdrawGuideUrl = "http://service.example/webview/terms/cancel.aspx";
		// 유닛게시판
		public const string unitForumUrl = "http://board.example:10075/forum/list";

		/// <summary>
		/// Kept as strings, like the other query values, so string.Format inserts them unchanged.
		/// </summary>
		public const string midx_job = "10";
		public const string midx_activeSkill = "12";
		public const string midx_passiveSkill = "14";
		public const string midx_supporter = "16";
		public const string midx_prefix = "18";
		public const string midx_equip = "20";

		/// <summary>
		/// 인증서버 Url을 얻는다.
		/// </summary>
		/// <returns>인증서버 Url</returns>
		public static string getGameServerUrl()
		{
			// Read on each call, so a server address changed on the manager is picked up by the
			// next caller.
			return MonoSingleton<Four33Manager>.instance.gameServerUrl;
		}

		/// <summary>
		/// 매칭서버 Url을 얻는다.
		/// </summary>
		/// <returns>매칭서버 Url</returns>
		public static string getMatchServerUrl()
		{
			return MonoSingleton<Four33Manager>.instance.matchServerUrl;
		}

		/// <summary>
		/// 채팅서버 주소를 얻는다.
		/// </summary>
		/// <returns>채팅서버 주소와 포트</returns>
		public static KeyValue getChatServerAddress()
		{
			Four33Manager manager = MonoSingleton<Four33Manager>.instance;
			// Returns the address and port paired in a KeyValue instead of as one joined string.
			return new KeyValue(manager.chatServerAddress, manager.chatServerPort);
		}

		/// <summary>
		/// 업데이트 기본 Url을 얻는다.
		/// </summary>
		/// <returns>업데이트 기본 Url</returns>
		public static string getBaseUpdateUrl()
		{
			// Unlike the other server getters, this value is fixed in code and not read from the
			// manager.
			return "http://203.0.113.10/share/rs2m/release/shipping";
		}
	}

	public class Pelvedex
	{
		/// <summary>
		/// Sent as the version parameter of getUdwUrl.
		/// </summary>
		public const string udwVersion = "1.0.56";
		
		public const string ssn = "57";
		public const string filesetno = "0";
		public const string widx = "1";
		public const string c2code = "0";
		public const string unitstat = "1";
		public const string country = "kr";
		public const string lang = "ko";
		/// <summary>
		/// zone is sent as the game_server parameter of the customer-center URL.
		/// </summary>
		public const int zone = 1;
		public const int world = 1;
		
		public static string getUdwUrl()
		{
			// Only constants and app info go into this query, so none of it is escaped.
			return string.Format("{0}?ssn={1}&bundleid={2}&market={3}&version={4}&filesetno={5}", Url.udwUrl, ssn, Rs2AppInfo.bundleid, Rs2AppInfo.market, udwVersion, filesetno);
		}

		public static string getNoticeUrl()
		{
			return Url.noticeUrl;
		}
		
		public static string getQuitUrl()
		{
			return Url.quitUrl;
		}

		public static string getServiceCenterUrl(string userNickname)
		{
			string deviceModel = null;
			string os = null;
			string clientVersion = null;

			deviceModel = UnityEngine.SystemInfo.deviceModel;
			clientVersion = CurrentBundleVersion.version;
			os = UnityEngine.SystemInfo.operatingSystem;

			// Nickname, device model, client version and OS text are escaped because they may
			// contain spaces or symbols. The account id, market and zone are inserted as they are.
			return string.Format("{0}?user_app_id={1}&user_nickname={2}&device_info={3}&game_ver={4}&os_ver={5}&platform={6}&game_server={7}", 
				Url.serviceCenterUrl, 
				Singleton<Account>.instance.id,
				UnityEngine.WWW.EscapeURL(userNickname),
				UnityEngine.WWW.EscapeURL(deviceModel),
				UnityEngine.WWW.EscapeURL(clientVersion),
				UnityEngine.WWW.EscapeURL(os),
				Rs2AppInfo.market,
				zone);
		}
		
		public static string getUnitforumUrl(string midx, string c1code, string gusn, string nick, string level)
		{
			// The fingerprint hashes ssn, gusn, nick, level and unitstat joined with no separator
			// and uses the raw nick, while the nick placed in the URL is escaped.
			string pelvedex_fp = Md5Sum(string.Format("{0}{1}{2}{3}{4}", ssn, gusn, nick, level, unitstat));
			return string.Format("{0}?ssn={1}&midx={2}&widx={3}&c1code={4}&c2code={5}&gusn={6}&nick={7}&level={8}&unitstat={9}&lang={10}&pelvedex_fp={11}", 
				Url.unitForumUrl, 
				ssn,
				midx,
				widx,
				c1code,
				c2code,
				gusn,
				UnityEngine.WWW.EscapeURL(nick),
				level,
				unitstat,
				lang,
				pelvedex_fp);
		}

		public static string Md5Sum(string strToEncrypt)
		{
			System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
			byte[] bytes = ue.GetBytes(strToEncrypt);
			
			// hash bytes
			System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] hashBytes = md5.ComputeHash(bytes);
			
			// Convert the hash bytes to a string (base 16)
			string hashString = "";
			
			for (int i = 0; i < hashBytes.Length; i++)
			{
				// ToString with base 16 drops leading zeros, so each byte is padded to two digits;
				// 0x0A becomes "0a". MD5 yields 16 bytes, giving 32 characters, so the final
				// PadLeft leaves the string unchanged.
				hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
			}
			
			return hashString.PadLeft(32, '0');
		}

		public static void openSubscriptionWithdrawGuide()
		{
			// Opens the cancellation guide outside the game through Unity's OpenURL.
			UnityEngine.Application.OpenURL(Url.subscriptionWithdrawGuideUrl);
		}
	}
}
