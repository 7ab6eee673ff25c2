/*
 * Lists PvP league rewards in a grid. On enable it takes the account's league as the current
 * grade, filters the reward table, fills the grid and starts a coroutine that hides the tooltip
 * while the list is dragged. With isOldVersion set, every oldLeagueRank row is shown, highest
 * grade first. Otherwise only leagueRank rows of the current grade are shown, sorted by index.
 * Prev and next step the grade within 1 to 6, and three labels name the neighbouring grades.
 * Holding a row shows one shared tooltip, which is created lazily from the prefab and hidden on
 * release or drag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


namespace Rs2
{
	public class PvPRewardListPopup : MonoBehaviour
	{
		[SerializeField]
		private bool         isOldVersion     = false;
		[SerializeField]
		private GameObject   selectPrevButton = null;
		[SerializeField]
		private GameObject   selectNextButton = null;
		[SerializeField]
		private UILabel[]    gradeSelectLabels;
		[SerializeField]
		private UIScrollView leagueScrollView = null;
		[SerializeField]
		private GridController leagueGridCtrl = null;
		[SerializeField]
		private GameObject prefabTooltip = null;
		[SerializeField]
		private Vector3 tooltipOffset = Vector3.zero;
		
		private List<PvPRewardTemplate> rewardTableList = new List<PvPRewardTemplate>();
		private PvPGrades                currGrade;
		private SimpleTooltip            tooltip;
		private Coroutine                scrollCoroutine;
		
		// enable / disable
		private void OnEnable()
		{
			// A league of 0 makes getRewardTable keep leagueRank rows of every grade.
			currGrade = (PvPGrades)Singleton<Account>.instance.pvpRankInfo.league;
			getRewardTable();
			updateContents();

			// The guard keeps a single coroutine. OnDisable stops and clears it, so the next
			// enable starts a fresh one.
			if (null == scrollCoroutine) { scrollCoroutine = StartCoroutine(checkScroll()); }
		}
		private void OnDisable()
		{
			if (null != scrollCoroutine) { StopCoroutine(scrollCoroutine); }
			scrollCoroutine = null;
		}

		// 정렬
		public int sortOldLeagueRank(PvPRewardTemplate lv, PvPRewardTemplate rv)
		{
			if (lv.grade > rv.grade) { return -1; }
			if (lv.grade < rv.grade) { return 1; }
			return 0;
		}
		public int sortLeagueIndex(PvPRewardTemplate lv, PvPRewardTemplate rv)
		{
			if (lv.index < rv.index) { return -1; }
			if (lv.index > rv.index) { return 1; }
			return 0;
		}

		// get reward table
		private void getRewardTable()
		{
			rewardTableList.Clear();
			foreach(var row in  BaseDataTable<PvPRewardTable, PvPRewardTemplate, DataCode.Value>.instance.templates)
			{
				if (isOldVersion)
				{
					if (PvPRewardTemplate.RewardType.oldLeagueRank == row.type) { rewardTableList.Add(row); }
					continue;
				}

				if (PvPRewardTemplate.RewardType.leagueRank != row.type) { continue; }
				// With currGrade 3, only grade-3 rows are kept. With 0, rows of all grades pass.
				if ((0 != (int)currGrade) && ((int)currGrade != row.grade)) { continue; }
				rewardTableList.Add(row);
			}

			if (isOldVersion) { rewardTableList.Sort(sortOldLeagueRank); }
			else              { rewardTableList.Sort(sortLeagueIndex);   }
		}

		// set grade labels
		private void setGradeSelectLabels(int index, PvPGrades grade)
		{
			// Out-of-range indexes and unlinked labels are skipped without change.
			if (0 > index) { return; }
			if (gradeSelectLabels.Length <= index) { return; }
			if (null == gradeSelectLabels[index]) { return; }

			PvPRewardTemplate template = null;
			// Only grades 1 to 6 look up a name. Grades 0 and 7, produced at the ends of the
			// range, leave the label empty.
			if ((1 <= (int)grade) && (6 >= (int)grade))
			{ template = BaseDataTable<PvPRewardTable, PvPRewardTemplate, DataCode.Value>.instance.getTemplateByGrade((int)grade, 0); }
			
			UILabel guiLabel = gradeSelectLabels[index];
			guiLabel.text =  (null == template) ? string.Empty : L10n.getDataCodeName(template.pvpRewardCode);

			// The middle label is always shown. The lower label hides at grade 1 and the upper one
			// at grade 6, matching the buttons.
			guiLabel.enabled = (index == 0 && (int)currGrade > 1) || index == 1 || (index == 2 && (int)currGrade < 6);
		}

		// update grade labels
		private void updateGradeLabels()
		{
			selectPrevButton.SetActive((int)currGrade > 1);
			selectNextButton.SetActive((int)currGrade < 6);

			for(int index = 0; index < 3; ++index)
			{
				// Labels cover currGrade-1, currGrade and currGrade+1. At grade 1 that is 0, 1 and
				// 2.
				setGradeSelectLabels(index, (PvPGrades)((int)currGrade - 1 + index));
			}
		}

		// update contents
		private void updateContents()
		{
			if (false == isOldVersion) { updateGradeLabels(); }
			leagueGridCtrl.removeAllItem();

			for(int index = 0; index < rewardTableList.Count; ++index)
			{
				// A row with DialogPvPRewardItem gets data and hold callbacks. Otherwise a
				// DialogPvPRewardItemOld row gets data only.
				GameObject gameObj = leagueGridCtrl.addItem(false);

				DialogPvPRewardItem   itemCtrl = gameObj.GetComponent<DialogPvPRewardItem>();
				if (null != itemCtrl)
				{
					itemCtrl.setData(rewardTableList[index]);
					itemCtrl.onHoldRewardItem = new DialogPvPRewardItem.OnHoldRewardItem(onHoldRewardItem);
					itemCtrl.onReleaseRewardItem = new DialogPvPRewardItem.OnReleaseRewardItem(onReleaseReward);
					continue;
				}

				DialogPvPRewardItemOld itemOld = gameObj.GetComponent<DialogPvPRewardItemOld>();
				if (null != itemOld) { itemOld.setData(rewardTableList[index]); }
			}

			// Layout and scroll position are reset only after every row exists.
			leagueGridCtrl.reposition();
			leagueScrollView.ResetPosition();
		}
		
		// change grade
		private void changeGrade(int value)
		{
			int gradeValue = (int)currGrade + value;
			// A step outside 1 to 6 is ignored, so nothing reloads.
			if (gradeValue < 1) { return; }
			if (gradeValue > 6) { return; }

			currGrade = (PvPGrades)gradeValue;
			getRewardTable();
			updateContents();
		}

		// ui hold controller
		private void onHoldRewardItem(GameObject target, DataCode.Value rewardCode)
		{
			// The tooltip is instantiated on the first hold and reused after that.
			if (null == tooltip)                { tooltip = Instantiate(prefabTooltip).GetComponent<SimpleTooltip>(); }
			if (null == tooltip)                { return; }

			tooltip.setData(target.transform, transform, tooltipOffset, rewardCode);
			tooltip.setActive(true);
		}
		private void onReleaseReward()
		{
			if (null != tooltip) { tooltip.setActive(false); }
		}
		
		// respond to scroll
		private IEnumerator checkScroll()
		{
			// The wait object is reused, and polling every half second lets a tooltip stay visible
			// up to 0.5 s into a drag.
			WaitForSeconds waitTime = new WaitForSeconds(0.5f);
			while (true)
			{
				if (leagueScrollView.isDragging) { onReleaseReward(); }
				yield return waitTime;
			}
		}
		
		// event control
		public void gevClosePopup()	  { gameObject.SetActive(false); }
		public void gevPrevGrade()    { changeGrade(-1); }
		public void gevNextGrade()    { changeGrade(+1); }
	}
}
