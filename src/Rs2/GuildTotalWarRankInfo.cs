/*
 * A Unity window that shows guild total war rankings on three tabs: a co-op damage list of guild
 * members, and this week's and last week's guild competition rankings. open clears the current tab
 * and then calls updateByCategory. updateByCategory picks the panel and toggles, then either
 * starts a build coroutine over a cached list or requests the list from SessionManager. A reply
 * stores the list in its field and passes through startRankListOnReply, which builds only if the
 * window still shows that tab. Each build clears the grid, waits a frame, adds the player's own
 * row at the top followed by every row, and resets the scroll view.
 */
using UnityEngine;
using Rs2;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{

public class GuildTotalWarRankInfo : MonoBehaviour
{
    [SerializeField]
    GameObject _coopWindow;
    [SerializeField]
    UIScrollView _coopScrollView;
    [SerializeField]
    GridController _coopGridController;
    [SerializeField]
    UIToggle[] _rankingToggle;

    [SerializeField]
    GameObject _competeWindow;
    [SerializeField]
    UIScrollView _competeScrollView;
    [SerializeField]
    GridController _competeGridController;
    [SerializeField]
    UIToggle[] _weeklyRankingToggle;

    [SerializeField]
    UILabel _emptyWindowLabel;
    
    /// <summary>
    /// Boundary stands for "no tab", so the next updateByCategory call never returns early.
    /// </summary>
    GuildTotalWarRankState _currentState;
    /// <summary>
    /// The one running list build, or null; every new build stops this one first so two builds
    /// never fill a grid at once.
    /// </summary>
    Coroutine _updateRankListCoroutine;
    Account _account;

    /// <summary>
    /// The three lists are cached; null means not received yet and causes a new request on the next
    /// visit to that tab.
    /// </summary>
    List<GuildTotalWarDamageInfo> _coopInfoList;
    List<GuildTotalWarCompetInfo> _weeklyRankingList;
    List<GuildTotalWarCompetInfo> _prevWeeklyRankingList;
    

    void Awake()
    {
        // Closing through the depth object goes through close, so a running build is also stopped
        // there.
        GetComponent<GUIDepthObject>().closeEvent = () => { close(); };
        _account = Singleton<Account>.instance;
    }

    public void open(GuildTotalWarRankState state)
    {
        // Resetting the state makes updateByCategory rebuild even when it reopens on the tab it
        // showed last.
        _currentState = GuildTotalWarRankState.Boundary;

        gameObject.SetActive(true);
        updateByCategory(state);
    }

    public void close()
    {
        if (_updateRankListCoroutine != null)
        {
            StopCoroutine(_updateRankListCoroutine);
            // Clearing the handle keeps later StopCoroutine calls from targeting a build that has
            // already ended.
            _updateRankListCoroutine = null;
        }
        
        gameObject.SetActive(false);
    }

    void updateByCategory(GuildTotalWarRankState state)
    {
        // Choosing the tab already shown does nothing, so the list is not rebuilt.
        if (_currentState == state)
            return;

        if (_updateRankListCoroutine != null)
        {
            StopCoroutine(_updateRankListCoroutine);
            _updateRankListCoroutine = null;
        }

        if (state == GuildTotalWarRankState.CoopRanking)
        {
            _coopWindow.SetActive(true);
            _competeWindow.SetActive(false);
            if (_coopInfoList != null)
            {
                _updateRankListCoroutine = StartCoroutine(updateCoopRankList(_coopInfoList));
            }
            else
            {
                // The request callback starts the list build later, through startRankListOnReply.
                reqGetGuildTotalWarCoopInfo(() => startRankListOnReply(state, () => updateCoopRankList(_coopInfoList)));
            }
        }
        else if (state == GuildTotalWarRankState.WeeklyRanking)
        {
            _coopWindow.SetActive(false);
            _competeWindow.SetActive(true);
            if (_weeklyRankingList != null)
            {
                _updateRankListCoroutine = StartCoroutine(updateCompeteRankList(_weeklyRankingList));
            }
            else
            {
                reqGetGuildTotalWarWeeklyRanking(() => startRankListOnReply(state, () => updateCompeteRankList(_weeklyRankingList)));
            }
        }
        else if (state == GuildTotalWarRankState.PrevWeeklyRanking)
        {
            _coopWindow.SetActive(false);
            _competeWindow.SetActive(true);
            if (_prevWeeklyRankingList != null)
            {
                _updateRankListCoroutine = StartCoroutine(updateCompeteRankList(_prevWeeklyRankingList));
            }
            else
            {
                reqGetGuildTotalWarPrevWeeklyRanking(() => startRankListOnReply(state, () => updateCompeteRankList(_prevWeeklyRankingList)));
            }
        }

        // This is set before any reply arrives, so startRankListOnReply can drop a reply for a tab
        // the user has since left.
        _currentState = state;

        int weeklyCount = _weeklyRankingToggle.Length;
        if (state == GuildTotalWarRankState.CoopRanking)
        {
            // Setting the toggle may raise its change event. If that event reaches a gev handler,
            // the early return above stops the loop, because the state is already updated.
            _rankingToggle[0].Set(true, true);
            for (int i = 0; i < weeklyCount; ++i)
            {
                _weeklyRankingToggle[i].gameObject.SetActive(false);
            }
        }
        else if (state == GuildTotalWarRankState.WeeklyRanking || state == GuildTotalWarRankState.PrevWeeklyRanking)
        {
            _rankingToggle[1].Set(true, true);
            for (int i = 0; i < weeklyCount; ++i)
            {
                _weeklyRankingToggle[i].gameObject.SetActive(true);
            }
            // The state's integer value minus one indexes the weekly toggle array, so
            // WeeklyRanking and PrevWeeklyRanking must map to valid positions in it.
            _weeklyRankingToggle[(int)_currentState - 1].Set(true, true);
        }
    }

    // A list's reply builds it only while the window is still shown on the tab that asked for it,
    // after any list build still running stops.
    void startRankListOnReply(GuildTotalWarRankState state, System.Func<IEnumerator> buildList)
    {
        // A reply that arrives after close, or after a switch to another tab, is ignored, but its
        // list stays cached for later.
        if (!gameObject.activeInHierarchy || _currentState != state)
            return;
        if (_updateRankListCoroutine != null)
            StopCoroutine(_updateRankListCoroutine);
        _updateRankListCoroutine = StartCoroutine(buildList());
    }

    IEnumerator updateCoopRankList(List<GuildTotalWarDamageInfo> infoList)
    {
        _coopGridController.removeAllItem();

        // Rows are added one frame after the grid is cleared.
        yield return null;

        addCoopRankItems(infoList);

        _coopScrollView.ResetPosition();
    }

    IEnumerator updateCompeteRankList(List<GuildTotalWarCompetInfo> infoList)
    {
        _competeGridController.removeAllItem();

        yield return null;

        addCompeteItems(infoList);

        _competeScrollView.ResetPosition();
    }

    void addCoopRankItems(List<GuildTotalWarDamageInfo> infoList)
    {
        // A null or empty list shows the no-entry member message instead of rows.
        if (infoList == null || infoList.Count <= 0)
        {
            _emptyWindowLabel.enabled = true;
            _emptyWindowLabel.text = L10n.getText("txt_msg_guildtotalwar_no_entry_member");
            return;
        }

        _emptyWindowLabel.enabled = false;

        // The list is sorted in place by damage, high to low, so the cached list stays sorted. For
        // example, damages 500, 900 and 700 become 900, 700, 500 with ranks 1, 2, 3.
        infoList.Sort(sortDamage);
        int count = infoList.Count;

        // The first pass pins the player's own entry on top with its real rank. It stops at the
        // first match, and nothing is added if the player is absent.
        for (int i = 0; i < count; ++i)
        {
            GuildTotalWarDamageInfo info = infoList[i];
            if(info.accountId == (long)_account.id)
            {
                GuildMemberInfo memberInfo = Singleton<Account>.instance.guild.findGuildMember(_account.id);
                GameObject go = _coopGridController.addItem(false);
                GuildTotalWarRankInfoItem item = go.GetComponent<GuildTotalWarRankInfoItem>();

                item.openCoopRankInfo(true);
                item.setCoopRankInfo(memberInfo, (ulong)info.totalDamage, i + 1);
                break;
            }
        }

        // The second pass adds every entry, including the player's again. Entries with no matching
        // guild member are skipped, but ranks still come from list position, so a skipped member
        // leaves a gap: ranks 1, 3 if the second entry is skipped.
        count = infoList.Count;
        for (int i = 0; i < count; ++i)
        {
            GuildTotalWarDamageInfo info = infoList[i];
            GuildMemberInfo memberInfo = Singleton<Account>.instance.guild.findGuildMember((ulong)info.accountId);
            if (memberInfo == null)
                continue;

            GameObject go = _coopGridController.addItem(false);
            GuildTotalWarRankInfoItem item = go.GetComponent<GuildTotalWarRankInfoItem>();

            item.openCoopRankInfo(false);
            item.setCoopRankInfo(memberInfo, (ulong)info.totalDamage, i + 1);
        }

        _coopGridController.reposition();
    }
    
    /// <summary>
    /// Returns a positive value when rhs has more damage, which puts larger damage first. It
    /// compares rather than subtracts, so damage values do not overflow an int.
    /// </summary>
    int sortDamage(GuildTotalWarDamageInfo lhs, GuildTotalWarDamageInfo rhs)
    {
        if (rhs.totalDamage > lhs.totalDamage)
            return 1;
        else if(rhs.totalDamage < lhs.totalDamage)
            return -1;
        return 0;
    }

    int sortRank(GuildTotalWarCompetInfo lhs, GuildTotalWarCompetInfo rhs)
    {
        // Sorts by rank, ascending, using the difference of the two ranks.
        return lhs.rank - rhs.rank;
    }

    void addCompeteItems(List<GuildTotalWarCompetInfo> infoList)
    {
        // A null or empty list shows the no-entry guild message instead of rows.
        if (infoList == null || infoList.Count <= 0)
        {
            _emptyWindowLabel.enabled = true;
            _emptyWindowLabel.text = L10n.getText("txt_msg_guildtotalwar_no_entry_guild");
            return;
        }

        _emptyWindowLabel.enabled = false;

        infoList.Sort(sortRank);
        int count = infoList.Count;
        
        //내길드 이름 필터링후 최상단에 노출
        for (int i = 0; i < count; ++i)
        {
            GuildTotalWarCompetInfo info = infoList[i];

            // The player's guild is pinned on top once, with the entry's own rank data.
            if (info.guildId == _account.guild.guildId)
            {
                GameObject go = _competeGridController.addItem(false);
                GuildTotalWarRankInfoItem item = go.GetComponent<GuildTotalWarRankInfoItem>();

                item.openCompeteRankInfo(true);
                item.setCompeteRankInfo(info);
                break;
            }
        }

        count = infoList.Count;
        // Every guild is then listed in rank order, so the player's guild appears a second time in
        // its place.
        for (int i = 0; i < count; ++i)
        {
            GuildTotalWarCompetInfo info = infoList[i];

            GameObject go = _competeGridController.addItem(false);
            GuildTotalWarRankInfoItem item = go.GetComponent<GuildTotalWarRankInfoItem>();

            item.openCompeteRankInfo(false);
            item.setCompeteRankInfo(info);
        }

        _competeGridController.reposition();
    }

    void reqGetGuildTotalWarCoopInfo(System.Action callback)
    {
        // On success the list is cached and the callback runs. On failure only the error handler
        // runs, with the retry callback, and the cache stays null.
        MonoSingleton<SessionManager>.instance.getGuildTotalWarCoopDamageList(_account.id,
            (requestResultCode, value, retryCallback) =>
            {
                if(SessionManager.isOK(requestResultCode))
                {
                    _coopInfoList = value.totalDamageList;

                    if(callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }              
            });
    }

    void reqGetGuildTotalWarWeeklyRanking(System.Action callback)
    {
        // The false flag asks for the current week. The request for the previous week is the same
        // except for the true flag and the field it fills.
        MonoSingleton<SessionManager>.instance.getGuildTotalWarCompetList(_account.id, false, 
            (requestResultCode, value, retryCallback) =>
            {
                if(SessionManager.isOK(requestResultCode))
                {
                    _weeklyRankingList = value.list;

                    if(callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }              
            });
    }

    void reqGetGuildTotalWarPrevWeeklyRanking(System.Action callback)
    {
        MonoSingleton<SessionManager>.instance.getGuildTotalWarCompetList(_account.id, true, 
            (requestResultCode, value, retryCallback) =>
            {
                if(SessionManager.isOK(requestResultCode))
                {
                    _prevWeeklyRankingList = value.list;

                    if(callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }              
            });
    }

    /// <summary>
    /// The gev methods are event entry points that only forward to close or updateByCategory.
    /// </summary>
    public void gevClose()
    {
        close();
    }

    public void gevSelectCoopRankInfo()
    {
        updateByCategory(GuildTotalWarRankState.CoopRanking);
    }

    /// <summary>
    /// Choosing the compete tab always opens this week's ranking, not last week's.
    /// </summary>
    public void gevSelectCompeteRankInfo()
    {
        updateByCategory(GuildTotalWarRankState.WeeklyRanking);
    }

    public void gevShowWeeklyRanking()
    {
        updateByCategory(GuildTotalWarRankState.WeeklyRanking);
    }

    public void gevShowPrevWeeklyRanking()
    {
        updateByCategory(GuildTotalWarRankState.PrevWeeklyRanking);
    }
}
}
