using System;
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Popup for the daily point track, where each template step is a reward claimed in order, one
	/// step at a time.
	/// </summary>
	public class DialogCarrotPointPopup : DialogBase
	{
		// 인스팩터 지정 오브젝트.
		[SerializeField]	// 외부 오브젝트.
		private GUICarrotPointDialog guiLinker;

		[SerializeField]	// 프리팹.
		private GameObject exchangeResultPopupPrefab;

		// 내부 오브젝트.
		private DateTime midNight;
		private List<CashPointData> cashPointItems = new List<CashPointData>();
		private GameObject exchangeResultPopupObject;
		private ExchangeResultPopup exchangeResultPopup;

		// 갱신 코루틴
		private Coroutine _updateSubCashRefreshTimeCoroutine;

		public override void onActivateDialogMenu()
		{
			// 기본 메뉴 활성화.
			base.onActivateDialogMenu();

			// 갱신 코루틴 가동
			this._updateSubCashRefreshTimeCoroutine = StartCoroutine(this.updateSubCashRefreshTime());

			// 컨텐츠 정보 갱신.
			this.updateContents();

			// 보이스 재생.
			MonoSingleton<AudioManager>.instance.stopVoices();
			MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_Carrot");
		}

		public override void onDeactivateDialogMenu()
		{
			// 갱신 코루틴 종료
			if (this._updateSubCashRefreshTimeCoroutine != null)
			{
				StopCoroutine(this._updateSubCashRefreshTimeCoroutine);
				this._updateSubCashRefreshTimeCoroutine = null;
			}

			// 기본 메뉴 비활성화.
			base.onDeactivateDialogMenu();
		}

		// 컨텐츠 정보 갱신.
		private void updateContents()
		{
			// 버튼 리스트 설정
			cashPointItems.Clear();
			foreach (SubcashRewardTemplate subcashRewardTemplate in BaseDataTable<SubcashRewardTable, SubcashRewardTemplate, Rs2.DataCode.Value>.instance.templates)
			{
				cashPointItems.Add(new CashPointData(subcashRewardTemplate.targetAmount, subcashRewardTemplate.rewardAmount, false));
			}

			// 오프라인 상태면 당근 포인트 증가.
			if (MonoSingleton<GameManager>.instance.isOnline == false)
			{
				// In offline mode each refresh adds 128 points to the account itself, so every
				// reopen and every claim raises the stored total.
				Singleton<Account>.instance.increaseCashPoint(128u);
			}

			// 계정 정보
			Account account = Singleton<Account>.instance;

			// 당근 포인트 최대값이 초과 했는지 체크.
			int currentCashPoint = (int) account.cashPoint + ((TimeManager.serverTime.Hour + 1) * 2);
			if (currentCashPoint > PropertyTable.countMaxCashPoint) currentCashPoint = (int) PropertyTable.countMaxCashPoint;

			// 보유 개수 칸 갱신
			GUICarrotPoint[] carrotPoints = guiLinker.carrotPoints;
			// This holds the previous step's target so each slot gets its lower and upper bound,
			// for example 0..30 and then 30..70.
			int targetPoint = 0;
			for (int i = 0; i < carrotPoints.Length; i++)
			{
				// 보유 개수 칸 갱신
				if (i < cashPointItems.Count)
				{
					// 당근 포인트 정보
					CashPointData item = cashPointItems[i];

					// 보상 정보 갱신
					carrotPoints[i].initialize(i, targetPoint, item.targetPoint, currentCashPoint, item.rewardCount, i < account.cashPointUsedCount, guiLinker.carrotTextures, i == account.cashPointUsedCount);

					// 이전 목표 포인트
					targetPoint = item.targetPoint;
				}
			}

			// 프로그래스 바 갱신
			int maxCashPoint = cashPointItems[cashPointItems.Count - 1].targetPoint;
			guiLinker.progressBar.value = (float) currentCashPoint / (float) maxCashPoint;

			// 프로그래스 라벨 갱신
			guiLinker.progressLabel.text = string.Format("{0} / {1}", currentCashPoint, maxCashPoint); 
		}

		/// <summary>
		/// Polls every 0.25 seconds while the popup is active and is stopped on deactivation, so
		/// the countdown never runs in the background.
		/// </summary>
		IEnumerator updateSubCashRefreshTime()
		{
			WaitForSeconds sleepTimer = new WaitForSeconds(0.25f);

			// 현재 날짜 계산
			DateTime currentDay = TimeManager.toServerLocalTime(Singleton<Account>.instance.cashPointUpdateTime);

			// 갱신 시간 계산
			this.midNight = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 0, 0, 0).AddDays(1d);	// 0시를 얻고 하루를 추가 (다음날 0시)

			while (true)
			{
				// 다음날까지 남은 시간 계산
				TimeSpan restRefreshTimeNextDay = this.midNight - TimeManager.serverTime;
				guiLinker.restRefreshTime.text = string.Format(L10n.getText("txt_ui_time_type_03"), restRefreshTimeNextDay.Hours, restRefreshTimeNextDay.Minutes, restRefreshTimeNextDay.Seconds);

				/*
				**	다음날 체크. 날짜가 넘어갔다면 당근포인트를 0으로 초기화 한다.
				*/
				if (DateTimeUtil.isToDay(currentDay) == false)
				{
					// 객체 갱신
					Singleton<Account>.instance.resetCashPoint();
					updateContents();

					// 날짜와 갱신 시간 재계산
					currentDay = TimeManager.toServerLocalTime(Singleton<Account>.instance.cashPointUpdateTime);
					this.midNight = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day, 0, 0, 0).AddDays(1d);
				}

				// 대기
				yield return sleepTimer;
			}
		}

		private void pressedPointButton(int index)
		{
			// 버튼 인덱스가 현재 데이터 사이즈 인지 체크
			if (index >= cashPointItems.Count)
			{
				return;
			}

			// 계정 정보
			var account = Singleton<Account>.instance;

			// 현재 진행된 스텝인지 체크.
			if (index != account.cashPointUsedCount)
			{
				return;
			}

			// 당근 포인트 정보
			var tPoint = cashPointItems[index];

			// 이미 수령했는지 체크.
			if (tPoint.isReceived)
			{
				return;
			}

			// 달성했는지 체크.
			if (tPoint.targetPoint > (long) account.cashPoint + ((TimeManager.serverTime.Hour + 1) * 2))
			{
				return;
			}

			// 코스트 포인트
			int costPoints;
			// The cost is the gap from the previous step, so targets of 30 and 70 cost 30 and 40;
			// the first step costs its full target.
			if (index < 1)
			{
				costPoints = cashPointItems[index].targetPoint;
			}
			else
			{
				costPoints = cashPointItems[index].targetPoint - cashPointItems[index - 1].targetPoint;
			}

			// 네트워크 체크.
			if (MonoSingleton<GameManager>.instance.isOnline == false)
			{
				// Offline claims grant a fixed 5 and advance the step locally.
				MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.CashPoint, 5u);

				account.setCashPointUsedCount((byte) (index + 1));	// 즉시 적용
				tPoint.isReceived = true;
				cashPointItems[index] = tPoint;

				// 보유 개수 칸 갱신
				updateContents();
				showResult(costPoints, 5);
				return;
			}

			// 서버에 수령 요청.
			MonoSingleton<SessionManager>.instance.recvCashPoint(Singleton<Account>.instance.id, delegate (
				RequestResultCode requestResultCode,
				CashPointExchangeResult value,
				Action retryCallback
			) {
				// 결과 체크.
				if (SessionManager.isOK(requestResultCode) == true)
				{
					MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.SubCash, value.count);

					// Online claims take the step and amount from the server reply, not from the
					// local index.
					account.setCashPointUsedCount((byte)value.step);
					tPoint.isReceived = true;
					cashPointItems[index] = tPoint;

					// 보유 개수 칸 갱신
					updateContents();

					// 성공 팝업 출력.
					showResult(costPoints, (int) value.count);
				}
				else
				{
					// 네트워크 에러 팝업 출력.
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

        /// <summary>
        /// Creates the result popup on first use and reuses it afterwards.
        /// </summary>
        private void showResult(int input, int output)
        {
            if (null == exchangeResultPopup)
            {
                exchangeResultPopup = GUIObject.activate<ExchangeResultPopup>(ref exchangeResultPopupObject, exchangeResultPopupPrefab, transform);
            }

            exchangeResultPopup.setExchanges(
                L10n.getText("txt_ui_complete_harvest"),
                PropertyTable.cashPointCode, 
                PropertyTable.subCashCode,
                input,
                output,
                L10n.getText("txt_ui_ok"),
     L10n.getText("txt_ui_completion_of_harvest_!"), 
          string.Empty);
        }

		///////////
		// EVENT //
		///////////
		public void gevClose()
		{
			closeDialogMenu();
		}

		public void gevPressedPointButton_1()
		{
			pressedPointButton(0);
		}

		public void gevPressedPointButton_2()
		{
			pressedPointButton(1);
		}

		public void gevPressedPointButton_3()
		{
			pressedPointButton(2);
		}

		public void gevPressedPointButton_4()
		{
			pressedPointButton(3);
		}

		public void gevPressedPointButton_5()
		{
			pressedPointButton(4);
		}

		public void gevHelpTutorial()
		{
			openHelpPage(TutorialCategory.subCashPoint);
		}
	}
}
