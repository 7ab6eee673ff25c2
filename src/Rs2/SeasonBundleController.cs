/*
 * Keeps the season supply bundles that are currently available to the account, rebuilt from a
 * server response obtained through SessionManager. reqSeasonBundleList fetches a display list and
 * a personal list, and setSeasonBundle merges them into _seasonBundleList, keeping only entries
 * inside their time window. checkSeasonBundleTable then drops entries that have no table template
 * or have hit their receive limit. A successful response stamps the update time and refreshes
 * SquareManager's quest new flags. checkSeasonBundleUpdateTime controls requests: the first check
 * always requests, later ones only on a new server day of year or when forced.
 */
using Rs2.Protocol;
using System;
using System.Collections.Generic;

namespace Rs2
{
    //! 시즌채널 보급품 컨트롤러
    public class SeasonBundleController
    {
        public List<SeasonBundleInfo> seasonBundleList { get { return _seasonBundleList; } }
        /// <summary>
        /// True as soon as one kept entry has isCleared false; an empty list gives false.
        /// </summary>
        public bool hasNewSeasonBundle
        {
            get
            {
                for(int i=0; i < _seasonBundleList.Count; i++)
                {
                    if (!_seasonBundleList[i].isCleared)
                        return true;
                }
                return false;
            }
        }

        #region Private Variables

        //! 보급품 리스트
        private List<SeasonBundleInfo> _seasonBundleList = new List<SeasonBundleInfo>();
        /// <summary>
        /// Stamped only after a successful response, and compared by DayOfYear alone.
        /// </summary>
        private DateTime _updateTime;
        /// <summary>
        /// Starts false so the first isUpdateSeasonbundle call reports an update no matter what
        /// _updateTime holds, and flips it on that same call.
        /// </summary>
        private bool _loadDailyInfo = false;
        #endregion

        #region Private Methods

        private void seasonBundleUpdateTime()
        {
            _updateTime = TimeManager.serverTime;
        }

        private bool isUpdateSeasonbundle()
        {
            if (!_loadDailyInfo)
            {
                _loadDailyInfo = true;
                return true;
            }
            // Example: last stamp on day 40 and server time now on day 41 gives true, so a new
            // request is made; the same day gives false.
            return _updateTime.DayOfYear != TimeManager.serverTime.DayOfYear;
        }

        //! 보급품 정보를 설정
        private void setSeasonBundle(SeasonBundleListResult eventlist)
        {
            List<SeasonBundleInfo> displaylist = null;
            List<SeasonBundleInfo> Personallist = null;
            DateTime currenttime;
            
            // A null result returns before Clear, so the previous list is kept unchanged.
            if (eventlist != null)
            {
                _seasonBundleList.Clear();
                displaylist = eventlist.display_list;
                Personallist = eventlist.personal_list;
            }
            else
            {
                return;
            }

            currenttime = TimeManager.serverTime;

            if (displaylist != null)
            {
                for (int i = 0; i < displaylist.Count; i++)
                {
                    SeasonBundleInfo data = displaylist[i];
                    if (data == null)
                        continue;

                    // An endTime of DateTime.MinValue means no time window, so the entry is always
                    // kept; otherwise it is kept only when startTime <= now <= endTime.
                    if (data.endTime != DateTime.MinValue)
                    {
                        if (data.startTime > currenttime)
                            continue;

                        if (data.endTime < currenttime)
                            continue;
                    }

                    _seasonBundleList.Add(data);
                }
            }

            if (Personallist != null)
            {
                for (int i = 0; i < Personallist.Count; i++)
                {
                    SeasonBundleInfo data = Personallist[i];
                    if (data == null)
                        continue;

                    if (data.endTime != DateTime.MinValue)
                    {
                        if (data.startTime > currenttime)
                            continue;

                        if (data.endTime < currenttime)
                            continue;
                    }

                    // A personal entry replaces the first entry already in the list with the same
                    // bundleId, so the personal version wins over the display version.
                    var sbInfo = getItemByQuestId(data.bundleId);
                    if (null != sbInfo)
                        _seasonBundleList.Remove(sbInfo);

                    _seasonBundleList.Add(data);
                }
            }
            // Template and limit filtering runs only after both lists are merged, so it also
            // covers the replaced personal entries.
            checkSeasonBundleTable();
        }

        private void checkSeasonBundleTable()
        {
            // Walks backwards so that removing the current entry does not shift the entries still
            // to be visited.
            for (int i = _seasonBundleList.Count - 1; i >= 0; i--)
            {
                SeasonBundleTemplate tm = BaseDataTable<SeasonbundleTable, SeasonBundleTemplate, DataCode.Value>.instance.getTemplate(_seasonBundleList[i].bundleCode);

                if (tm == null)
                    seasonBundleList.Remove(_seasonBundleList[i]);
                else if (tm.receLimitCount > 0)
                {
                    if (_seasonBundleList[i].receivecount >= tm.receLimitCount)
                        seasonBundleList.Remove(_seasonBundleList[i]);
                }
            }
        }

        #endregion

        #region public Methods
        //! 시즌 보급품 데이터 요청
        public void reqSeasonBundleList(System.Action callback = null)
        {
            var account = Singleton<Account>.instance;

            // On success the list is rebuilt before the time is stamped and before callback runs;
            // on failure callback is not invoked and retryCallback is passed to
            // requestErrorAction.
            MonoSingleton<SessionManager>.instance.getSeasonBundles(account.id, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    setSeasonBundle(value);
                    seasonBundleUpdateTime();

                    if (MonoSingleton<SquareManager>.hasInstance())
                        MonoSingleton<SquareManager>.instance.updateQuestNewFlags(null);

                    if (callback != null)
                        callback();
                }
                else
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            });
        }

        //! 보급품 업데이트 시간을 확인
        public void checkSeasonBundleUpdateTime(bool force = false, System.Action callback = null)
        {
            // isUpdateSeasonbundle is evaluated first, so a forced first call still sets
            // _loadDailyInfo.
            if(isUpdateSeasonbundle() || force)
            {
                reqSeasonBundleList(callback);
            }
        }

        /// <summary>
        /// Linear search that returns the first entry with a matching bundleId, or null.
        /// </summary>
        public SeasonBundleInfo getItemByQuestId(int bundleid)
        {
            foreach(var item in _seasonBundleList)
            {
                if (item.bundleId == bundleid)
                    return item;
            }
            return null;
        }
        #endregion
    }
}
