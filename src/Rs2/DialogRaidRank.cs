/*
 * Shows a paged raid ranking list, the player's own raid rank and a reward-table popup. Page
 * totals and the player's own rank come from `Account.raidRankInfo`, while each page's entries are
 * requested from `SessionManager`. The `eptCallback` and `epuCallback` methods store the reply in
 * `_curPageRankList` and rebuild the grid through `updateRank`. `_curRankPage` is shared by the
 * page buttons, the page label and the around-me reply, which recomputes it from the reply's
 * `start_rank`.
 */
using Rs2;
using Rs2.Protocol;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class DialogRaidRank : MonoBehaviour
	{
		[SerializeField]
		private UIScrollView scrollview;
		[SerializeField]
		private GridController gridController;
		[SerializeField]
		private UIScrollView rewardScrollview;
		[SerializeField]
		private GridController rewardGridController;
		[SerializeField]
		private GUIRaidRank guiLinker;

		public GameObject _rewardPopup;
		private int _curRankPage;
		private RaidRankerList _curPageRankList;

		/// <summary>
		/// Both totals are read from the account on every access, so the label and percentages
		/// follow whatever `raidRankInfo` holds at that moment.
		/// </summary>
		private long _totalPage => Singleton<Account>.instance.raidRankInfo.totalPage;
		private long _totalRankIndex => Singleton<Account>.instance.raidRankInfo.total;

		public void open()
		{
			// A page of 0 means no page has been shown yet; later opens reuse the last page
			// viewed.
			if (_curRankPage == 0)
			{
				_curRankPage = 1;
			}

			showRankPage(_curRankPage);
			setMyRankInfo();
			gevRewardListClose();
		}

		private void updateRank(bool myRankPostion = false)
		{
			int rank = 0;
			float scrollPosition = 0;
			// When no reply has arrived yet, the grid is left as it is.
			if (null != _curPageRankList)
			{
				gridController.removeAllItem();

				long score = 0;
				int battleCount = 0;

				System.DateTime time = System.DateTime.MinValue;

				int tieCount = 0;
				rank = _curPageRankList.start_rank;

				// Tied entries share a place, and the next different entry skips ahead by the
				// number tied. Entries tie only when score, battleCount and updateTime all match.
				// With start_rank 1 and scores 100, 100, 90, the places are 1, 1 and 3. tieCount
				// starts at 0, so the first entry always gets start_rank.
				for (int i = 0; i < _curPageRankList.list.Count; ++i)
				{
					RaidScoreData scoreData = _curPageRankList.list[i];

					// 랭킹은 스코어 동점자귀 같은 순위가 나오고, 그다폼 순위가 +1이 아닌 +2부터 표시
					if (score != scoreData.score || battleCount != scoreData.battleCount || time != scoreData.updateTime)
					{
						score = scoreData.score;
						battleCount = scoreData.battleCount;
						time = scoreData.updateTime;
						rank += tieCount;
						tieCount = 1;
					}
					else
					{
						++tieCount;
					}

					addRankItem(scoreData,rank);

					// If several rows match the nickname, the last one sets the scroll offset; row
					// 4 with a cell height of 80 gives 320.
					if (myRankPostion == true && scoreData.nickname == Singleton<Account>.instance.accountNick)
					{
						scrollPosition = i * gridController.grid.cellHeight;
					}
				}//for

				// The grid is repositioned before scrolling so the cells are laid out when the
				// offset is applied.
				SaveScrollAmount savedScroll = scrollview.GetComponent<SaveScrollAmount>();
				gridController.reposition();

				// When `myRankPostion` is true, the view jumps to the player's row and clears any
				// saved amount. Otherwise the view is reset and then any saved amount is restored.
				if (myRankPostion == true)
				{
					if (null != savedScroll)
					{
						savedScroll.forceScrollPostion(new Vector2(0f, scrollPosition));
					}
				}
				else
				{
					scrollview.ResetPosition();
				}

				if (null != savedScroll)
				{
					if (myRankPostion == true)
					{
						savedScroll.initSavedScrollAmount();
					}
					else
					{
						savedScroll.applySavedScrollAmount(false);
					}
				}
			}
		}

		private void addRankItem(RaidScoreData rankData, int rank)
		{
			var itemObject = gridController.addItem();

			RaidRankItem item = itemObject.GetComponent<RaidRankItem>();
			item.setItem(rankData);

			// For example, rank 5 out of 200 total gives 2.5, and a total of 0 shows 0 instead of
			// dividing by zero.
			float percent;
			if (_totalRankIndex != 0)
			{
				percent = (float)rank / (float)_totalRankIndex * 100f;
			}
			else
			{
				percent = 0;
			}

			item.setRate(percent);

			item.setRank(rank);
		}

		private void updateReward()
		{
			// The reward list is cleared and rebuilt from every template each time the popup
			// opens.
			rewardGridController.removeAllItem();

			foreach(RaidRankRewardTemplate template in BaseDataTable<RaidRankRewardTable, RaidRankRewardTemplate, DataCode.Value>.instance.templates)
			{
				addRewardItem(template);
			}

			rewardGridController.reposition();
			rewardScrollview.ResetPosition();
		}

		private void addRewardItem(RaidRankRewardTemplate template)
		{
			var itemObject = rewardGridController.addItem();

			RaidRankRewardItem item = itemObject.GetComponent<RaidRankRewardItem>();
			item.setItem(template);
		}

		private void showRankPage(int pageNumber)
		{
			// The label uses `_curRankPage`, not `pageNumber`, and is set before the reply
			// arrives.
			guiLinker.page.text = string.Format("{0} / {1}", _curRankPage, _totalPage);
			reqRankList(pageNumber);
		}

		private void setMyRankInfo()
		{
			RaidScoreInfo info = Singleton<Account>.instance.raidRankInfo;

			guiLinker.myInfo.score.text = L10n.toIntString(info.score);
			guiLinker.myInfo.name.text = Singleton<Account>.instance.accountNick;
			guiLinker.myInfo.rate.text = string.Format("{0:F2}%", info.rankRatio);
			setRank();
		}

		private void setRank()
		{
			long rank = Singleton<Account>.instance.raidRankInfo.rank;
			// Ranks of 3 or lower show a sprite; other ranks show the formatted text label.
			bool isTopThree = rank <=3;

			guiLinker.myInfo.rankSprite.gameObject.SetActive(isTopThree);
			guiLinker.myInfo.rankLabel.gameObject.SetActive(!isTopThree);
			if (isTopThree)
			{
				guiLinker.myInfo.rankSprite.spriteName = ContentHelper.Etc.getRaidRankSpriteName((int)rank);
			}
			else
			{
				guiLinker.myInfo.rankLabel.text = string.Format(L10n.getText("txt_ui_guild_totalwar_rank_1"), L10n.toIntString(rank));
			}
		}

		private void testData()
		{
			int rank = 0;
			RaidRankerList testData = new RaidRankerList();

			// Each outer pass replaces `list`, so only the last page built (`start_rank` 4901, 100
			// entries with falling scores) ends up in `_curPageRankList`.
			for (rank = 0; rank < 50; ++rank)
			{
				int score = 0;
				testData.start_rank = rank * 100 + 1;
				testData.list = new List<RaidScoreData>();

				for (int i = 0; i < 100; ++i)
				{
					RaidScoreData scoreData = new RaidScoreData();

					scoreData.nickname = UnityEngine.Random.Range(1, 1000000).ToString();
					scoreData.score = 1000000 - (rank * 10 + 1) * (i + 1);

					scoreData.accountId = score * rank;
					testData.list.Add(scoreData);
				}
			}
			_curPageRankList = testData;
		}

		private enum PageButton
		{
			Prev = 0,
			Next,
			First,
			End
		}
		private void pageButton(PageButton button)
		{
			int prev = _curRankPage;
			switch (button)
			{
			case PageButton.Next:
				// Next stops at `_totalPage`, Prev stops at 1, and End jumps straight to
				// `_totalPage`.
				_curRankPage = (int)Mathf.Min(_totalPage, _curRankPage + 1);
				break;

			case PageButton.First:
				_curRankPage = 1;
				break;

			case PageButton.Prev:
				_curRankPage = Mathf.Max(1, --_curRankPage);
				break;

			case PageButton.End:
				_curRankPage = (int)_totalPage;
				break;
			}

			// A click that leaves the page unchanged, such as Next on the last page, sends no
			// request.
			if (prev != _curRankPage)
			{
				SaveScrollAmount savedScroll = scrollview.GetComponent<SaveScrollAmount>();
				if (null != savedScroll)
				{
					// The saved scroll amount is cleared so the new page is not opened at the old
					// page's scroll offset.
					savedScroll.initSavedScrollAmount();
				}

				showRankPage(_curRankPage);
			}
		}

		private void reqRankList(int pageNumber)
		{
			Account account = Singleton<Account>.instance;
			// The request is asynchronous; `eptCallback` fills the grid when it returns.
			MonoSingleton<SessionManager>.instance.getRaidRankerList(account.id, pageNumber, eptCallback);
		}
		private void reqMyRankList()
		{
			Account account = Singleton<Account>.instance;


			// A rank of 0 is treated as having no ranking, so a message is shown and no request is
			// sent.
			if (account.raidRankInfo.rank == 0)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_raid_rank_notting"));
				return;
			}

			// The reply is handled by `epuCallback`, which moves to the page holding the player
			// and scrolls to their row.
			MonoSingleton<SessionManager>.instance.getRaidRankerListAroundMe(account.id, epuCallback);
		}

		public void gevNextPage()
		{
			pageButton(PageButton.Next);
		}

		public void gevPrevPage()
		{
			pageButton(PageButton.Prev);
		}

		public void gevEndPage()
		{
			pageButton(PageButton.End);
		}

		public void gevFirstPage()
		{
			pageButton(PageButton.First);
		}

		public void gevRewardList()
		{
			updateReward();
			_rewardPopup.SetActive(true);
		}

		public void gevRewardListClose()
		{
			_rewardPopup.SetActive(false);
		}

		public void gevMyRankPage()
		{
			scrollview.Press(true);

			reqMyRankList();
		}
		public void gevClose()
		{
			gameObject.SetActive(false);
		}
		void eptCallback(RequestResultCode requestResultCode, RaidRankerList value, System.Action retryCallback)
		{
			// On failure, `requestErrorAction` gets the retry callback and the current list is
			// kept.
			if (SessionManager.isOK(requestResultCode))
			{
				_curPageRankList = new RaidRankerList();
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				return;
			}

			_curPageRankList = value;

			updateRank();
		}

		void epuCallback(RequestResultCode requestResultCode, RaidRankerList value, System.Action retryCallback)
		{
			if (false == SessionManager.isOK(requestResultCode))
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				return;
			}

			// This assumes 100 entries per page; a `start_rank` of 250 gives page 2, then page 3
			// after the increment.
			_curRankPage = value.start_rank / 100;
			++_curRankPage;

			_curPageRankList = value;
			guiLinker.page.text = string.Format("{0} / {1}", _curRankPage, _totalPage);

			// Passing true makes `updateRank` scroll to the row with the player's nickname.
			updateRank(true);
		}
	}
}
