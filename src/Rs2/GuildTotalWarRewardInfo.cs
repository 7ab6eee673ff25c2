/*
 * Shows a guild total-war reward list with two categories, cooperation and competition, and
 * rebuilds the grid whenever the category changes. open resets the remembered category and
 * forwards to updateByCategory, the same path the two select handlers use. updateByCategory
 * restarts a single coroutine that clears the grid, waits one frame, then fills it from the
 * matching reward table. _currentState and _updateRewardListCoroutine are shared by every method,
 * and close stops any pending fill before hiding the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class GuildTotalWarRewardInfo : MonoBehaviour
    {
        [SerializeField]
        private UIScrollView _scrollView;
        [SerializeField]
        private GridController _gridController;
        [SerializeField]
        private UIToggle[] _toggle;
        /// <summary>
        /// Category currently shown; updateRewardList reads it after its yield, so whatever value
        /// it holds at that moment decides which table is listed.
        /// </summary>
        private GuildTotalWarRewardMenuState _currentState;
        /// <summary>
        /// Handle of the running fill, kept so a newer request or close can stop a fill that has
        /// not finished.
        /// </summary>
        private Coroutine _updateRewardListCoroutine;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            var depth = base.GetComponent<GUIDepthObject>();
            // Lets the depth object's close request go through close, so a pending fill is stopped
            // there too.
            depth.closeEvent = () =>
            {
                close();
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void open(GuildTotalWarRewardMenuState state)
        {
            // Resetting to Boundary makes the equality check in updateByCategory fail for either
            // real category, so reopening on the category shown last still rebuilds the list.
            _currentState = GuildTotalWarRewardMenuState.Boundary;
            base.gameObject.SetActive(true);
            updateByCategory(state);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void close()
        {
            if (_updateRewardListCoroutine != null)
            {
                base.StopCoroutine(_updateRewardListCoroutine);
                _updateRewardListCoroutine = null;
            }
            base.gameObject.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateByCategory(GuildTotalWarRewardMenuState state)
        {
            // Selecting the category already shown does nothing; this also ends any re-entry if
            // the toggle's change notification below leads back to a select handler.
            if (_currentState == state)
                return;
            if (_updateRewardListCoroutine != null)
            {
                base.StopCoroutine(_updateRewardListCoroutine);
                _updateRewardListCoroutine = null;
            }
            // The coroutine starts before _currentState is assigned, but its first run only clears
            // the grid and yields, so the state check after the yield sees the new category.
            _updateRewardListCoroutine = base.StartCoroutine(this.updateRewardList());
            _currentState = state;
            // The enum's numeric value is used as the toggle index, so categories must line up
            // with the order of _toggle.
            this._toggle[(int)this._currentState].Set(true, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator updateRewardList()
        {
            this._gridController.removeAllItem();
            // Waiting one frame lets the cleared grid settle before new items are added.
            yield return null;
            // Any other state, such as Boundary, leaves the grid empty.
            if (this._currentState == GuildTotalWarRewardMenuState.CooperationReward)
                this.addCoopRewardItem();
            else if (this._currentState == GuildTotalWarRewardMenuState.CompetitionReward)
                this.addCompeteRewardItem();
            this._scrollView.ResetPosition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addCoopRewardItem()
        {
            IEnumerator<GuildTotalWarCoopRewardTemplate> enumerator = BaseDataTable<GuildTotalWarCoopRewardTable, GuildTotalWarCoopRewardTemplate, DataCode.Value>.instance.templates.GetEnumerator();
            List<GuildTotalWarCoopRewardTemplate> rewardTemplateList = new List<GuildTotalWarCoopRewardTemplate>();
            // Set if any row has a valid third reward; every row gets the same flag, so all rows
            // share one layout.
            bool showExtraReward = false;
            while (enumerator.MoveNext())
            {
                if (DataCode.isValid(enumerator.Current.rewrd3Type))
                    showExtraReward = true;
                // Inserting at the front reverses the table order, so the last coop template is
                // listed first.
                rewardTemplateList.Insert(0, enumerator.Current);
            }
            int count = rewardTemplateList.Count;
            for (int index = 0; index < count; index++)
            {
                GameObject itemGameObject = this._gridController.addItem(false);
                GuildTotalWarRewardInfoItem component = itemGameObject.GetComponent<GuildTotalWarRewardInfoItem>();
                component.updateCoopReward(rewardTemplateList[index], showExtraReward);
            }
            // Repositioning once after all items are added lays out the grid a single time.
            this._gridController.reposition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addCompeteRewardItem()
        {
            IEnumerator<GuildTotalWarCompeteRewardTemplate> enumerator = BaseDataTable<GuildTotalWarCompeteRewardTable, GuildTotalWarCompeteRewardTemplate, DataCode.Value>.instance.templates.GetEnumerator();
            List<GuildTotalWarCompeteRewardTemplate> rewardTemplateList = new List<GuildTotalWarCompeteRewardTemplate>();
            bool showExtraReward = false;
            while (enumerator.MoveNext())
            {
                if (DataCode.isValid(enumerator.Current.rewrd3Type))
                    showExtraReward = true;
                // Unlike the coop list, competition rows keep the table order.
                rewardTemplateList.Add(enumerator.Current);
            }
            int count = rewardTemplateList.Count;
            for (int index1 = 0; index1 < count; index1++)
            {
                GameObject itemGameObject = this._gridController.addItem(false);
                GuildTotalWarRewardInfoItem component = itemGameObject.GetComponent<GuildTotalWarRewardInfoItem>();
                component.updateCompeteReward(rewardTemplateList[index1], showExtraReward);
            }
            this._gridController.reposition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevClose()
        {
            this.close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSelectCooperationReward()
        {
            this.updateByCategory(GuildTotalWarRewardMenuState.CooperationReward);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSelectCompetitionReward()
        {
            this.updateByCategory(GuildTotalWarRewardMenuState.CompetitionReward);
        }
    }
}
