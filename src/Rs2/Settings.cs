/*
 * Keeps player preferences and small saved records as static helpers over Unity PlayerPrefs and
 * ObscuredPrefs, each under its own fixed key. Most settings are single flags, numbers or strings,
 * with a chosen default when the key is missing. Three are packed into one string: seen notices as
 * JSON with one-day deadlines dropped on read, purchases as "sku,idx" pairs joined by '|', and
 * help-page flags as "category:bool" pairs joined by ','. The language and help-page maps live in
 * static fields, so the help map must be loaded by isDisplayedHelpPage before setDisplayedHelpPage
 * saves it. The component itself only asks to survive scene loads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Text;

namespace Rs2
{
public partial class Settings : MonoSingleton<Settings>
{
#region saved settings
	/// <summary>
	/// Never read from or written to prefs. It is null until the first setLanguage call, and the
	/// currentLanguage getter fills it with the default on first read.
	/// </summary>
	static private string _currentLanguage;

#region notice
	[Serializable]
	[Obfuscation(Exclude = true)]
	public partial class NoticeEntry
	{
		public string url;
		/// <summary>
		/// Compared with TimeManager.serverTime, so it is in server time and not device time.
		/// </summary>
		public DateTime deadline;

		/// <summary>
		/// Leaves url null and deadline at DateTime.MinValue, which reads as already expired.
		/// </summary>
		public NoticeEntry()
		{
		}

		public NoticeEntry(string url, DateTime deadline)
		{
			this.url = url;
			this.deadline = deadline;
		}

		/// <summary>
		/// Strictly later only: at the exact deadline the entry is still live.
		/// </summary>
		public bool isExpired()
		{
			return TimeManager.serverTime > deadline;
		}
	}
	
	[Serializable]
	[Obfuscation(Exclude = true)]
	public class SeenNotices
	{
		/// <summary>
		/// Kept in insertion order; add does not check for an existing url, so addSeenNotice does
		/// that before adding.
		/// </summary>
		public List<NoticeEntry> entries = new List<NoticeEntry>();

		public void add(NoticeEntry entry)
		{
			entries.Add(entry);
		}
		public void remove(int index)
		{
			entries.RemoveAt(index);
		}
		public int getCount()
		{
			return entries.Count;
		}
		public NoticeEntry getAt( int index ) { return entries[index]; }
		/// <summary>
		/// List.Find returns the first entry whose url matches, or null when none does.
		/// </summary>
		public NoticeEntry getEntry(string url)
		{
			return entries.Find( e => { return e.url == url; } );
		}
		
		public bool canSee(string url)
		{
			NoticeEntry found = getEntry(url);
			return found == null;
		}
	}
	#endregion
	
#region helpPage
	/// <summary>
	/// Empty until isDisplayedHelpPage loads it from "helpPageData". From then on reads come from
	/// here and the saved string is not read again.
	/// </summary>
	static private Dictionary<Rs2.Protocol.TutorialCategory, bool> displayedHelp = new Dictionary<Rs2.Protocol.TutorialCategory, bool>();
	#endregion
#endregion

#region methods
	public override void Init()
	{
		// Keeps this singleton alive across scene loads.
		DontDestroyOnLoad(this);
	}
#region setting helper
	/// <summary>
	/// Only the key's presence counts, because isDirty checks HasKey. Storing 0 would still read as
	/// dirty, so clearDirty has to delete the key.
	/// </summary>
	static public void setDirty(string key)
	{
		UnityEngine.PlayerPrefs.SetInt(key, 1);
	}
	
	static public void clearDirty( string key )
	{
		UnityEngine.PlayerPrefs.DeleteKey(key);
	}
	
	static public bool isDirty(string key)
	{
		return UnityEngine.PlayerPrefs.HasKey(key);
	}
#endregion
	
#region language
	static public string currentLanguage
	{
		get
		{
			// The first read has a side effect: setDefaultLanguage loads the localisation file and
			// may change the thread culture.
			if (string.IsNullOrEmpty(_currentLanguage))
				setDefaultLanguage();
		
			return _currentLanguage;
		}
	}
	
	static public void setDefaultLanguage()
	{
		setLanguage( getDefaultLanguage() );
	}
	
	static public bool setLanguage(string lang)
	{
		// Computed before loading, so a call with the current language still goes through
		// loadNguiLanguage and reloads its data, then returns false.
		bool isSameLanguage = lang == _currentLanguage;
		
		// load ngui language
		loadNguiLanguage(lang, isSameLanguage);
		
		// check if it is already set the same language as you are trying to set 
		if (_currentLanguage == lang)
		{
			return false;
		}
		else
		{
			// set the language resource
			if (lang == SupportLanguages.Code.Korean.ToString())
			{
				// Only Korean changes the thread culture; any other language leaves the culture as
				// it is.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("ko-KR");
			}
			
			// Recorded even when no language file was found.
			_currentLanguage = lang;
			return true;
		}
	}
	
	static public string getDefaultLanguage()
	{
		return SupportLanguages.defaultLanguage.ToString();
	}
	
	static private void loadNguiLanguage(object lang, bool isSameLanguage)
	{
		if (isSameLanguage)
		{
			// reset the current language before reloading it
			Localization.Set((string)lang, (byte[])null);
		}
		
		// When no file is found, Set is skipped and Localization gets no new data for lang.
		UnityEngine.TextAsset textAsset = ResourceManager.loadLanguageFile((string)lang);

		if (textAsset != null)
		{
			Localization.Set((string)lang, textAsset.bytes);
			
			// release the asset once its data has been handed over
			UnityEngine.Resources.UnloadAsset(textAsset);
		}
	}
#endregion
	
#region login
	static public bool wasLoggedIn()
	{
		// Independent of the auto-login platform key, so disableAutoLogin leaves this flag at 1.
		return UnityEngine.PlayerPrefs.GetInt("LoggedIn", 0) != 0;
	}
	
	static public void setLoginInfo(Rs2AppInfo.PlatformCode loginPlatform, string platformUsn)
	{
		// All three values are written together on each login. The user number goes through
		// ObscuredPrefs and the flags through PlayerPrefs.
		UnityEngine.PlayerPrefs.SetInt("LoggedIn", 1);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("PlatformUsn", platformUsn);
		UnityEngine.PlayerPrefs.SetInt("AutoLoginPlatform", (int)loginPlatform);
	}
	static public void disableAutoLogin()
	{
		// -1 is also the value getAutoLoginPlatform returns when the key is missing.
		UnityEngine.PlayerPrefs.SetInt("AutoLoginPlatform", -1);
	}
	
	static public bool shouldLoginAuto()
	{
		// A stored code, or -1 when nothing is saved, counts as auto-login unless it casts to
		// PlatformCode.Unknown.
		return getAutoLoginPlatform() != Rs2AppInfo.PlatformCode.Unknown;
	}
	
	static public string getAutoLoginPlatformUsn()
	{
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("PlatformUsn", string.Empty);
	}
	
	static public Rs2AppInfo.PlatformCode getAutoLoginPlatform()
	{
		return (Rs2AppInfo.PlatformCode)UnityEngine.PlayerPrefs.GetInt("AutoLoginPlatform", -1);
	}
	static public string getGuestAccountId()
	{
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("GuestAccountId", string.Empty);
	}
	
	static public void setGuestAccountId( string id )
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("GuestAccountId", id);
	}
#endregion

#region scenario
	static public void setScenarioVoicesDownloaded()
	{
		UnityEngine.PlayerPrefs.SetInt("ScenarioVoicesDownloaded", 1);
	}
	static public bool wasScenarioVoicesDownloaded()
	{
		return UnityEngine.PlayerPrefs.GetInt("ScenarioVoicesDownloaded", 0) != 0;
	}
#endregion

#region termsAgree
	static public void setTermsAgreed()
	{
		UnityEngine.PlayerPrefs.SetInt("termsAgree", 1);
	}
	
	static public bool isTermsAgreed()
	{
		int isAgreed = UnityEngine.PlayerPrefs.GetInt("termsAgree", 0);
		return isAgreed > 0;
	}
#endregion

#region etc option
	static public void setContinuousBattleAlarm( bool on )
	{
		// Stored as 1 for on and 0 for off.
		UnityEngine.PlayerPrefs.SetInt("continuousBattleAlarm", (!on) ? 0 : 1 );
	}
	
	static public bool isContinuousBattleAlarmOn()
	{
		// A missing key reads as on.
		return UnityEngine.PlayerPrefs.GetInt("continuousBattleAlarm", 1 ) != 0;
	}
	
	static public void setHiddenStageAlarm( bool on )
	{
		UnityEngine.PlayerPrefs.SetInt("HiddenStageAlarm", (!on) ? 0 : 1 );
	}
	
	static public bool isHiddenStageAlarmOn()
	{
		return UnityEngine.PlayerPrefs.GetInt("HiddenStageAlarm", 1 ) != 0;
	}	
	
	static public void setPortraitBuffFxOn( bool on )
	{
		UnityEngine.PlayerPrefs.SetInt("PortraitBuffFx", (!on) ? 0 : 1 );
	}
	
	static public bool isPortraitBuffFxOn()
	{
		// A missing key reads as on; once saved, any nonzero value is on.
		return ! UnityEngine.PlayerPrefs.HasKey("PortraitBuffFx") ? true : UnityEngine.PlayerPrefs.GetInt("PortraitBuffFx", 1 ) != 0;
	}

	static public void setBattleStopByHiddenStage( bool on )
	{
		UnityEngine.PlayerPrefs.SetInt("battleStopByHiddenStage", (!on) ? 0 : 1 );
	}
	
	static public bool isBattleStopByHiddenStageOn()
	{
		// Unlike the other alarms, a missing key reads as off; once saved, any nonzero value is
		// on.
		return ! UnityEngine.PlayerPrefs.HasKey("battleStopByHiddenStage") ? false : UnityEngine.PlayerPrefs.GetInt("battleStopByHiddenStage", 1 ) != 0;
	}	
	
	static public void setQuality(int level)
	{
		UnityEngine.PlayerPrefs.SetInt("Quality", level);
	}
	
	static public int getQuality()
	{
		// Returns -1 when no level was ever saved, so callers can tell "unset" from any saved
		// level.
		return UnityEngine.PlayerPrefs.HasKey("Quality") ? UnityEngine.PlayerPrefs.GetInt("Quality") : -1;
	}
	
	static public void setLowResolutionTextures(bool on)
	{
		UnityEngine.PlayerPrefs.SetInt("LowResolutionTexture", (!on) ? 0 : 1);
	}
	
	static public bool getLowResolutionTextures()
	{
		// False until set; any nonzero saved value means on.
		return UnityEngine.PlayerPrefs.HasKey("LowResolutionTexture") ? UnityEngine.PlayerPrefs.GetInt("LowResolutionTexture", 0) != 0 : false;
	}
	
	static public void setScreenDimming(bool on)
	{
		UnityEngine.PlayerPrefs.SetInt("ScreenDimming", (!on) ? 0 : 1);
	}
	
	static public bool shouldDimScreen()
	{
		// False until set; any nonzero saved value means on.
		return UnityEngine.PlayerPrefs.HasKey("ScreenDimming") ? UnityEngine.PlayerPrefs.GetInt("ScreenDimming") != 0 : false;
	}
#endregion
	
#region auto settings
	static public string getAutoSkills()
	{
		// Unity returns an empty string for a missing key, so callers get "" before the first
		// save.
		return UnityEngine.PlayerPrefs.GetString("AutoSkills");
	}
	static public void setAutoSkills(string autoSkillValues)
	{
		UnityEngine.PlayerPrefs.SetString("AutoSkills", autoSkillValues);
	}
	
	static public string getAutoMoves()
	{
		return UnityEngine.PlayerPrefs.GetString("AutoMoves");
	}
	static public void setAutoMoves(string autoMoveValues)
	{
		UnityEngine.PlayerPrefs.SetString("AutoMoves", autoMoveValues);
	}
#endregion
#region prologue
	static public bool shouldPlayPrologue()
	{
		// True until setProloguePlayed stores 1.
		return UnityEngine.PlayerPrefs.GetInt("PrologueMovie", 0) == 0;
	}
	
	static public void setProloguePlayed()
	{
		UnityEngine.PlayerPrefs.SetInt("PrologueMovie", 1);
	}
#endregion

#region notice
	static public void addSeenNotice(string url)
	{
		// The expired entries are already gone from what comes back, so an expired url is added
		// again with a new deadline. The save below also writes out the pruned list.
		SeenNotices seenNotices = getSeenNotices();
		
		if (seenNotices == null)
		{
			seenNotices = new SeenNotices();
		}
		else if (seenNotices.getEntry(url) != null)
		{
			// Already seen and not expired: nothing is saved and the deadline is not pushed back.
			return;
		}
		
		// Example: serverTime 10:00 gives a deadline of 10:00 the next day. canSeeNotice returns
		// false for that url until then.
		DateTime deadline = TimeManager.serverTime + TimeSpan.FromDays(1);
		seenNotices.add( new NoticeEntry(url, deadline) );
		
		string json;
		try
		{
			json = JsonUtil.toJson(seenNotices);
		}
		catch (System.Exception)
		{
			// If serialising fails, nothing is saved and the notice stays visible.
			return;
		}
		
		// Overwrites the whole stored list each time.
		UnityEngine.PlayerPrefs.SetString("EventNotice", json);
	}
	
	static public bool canSeeNotice(string url)
	{
		SeenNotices seenNotices = getSeenNotices();
		
		// With no store, or one that cannot be read, every notice can be seen.
		NoticeEntry entry = ( seenNotices == null ) ? null : seenNotices.getEntry(url);
		
		return entry == null;
	}
		
	static private SeenNotices getSeenNotices()
	{
		// Expired entries are dropped only from the returned object. The stored string keeps them
		// until the next addSeenNotice saves.
		if (!UnityEngine.PlayerPrefs.HasKey("EventNotice"))
			return null;
		
		string json = UnityEngine.PlayerPrefs.GetString("EventNotice");
		
		if (string.IsNullOrEmpty(json))
			return null;
		
		SeenNotices seenNotices;
		
		try
		{
			seenNotices = JsonUtil.fromJson<SeenNotices>(json);
		}
		catch (System.Exception)
		{
			// Unreadable JSON is treated like an empty store.
			return null;
		}
		
		// Walks backwards so RemoveAt never shifts an entry that has not been checked yet. With
		// entries [A, B(expired), C], i goes 2, 1, 0; removing B moves only C, which was already
		// checked.
		for (int i = seenNotices.getCount() - 1; i >= 0; --i)
		{
			NoticeEntry e = seenNotices.getAt(i);
			
			if (e.isExpired())
			{
				seenNotices.remove(i);
			}
		}

		return seenNotices;
	}
#endregion

#region iap product
	public static void addIapPurchase(string sku, string purchaseIdx)
	{
		Dictionary<string, string> iapPurchases = getIapPurchases();
		// Dictionary.Add throws if the sku is already stored, and then nothing is saved. Call
		// removeIapPurchase first to replace an entry.
		iapPurchases.Add(sku, purchaseIdx);
		
		saveIapPurchases(iapPurchases);
	}

	public static void removeIapPurchase(string sku)
	{
		Dictionary<string, string> iapPurchases = getIapPurchases();
		// Removing an absent sku does nothing to the map, but the store is still rewritten.
		iapPurchases.Remove(sku);

		saveIapPurchases(iapPurchases);
	}

	public static string getIapPurchaseIdx(string sku)
	{
		Dictionary<string, string> iapPurchases = getIapPurchases();
		string value;
		if (iapPurchases.TryGetValue(sku, out value))
		{
			return value;
		}
		
		// An empty string means no purchase index is recorded for this sku.
		return string.Empty;
	}
	
	public static Dictionary<string, string> getIapPurchases()
	{
		Dictionary<string, string> iapPurchases = new Dictionary<string, string>();
		
		string rollingPurchaseData = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("IapProducts");
		if (!string.IsNullOrEmpty(rollingPurchaseData))
		{
			// Example: "gem1,7|gem2,9" becomes {gem1:7, gem2:9}. Skus and indices must not contain
			// '|' or ',': a pair without a comma throws at index 1, and text after a second comma
			// is dropped.
			string[] rollingPurchaseDataArray = rollingPurchaseData.Split('|');
			
			for (int i=0, count=rollingPurchaseDataArray.Length; i<count; ++i)
			{
				string[] purchaseData = rollingPurchaseDataArray[i].Split(',');
				
				iapPurchases.Add(purchaseData[0], purchaseData[1]);
			}
		}
		return iapPurchases;
	}
	
	public static void saveIapPurchases(Dictionary<string, string> iapPurchases)
	{
		StringBuilder sb = new StringBuilder();
		
		var ie = iapPurchases.GetEnumerator();
		while (ie.MoveNext())
		{
			var v = ie.Current;
			
			// Puts a separator before every pair except the first. An empty map is saved as "".
			if (0 < sb.Length)
			{
				sb.Append('|');
			}
			
			sb.Append(v.Key);
			sb.Append(',');
			sb.Append(v.Value);
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("IapProducts", sb.ToString());
	}
#endregion

#region league result
	public static void setPvPLeagueResultShowDay(string value)
	{
		UnityEngine.PlayerPrefs.SetString("LastPvPLeagueResultShowTimeKey", value);
	}

	public static string getPvPLeagueResultShowDay()
	{
		return UnityEngine.PlayerPrefs.GetString("LastPvPLeagueResultShowTimeKey");
	}
#endregion

#region helpPage
    public static void setDisplayedHelpPage( Rs2.Protocol.TutorialCategory category, bool displayed )
    {
        // Updated in memory first. The saved string is rebuilt from this map alone, so earlier
        // saved entries survive only if isDisplayedHelpPage has already loaded them.
        displayedHelp[category] = displayed;
        
        string displayedHelpData = "";
        
        var tcp = displayedHelp.GetEnumerator();
        while( tcp.MoveNext() )
        {
            if( string.IsNullOrEmpty(displayedHelpData) )
            {
                // The category is written as its byte value and the flag as bool text, for example
                // "3:True". Further pairs are joined with ',' to give "3:True,5:False".
                displayedHelpData = string.Format("{0}:{1}", (byte)tcp.Current.Key, tcp.Current.Value);
            }
            else
            {
                displayedHelpData = string.Format("{0},{1}:{2}", displayedHelpData, (byte)tcp.Current.Key, tcp.Current.Value);
            }
        }
        
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "helpPageData", displayedHelpData );
    }
    
    public static bool isDisplayedHelpPage( Rs2.Protocol.TutorialCategory category  )
    {
        // Loads only while the map is empty. Any later set makes it non-empty, so the saved string
        // is read at most once.
        if( displayedHelp.Count <= 0 )
        {
        	string displayedHelpData = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString( "helpPageData" );
	        if( ! string.IsNullOrEmpty(displayedHelpData) )
	        {
                string[] displayedHelpDataString = displayedHelpData.Split(',');
                for( int i = 0, count = displayedHelpDataString.Length; i < count; ++i )
                {
                    string[] categoryToIsDisplayed = displayedHelpDataString[i].Split(':');
                    // Reverses the format: "5:False" gives category 5 and false, since
                    // Convert.ToBoolean accepts the "True"/"False" text that bool formatting
                    // writes.
                    displayedHelp.Add((Rs2.Protocol.TutorialCategory)Convert.ToInt32(categoryToIsDisplayed[0]), Convert.ToBoolean(categoryToIsDisplayed[1]));
                }
            }
            else
            {
                // With nothing saved, every category reads as not displayed, and the map stays
                // empty so the next call checks the store again.
                return false;
            }
        }
        
        if( ! displayedHelp.ContainsKey(category) )
        {
            // A category with no record reads as not displayed.
            return false;
        }
        
        return displayedHelp[category];
    }
    #endregion

#region salesPopup
	public static void setOpenSalesPopupFlag(bool isOpened)
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("isTitleScene", isOpened);
	}

	public static bool getOpenSalesPopupFlag()
	{
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("isTitleScene");
	}


	public static void setSeenSalesPopupToday( DataCode.Value itemCode, string date )
	{
        // Each item code gets its own key, its ToString text. Only the date string for the latest
        // showing is kept.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( itemCode.ToString(), date );
	}
	
	public static bool hasSeenSalesPopupToday( DataCode.Value itemCode, string date )
	{
		if( ! CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey( itemCode.ToString() ) )
		{
		    return false;
        }
        
        string savedDate = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString( itemCode.ToString() );
        // Plain string equality, so callers must format the date the same way when setting and
        // when checking.
        return savedDate == date;
	}



	public static void setSalesPopupOrder( int index, DataCode.Value itemCode )
	{
        // One key per order slot, for example "salesPopupOrder_0", holding the item code's
        // ToString text.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "salesPopupOrder_"+index, itemCode.ToString() );
	}

	/// <summary>
	/// Returns Invalid when no order is stored for this index. The stored text is the code's enum
	/// name or its number, as ToString gave it; text that does not parse becomes Invalid.
	/// </summary>
	public static DataCode.Value getSalesPopupOrder( int index )
	{
        string salesPopupOrderKey = "salesPopupOrder_"+index;
        
		if( ! CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey( salesPopupOrderKey ) )
		{
		    return DataCode.Value.Invalid;
        }
        
        string itemDataCodeString = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString( salesPopupOrderKey );
        
        DataCode.Value itemDataCode = DataCode.Value.Invalid;
        Enum.TryParse(itemDataCodeString, out itemDataCode);
        
        return itemDataCode;
	}

	public static void checkSoldOutSalesPopupAndReset( DataCode.Value shopItemDataCode )
	{
    	// Checks order slots 0 to maxSalesPopup-1. If any one holds the sold-out item, every slot
    	// is reset, not just that one.
    	int salesPopupCount = (int)PropertyTable.maxSalesPopup;
		for( int popupOrder = 0; popupOrder < salesPopupCount ; ++popupOrder )
		{
			DataCode.Value salesPopupItemCode = Settings.getSalesPopupOrder(popupOrder);
		    if( shopItemDataCode == salesPopupItemCode )
		    {
		        Settings.resetAllSalesPopupOrder();
		        return;
	        }
        }    
	}

	public static void resetAllSalesPopupOrder()
	{
    	int salesPopupCount = (int)PropertyTable.maxSalesPopup;
		for( int popupOrder = 0; popupOrder < salesPopupCount ; ++popupOrder )
		{
	        string salesPopupOrderKey = "salesPopupOrder_"+popupOrder;
    		DataCode.Value itemCode = DataCode.Value.Invalid;
        
    	    // Writes Invalid's text instead of deleting the key, so HasKey stays true and
    	    // getSalesPopupOrder reads the slot back by parsing that text.
    	    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( salesPopupOrderKey, itemCode.ToString() );
        }    
	}



	public static void setSalesPopupOrderToday( int index, string date )
	{
        // Same one-date-per-key pattern as the item popups, keyed by order slot instead of item
        // code.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString( "salesPopupOrderToday_"+index, date );
	}

	public static bool hasSalesPopupOrderToday( int index, string date )
	{
		if( ! CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey( "salesPopupOrderToday_"+index ) )
		{
		    return false;
        }
        
        string savedDate = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString( "salesPopupOrderToday_"+index );
        return savedDate == date;
	}
    #endregion

#region guildAttendanced
	public static void setGuildAttendancedDay(string value)
	{
		// Stored and returned as given; the format is up to the caller.
		UnityEngine.PlayerPrefs.SetString("GuildAttendancedKey", value);
	}
	
	public static string getGuildAttendancedDay()
	{
	    return UnityEngine.PlayerPrefs.GetString("GuildAttendancedKey");
    }
#endregion

#region supporterSort
	public static void setSupporterSortRules( SortType sortType, RoleType.Value roleType, bool ascending )
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("supporterSortType", (int)sortType);
		// The role goes through a byte cast before being stored as an int.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("supporterRoleType", (byte)roleType);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("supporterSortAscending", ascending);
	}

	public static void getSupporterSortRules(ref SortType sortType, ref RoleType.Value roleType, ref bool ascending)
	{
	    int iSortType;
	    int iRoleType;
	    
		if( CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("supporterSortType") )
		{
    	    iSortType = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("supporterSortType");
    	    sortType = (SortType)iSortType;
		}
		else
		{
    	    // Defaults when nothing is saved: sort by Grade, role Boundary, ascending.
    	    sortType = SortType.Grade;
		}

		if( CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("supporterRoleType") )
		{
    	    iRoleType = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("supporterRoleType");
    	    roleType = (RoleType.Value)iRoleType;

    	    // A saved role of 0 is read the same as a missing one and becomes Boundary.
    	    if( roleType == 0 )
    	    {
    	        roleType = RoleType.Value.Boundary;
    	    }
		}
		else
		{
		    roleType = RoleType.Value.Boundary;
		}

		if( CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("supporterSortAscending") )
		{
            ascending = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("supporterSortAscending");
        }
        else
        {
            ascending = true;
        }
	}
#endregion

#region autoEquip
	public static void setAutoEquipRules( Dictionary<AutoEquipRules, bool> rules )
	{
		// Both rules must be in the dictionary, or its indexer throws before anything is saved.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("autoEquipLockEquipmentSlot", rules[AutoEquipRules.LockEquipmentSlot]);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("autoEquipLockInventoryItem", rules[AutoEquipRules.LockInventoryItem]);
	}

	/// <summary>
	/// Fills the caller's dictionary in place; the indexer adds missing keys and replaces existing
	/// ones. Each rule is false when never saved.
	/// </summary>
	public static void getAutoEquipRules(ref Dictionary<AutoEquipRules, bool> rules)
	{
		if( CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("autoEquipLockEquipmentSlot") )
		{
    	    rules[AutoEquipRules.LockEquipmentSlot] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("autoEquipLockEquipmentSlot");
		}
		else
		{
    	    rules[AutoEquipRules.LockEquipmentSlot] = false;
		}

		if( CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("autoEquipLockInventoryItem") )
		{
    	    rules[AutoEquipRules.LockInventoryItem] = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("autoEquipLockInventoryItem");
		}
		else
		{
    	    rules[AutoEquipRules.LockInventoryItem] = false;
		}
	}
#endregion

#region PetAutoActiveSkill
	static public void setPetAutoSkillIsLocked(sbyte slot, bool value)
	{
		// -1 means no slot, so nothing is saved.
		if (slot == -1)
		{
			return;
		}
		
		// Slots are numbered from 1. Slot 2 uses key "petAutoSkillSlot2" and array index 1; any
		// slot other than 2 uses the slot-1 key.
		string keyName = "petAutoSkillSlot1";
		
		if (slot == 1)
		{
			keyName = "petAutoSkillSlot1";
		}
		else if(slot == 2)
		{
			keyName = "petAutoSkillSlot2";
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(keyName, value);
		// Keeps the controller's in-memory flags in step with the saved value.
		MonoSingleton<AutoSkillSettingController>.instance.autoPetSkill[slot-1] = value;
	}

	static public bool getPetAutoSkillIsLocked(sbyte slot)
	{
		if (slot == -1)
		{
			// default false
			return false;
		}
		
		string keyName = "petAutoSkillSlot1";

		if (slot == 1)
		{
			keyName = "petAutoSkillSlot1";
		}
		else if(slot == 2)
		{
			keyName = "petAutoSkillSlot2";
		}
		
		if( CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(keyName) )
		{
    	    bool value = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(keyName);
    	    // Reading also writes the value into the controller, so this getter brings it in line
    	    // with storage. A missing key sets false there as well.
    	    MonoSingleton<AutoSkillSettingController>.instance.autoPetSkill[slot-1] = value;
    	    return value;
		}
		else
		{
    	    MonoSingleton<AutoSkillSettingController>.instance.autoPetSkill[slot-1] = false;
		    return false;
		}
	}
	#endregion
#endregion
}
}
