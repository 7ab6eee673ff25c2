/*
 * Shows two side-by-side ranked lists from DamageMeterManager in one of three modes (deal, heal,
 * ally status), each with its own titles, totals and colours. updateContent rebuilds both grids
 * from scratch and starts a coroutine that refetches the data every 0.1 seconds and rewrites the
 * rows in place. The gev handlers switch the mode and rebuild, and gevClose stops the refresh and
 * hides the dialog. The toggle array is indexed by the state's integer value, so it needs an entry
 * for every state below Boundary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2 {
    public class DialogDamageMeter : MonoBehaviour {
        //Left Side Is 아군, Right Side Is 적군
        //너무 이상해 보이지만 우측이 적군딜 및 아군 회복력 이라 그냥 했다 건드리지 말자

        // Title Labels
        [SerializeField]
        UILabel _totalDamageLeftSideTitle;
        [SerializeField]
        UILabel _totalDamageLeftSideLabel;
        [SerializeField]
        UILabel _totalDamageRightSideTitle;
        [SerializeField]
        UILabel _totalDamageRightSideLabel;

        [SerializeField]
        UIScrollView _scrollViewLeftSide;
        [SerializeField]
        UIScrollView _scrollViewRightSide;

        [SerializeField]
        GridController _gridControllerLeftSide;
        [SerializeField]
        GridController _gridControllerRightSide;

        /// <summary>
        /// Indexed by (int)DamageMeterState; updateContent turns on only the toggle of the current
        /// _state.
        /// </summary>
        [SerializeField]
        UIToggle[] _damageMeterToggle;

        public System.Action backBtnAction;

        /// <summary>
        /// Current mode; the gev handlers change it and rebuild only when the selected mode
        /// differs.
        /// </summary>
        DamageMeterState _state;
        List<KeyValuePair<EntityId, DamageMeterInfo>> _sortedDamageMeterLeftSide;
        List<KeyValuePair<EntityId, DamageMeterInfo>> _sortedDamageMeterRightSide;

        DamageMeterManager _damageMeterManager;

        /// <summary>
        /// Side totals shown in the header labels and passed to every row along with its entry and
        /// rank index.
        /// </summary>
        ulong _totalDamageLeftSide;
        ulong _totalDamageRightSide;

        Color _leftSideColor;
        Color _rightSideColor;

        /// <summary>
        /// Per-mode colour pairs; setCurrentStateInfo copies one pair into _leftSideColor and
        /// _rightSideColor.
        /// </summary>
        Color _dealAllyColor = new Color(35f / 255f, 143f / 255f, 178f / 255f);
        Color _dealEnemyColor = new Color(131f / 255f, 32f / 255f, 212f / 255f);
        Color _healAllyColor = new Color(94f / 255f, 162f / 255f, 239f / 255f);
        Color _healEnemyColor = new Color(211f / 255f, 67f / 255f, 255f / 255f);

        Color _allyDealtColor = new Color(130f / 255f, 49f / 255f, 237f / 255f);
        Color _allyHealedColor = new Color(32f / 255f, 222f / 255f, 226f / 255f);

        /// <summary>
        /// Kept so updateContent and gevClose can stop the running refresh loop before restarting
        /// it or hiding the dialog, so two loops never write to the grids at once.
        /// </summary>
        Coroutine _updateDamegeMeterCoroutine;

        /// <summary>
        /// Caches the manager singleton and wires the back button to gevClose.
        /// </summary>
        void Awake() {
            _damageMeterManager = Singleton<DamageMeterManager>.instance;

            backBtnAction = () => {
                gevClose();
            };
        }

        /// <summary>
        /// Full rebuild; the order matters: stop the refresh loop, empty the grids, set titles and
        /// colours (the row loops read the side colours), fetch data, fill rows, then restart the
        /// loop.
        /// </summary>
        public void updateContent() {
            for (DamageMeterState eachState = DamageMeterState.Deal; eachState < DamageMeterState.Boundary; eachState++) {
                _damageMeterToggle[(int)eachState].Set(_state == eachState);
            }

            if (_updateDamegeMeterCoroutine != null) {
                StopCoroutine(_updateDamegeMeterCoroutine);

                _updateDamegeMeterCoroutine = null;
            }

            // Emptying the grids keeps grid item i paired with list entry i, which setUpdatedData
            // relies on when it reuses rows by index.
            _gridControllerLeftSide.removeAllItem();
            _gridControllerRightSide.removeAllItem();

            // Both lists are still null before the first setCurrentData call.
            if (_sortedDamageMeterLeftSide != null)
                _sortedDamageMeterLeftSide.Clear();
            if (_sortedDamageMeterRightSide != null)
                _sortedDamageMeterRightSide.Clear();

            setCurrentStateInfo();
            setCurrentData();

            for (int i = 0; i < _sortedDamageMeterLeftSide.Count; i++) {
                GameObject gameObject = _gridControllerLeftSide.addItem();
                DamageMeterItem _itemView = gameObject.GetComponent<DamageMeterItem>();
                _itemView.setDamageMeteInfo(_sortedDamageMeterLeftSide[i].Value, _totalDamageLeftSide, i);
                _itemView.setSliderColor(_leftSideColor);
            }

            // Scrolls back to the start so a freshly built list is shown from its top.
            _scrollViewLeftSide.ResetPosition();
            _gridControllerLeftSide.reposition();

            for (int i = 0; i < _sortedDamageMeterRightSide.Count; i++) {
                GameObject gameObject = _gridControllerRightSide.addItem();
                DamageMeterItem _itemView = gameObject.GetComponent<DamageMeterItem>();
                _itemView.setDamageMeteInfo(_sortedDamageMeterRightSide[i].Value, _totalDamageRightSide, i);
                _itemView.setSliderColor(_rightSideColor);
            }

            _scrollViewRightSide.ResetPosition();
            _gridControllerRightSide.reposition();

            // The coroutine body runs up to its first yield inside StartCoroutine, so one
            // setUpdatedData pass happens right away.
            _updateDamegeMeterCoroutine = StartCoroutine(updateDamateMeter());
        }

        /// <summary>
        /// If _state matches none of the branches, the titles and side colours keep their previous
        /// values.
        /// </summary>
        void setCurrentStateInfo() {
            if (_state == DamageMeterState.Deal) {
                _totalDamageLeftSideTitle.text = "전체 아군 딜";
                _totalDamageRightSideTitle.text = "전체 적군 딜";

                _leftSideColor = _dealAllyColor;
                _rightSideColor = _dealEnemyColor;
            } else if (_state == DamageMeterState.Heal) {
                _totalDamageLeftSideTitle.text = "전체 아군 힐";
                _totalDamageRightSideTitle.text = "전체 적군 힐";

                _leftSideColor = _healAllyColor;
                _rightSideColor = _healEnemyColor;
            } else if (_state == DamageMeterState.AllyStatus) {
                _totalDamageLeftSideTitle.text = "아군 총 피해량";
                _totalDamageRightSideTitle.text = "아군 총 회복량";

                _leftSideColor = _allyDealtColor;
                _rightSideColor = _allyHealedColor;
            }

            // Labels fade from the side colour at the bottom to a near-white top made of 10%
            // colour and 90% white; for the ally deal colour (35, 143, 178) the top comes out near
            // (233, 244, 247).
            Color _leftLabelBottom = _leftSideColor;
            Color _leftLabelTop = _leftSideColor * 0.1f + Color.white * 0.9f;

            Color _rightLabelBottom = _rightSideColor;
            Color _rightLabelTop = _rightSideColor * 0.1f + Color.white * 0.9f;

            _totalDamageLeftSideTitle.gradientTop = _leftLabelTop;
            _totalDamageLeftSideTitle.gradientBottom = _leftLabelBottom;
            _totalDamageLeftSideLabel.gradientTop = _leftLabelTop;
            _totalDamageLeftSideLabel.gradientBottom = _leftLabelBottom;

            _totalDamageRightSideTitle.gradientTop = _rightLabelTop;
            _totalDamageRightSideTitle.gradientBottom = _rightLabelBottom;
            _totalDamageRightSideLabel.gradientTop = _rightLabelTop;
            _totalDamageRightSideLabel.gradientBottom = _rightLabelBottom;
        }

        /// <summary>
        /// Replaces both lists and totals from the manager for the current mode, then writes the
        /// totals as integer strings into the header labels.
        /// </summary>
        void setCurrentData() {
            if (_state == DamageMeterState.Deal) {
                _sortedDamageMeterLeftSide = _damageMeterManager.getDealMeterAlly();
                _sortedDamageMeterRightSide = _damageMeterManager.getDealMeterEnemy();

                _totalDamageLeftSide = _damageMeterManager.totoaDealAlly;
                _totalDamageRightSide = _damageMeterManager.totalDealEnemy;
            } else if (_state == DamageMeterState.Heal) {
                _sortedDamageMeterLeftSide = _damageMeterManager.getHealMeterAlly();
                _sortedDamageMeterRightSide = _damageMeterManager.getHealMeterEnemy();

                _totalDamageLeftSide = _damageMeterManager.totalHealAlly;
                _totalDamageRightSide = _damageMeterManager.totalHealEnemy;
            } else if (_state == DamageMeterState.AllyStatus) {
                _sortedDamageMeterLeftSide = _damageMeterManager.getAllyDealtDamage();
                _sortedDamageMeterRightSide = _damageMeterManager.getAllyHealedDamage();

                _totalDamageLeftSide = _damageMeterManager.totalAllyDealtDamage;
                _totalDamageRightSide = _damageMeterManager.totalAllyHealedDamage;
            }

            _totalDamageLeftSideLabel.text = L10n.toIntString(_totalDamageLeftSide);
            _totalDamageRightSideLabel.text = L10n.toIntString(_totalDamageRightSide);
        }

        /// <summary>
        /// Row counts are taken before the refetch so existing rows can be reused: with 3 old
        /// entries and 5 new ones, rows 0 to 2 are rewritten through getItemObject and rows 3 and 4
        /// are added.
        /// </summary>
        void setUpdatedData() {
            int leftCount = _sortedDamageMeterLeftSide.Count;
            int rightCount = _sortedDamageMeterRightSide.Count;

            setCurrentData();

            for (int i = 0; i < _sortedDamageMeterLeftSide.Count; i++) {
                GameObject gameObject;
                if (i >= leftCount)
                    gameObject = _gridControllerLeftSide.addItem();
                else
                    gameObject = _gridControllerLeftSide.getItemObject(i);

                DamageMeterItem _itemView = gameObject.GetComponent<DamageMeterItem>();
                _itemView.setDamageMeteInfo(_sortedDamageMeterLeftSide[i].Value, _totalDamageLeftSide, i);
                _itemView.setSliderColor(_leftSideColor);
            }

            // No ResetPosition here, so the scroll position the player chose stays put during live
            // updates.
            _gridControllerLeftSide.reposition();

            for (int i = 0; i < _sortedDamageMeterRightSide.Count; i++) {
                GameObject gameObject;
                if (i >= rightCount)
                    gameObject = _gridControllerRightSide.addItem();
                else
                    gameObject = _gridControllerRightSide.getItemObject(i);

                DamageMeterItem _itemView = gameObject.GetComponent<DamageMeterItem>();
                _itemView.setDamageMeteInfo(_sortedDamageMeterRightSide[i].Value, _totalDamageRightSide, i);
                _itemView.setSliderColor(_rightSideColor);
            }

            _gridControllerRightSide.reposition();
        }

        /// <summary>
        /// Runs until stopped; WaitForSeconds counts scaled time, so a time scale of zero holds the
        /// refresh.
        /// </summary>
        IEnumerator updateDamateMeter() {
            while (true) {
                setUpdatedData();

                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Clearing the handle keeps a later updateContent from stopping a coroutine that is
        /// already finished.
        /// </summary>
        public void gevClose() {
            if (_updateDamegeMeterCoroutine != null) {
                StopCoroutine(_updateDamegeMeterCoroutine);
                _updateDamegeMeterCoroutine = null;
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Selecting the tab that is already active does nothing, so no rebuild happens and the
        /// scroll position stays.
        /// </summary>
        public void gevSelectDealMeter() {
            if (_state == DamageMeterState.Deal)
                return;

            _state = DamageMeterState.Deal;

            updateContent();
        }

        public void gevSelectHealMeter() {
            if (_state == DamageMeterState.Heal)
                return;

            _state = DamageMeterState.Heal;

            updateContent();
        }

        public void gevSelectAllyStatus() {
            if (_state == DamageMeterState.AllyStatus)
                return;

            _state = DamageMeterState.AllyStatus;

            updateContent();
        }
    }
}
