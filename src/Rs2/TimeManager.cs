using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 시간을 관리해주는 클래스. 
    /// </summary>
    public class TimeManager : MonoSingleton<TimeManager>
    {
        #region Inspector

        /// <summary>
        /// 시간 동기화 주기 [sec]
        /// </summary>
        [SerializeField]
        private int timeSyncInterval;

        #endregion // Inspector


        #region Fields

        //! 서버 시간과 클라이언트 시간의 차이
        private static TimeSpan _diffTime = new TimeSpan(0L);

        private static DateTime _dayEndTime = DateTime.MinValue;

        //! 서버의 타임존 오프셋 [hour]
        private static int _timezoneOffset = 0;

        private Coroutine _coroutineTimeSynching;

        #endregion // Fields


        #region Properties

        //! 서버 시간
        public static DateTime serverTime {
            // Server local time is UTC minus the offset hours, minus the measured clock
            // difference. For example, an offset of -9 with no difference gives UTC+9.
            get { return DateTime.UtcNow - TimeSpan.FromHours(_timezoneOffset) - _diffTime; }
        }

        public static DateTime serverTimeUTC {
            get { return DateTime.UtcNow - _diffTime; }
        }

        /// <summary>
        /// Because the Unity's Time.time is World time, in not bullet time.
        /// so...
        /// The accumulated game time is obtained through calculation because the system is used in a bullet time.
        /// </summary>
        public static float gameTime { get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set; }

        public static float gameDeltaTime { get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set; }

        //! 캐릭터를 포함한 임시 시간 정지. 인게임이 시간을 정지 시킬때 사용
        public static bool isPaused { get; 
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set; }

        //! 가장 가까운 미래에 맞아이는 하루의 끝
        public static DateTime dayEndTime {
            get {
                // MinValue means not yet computed, so the first read computes it.
                if (_dayEndTime == DateTime.MinValue)
                    updateDayEndTime();

                return _dayEndTime; 
            }
        }

        /// <summary>
        /// pvp의 유효한 시간인지
        /// </summary>
        public static bool isValidPvPTime
        {
            get
            {
                var today = serverTime;

                //! 월요일 0시~프로퍼터 타임 까지는 계산하지 않는다
                if (today.DayOfWeek == DayOfWeek.Monday && today.Hour < PropertyTable.pvpExactCalculationEndTime)
                    return false;

                return true;
            }
        }

        #endregion // Properties


        /// <summary>
        /// 게임내 시간을 업데이트 시킨다. 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void tick()
        {
            // While paused, gameTime does not advance and gameDeltaTime keeps the zero set by
            // pause().
            if (isPaused)
                return;

            // Time.deltaTime is already scaled by Time.timeScale, so slow motion also slows
            // gameTime.
            gameDeltaTime = Time.deltaTime;
            gameTime += gameDeltaTime;
        }

        /// <summary>
        /// 타이머를 잠시 정지 시킨다. 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void pause()
        {
            isPaused = true;
            // Zeroed so code that reads the delta during the pause sees no movement.
            gameDeltaTime = 0.0f;
        }

        /// <summary>
        /// 타이머를 다시 재생 시킨다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void resume()
        {
            isPaused = false;
        }

        //! 불릿타임 시간 전용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void setBulletTime()
        {
            // This is a fifth of normal speed.
            setTimeScale(0.2f, 3.0f);
        }

        //! 타임스케일을 조정한다. scale을 0으로 주면 타이머 정지가 가능하고, maxScale 을 넘지 않는다
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void setTimeScale(float scale, float maxScale = 3.0f)
        {
            // A negative scale becomes 0, which stops Unity's scaled time. Anything above maxScale
            // is cut to maxScale.
            scale = Mathf.Clamp(scale, 0.0f, maxScale);
            Time.timeScale = scale;
        }

        /// <summary>
        /// 서버 기준 오늘의 끝을 로컬 시간으로 계산하여 _dayEndTime 변수에 넣는다
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void updateDayEndTime()
        {
            var serverCurrentTime = serverTime;
            // The end of the day is taken in the server's calendar, to the last millisecond.
            var todayEndTime = new DateTime(serverCurrentTime.Year, serverCurrentTime.Month, serverCurrentTime.Day, 23, 59, 59, 999);
            var remainTime = todayEndTime - serverCurrentTime;

            // Only the remaining span is carried over, added to the client's local clock, so the
            // result compares against DateTime.Now. For example, server 22:30:00 leaves
            // 1:29:59.999.
            _dayEndTime = DateTime.Now + remainTime;
        }

        #region MonoSingleton Implements

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init()
        {
            DontDestroyOnLoad(this);
            gameTime = 0.0f;
            gameDeltaTime = 0.0f;
            // Time.timeScale survives scene loads, so start at normal speed.
            setTimeScale(1.0f, 3.0f); // 원 속도로 설정 필수
            updateDayEndTime();
        }

        #endregion // MonoSingleton Implements

        /// <summary>
        /// 다른 Manager와 동작 순서를 관리하기 위해서 initialize 분리함 
        /// (Order = SessionManager > TimeManager > AccountManager)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize()
        {
            startTimeSynching();
        }

        /// <summary>
        /// 시간을 동기화한 뒤 callback을 호출한다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void syncServerTimeAndInitialize(Action callback = null)
        {
            // When not logged in, this returns without ever calling the callback.
            if (SessionManager.instance.isLoggedIn == false)
                return;

            var reqTime = DateTime.Now;
            SessionManager.instance.getServerTime((requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // A null result also returns without calling the callback.
                    if (result == null)
                        return;

                    var clientProcessTime = (DateTime.Now - reqTime);
                    _timezoneOffset = result.offset;
                    // The whole round trip is subtracted, so the server stamp counts as if taken
                    // when the request was sent. For example, client 12:00:05, server 12:00:00 and
                    // a 2 s round trip give 3 s, and serverTimeUTC then reads 12:00:02.
                    _diffTime = DateTime.UtcNow - result.timeUTC - clientProcessTime;

                    updateDayEndTime();
                }
                else
                {
                    SessionManager.instance.logErrorMessage(requestResultCode);
                }

                // On success and on failure alike, the callback is reached.
                if (callback != null)
                    callback();
            });
        }

        //! 서버와의 동기화를 시작한다.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void startTimeSynching()
        {
            // Stopping the old loop first keeps exactly one sync coroutine running.
            if (_coroutineTimeSynching != null)
            {
                StopCoroutine(_coroutineTimeSynching);
                _coroutineTimeSynching = null;
            }
            _coroutineTimeSynching = StartCoroutine(timeSynching());
        }

        //! 서버 시간 싱크를 개시하는 코루틴
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator timeSynching()
        {
            // One wait object is reused, so the interval is fixed when the loop starts.
            var syncInterval = new WaitForSeconds(timeSyncInterval);
            while (true)
            {
                // 세션 타임 Out 확인
                if (SessionManager.hasInstance() && SessionManager.instance.isSessionTimeOut())
                    yield break;

                // The first sync happens at once, before the first wait.
                syncServerTime();

                // 뭔가 서버날리는 작업에 적당한 Interval을 두고 싱크를 맞춘다.
                yield return syncInterval;
            }
        }

        /// <summary>
        /// 서버 시간을 똑같이 맞춘다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void syncServerTime()
        {
            // No sync is done while a PlayManager exists.
            if (PlayManager.hasInstance())
                return;

            var reqTime = DateTime.Now;
            SessionManager.instance.getServerTime((requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    var clientProcessTime = (DateTime.Now - reqTime);
                    _diffTime = DateTime.UtcNow - result.timeUTC - clientProcessTime;
                    updateDayEndTime();
                    _timezoneOffset = result.offset;
                }
                else
                {
                    SessionManager.instance.logErrorMessage(requestResultCode);
                }
            });
        }



        #region Static Function

        /// <summary>
        ///  날짜의 차이(DateDiff)를 반환한다
        /// </summary>
        /// <param name="_targetTime">서버 기준 현재 시간과 비교할 대상 시간</param>
        /// <returns>날짜 차이 (ex: 7/1 14:00:00 -> 8/31 21:45:19 = 61) </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public int dateDiffWithServerTime(DateTime _targetTime)
        {
            // The target is moved to UTC and then shifted by the offset the same way serverTime
            // is. Only calendar dates are compared, so the time of day does not count.
            var convStartingTime = _targetTime.ToUniversalTime();
            var convEndingTime = convStartingTime.AddHours(-_timezoneOffset);

            return (convEndingTime.Date - serverTime.Date).Days;
        }

        /// <summary>
        ///  날짜의 차이(DateDiff)를 반환한다
        /// </summary>
        /// <param name="_targetTime">서버 기준 현재 시간과 비교할 대상 시간</param>
        /// <returns>날짜 차이 (ex: 7/1 14:00:00 -> 8/31 21:45:19 = 61) </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public int dateDiffWithServerTime(DateTime _targetTime, DateTime _serverTime)
        {
            // This works like the overload above, but against the given server time instead of the
            // current one.
            var convStartingTime = _targetTime.ToUniversalTime();
            var convEndingTime = convStartingTime.AddHours(-_timezoneOffset);

            return (convEndingTime.Date - _serverTime.Date).Days;
        }

        /// <summary>
        /// DateTime을 서버의 지역 DateTime 형태로 변환
        /// </summary>
        /// <param name="_localtime">Local DateTime 시간</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public DateTime toServerLocalTime(DateTime _localtime)
        {
            // The UTC ticks are relabelled as Local, so the result carries Local kind while
            // holding server wall-clock time once the offset is applied.
            var utcTime = new DateTime(_localtime.ToUniversalTime().Ticks, DateTimeKind.Local);
            return utcTime.AddHours(-_timezoneOffset);
        }

        #endregion
    }
}
