/*
 * Drives the experience-gain step of a total war result screen. setTotalWarResult must run first:
 * it stores the result, shows the total exp, keeps a completion callback and, for TotalWar stages,
 * hands the supporters to the battle result menu. countExp then asks that menu to animate the gain
 * and passes it the callback. Finishing, skipping and closing all lead to
 * doExpCountingOverAndOffBtn.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Rs2
{
	public class ExpGainWindowTotalWar : MonoBehaviour {
    [SerializeField] BattleResultMenuTotalWar totalWarBattle;
    [SerializeField] GameObject countSkipBtn;
    [SerializeField] UILabel totalExp;

    private Protocol.EndTotalwarResult _totalWarClearResult = null;
    private Action doExpCountingOver = null;

    //coroutine
    private Coroutine _updateExpCoroutine = null;

    private Account _account = null;

    public void setTotalWarResult(Protocol.EndTotalwarResult clearResult, StageType.Value stageType, Action doSomethingExpCountingOver) {
        
        _account = Singleton<Account>.instance;
        _totalWarClearResult = clearResult;
        totalExp.text = string.Format(L10n.getText("txt_ui_totalwar_result_get_exp_1"),
                                              L10n.toIntString(clearResult.exp));
        doExpCountingOver = doSomethingExpCountingOver;

        if (stageType == StageType.Value.TotalWar) {
            setTotalWarSupporterResult();
        }       
    }

    public void countExp() {
        _updateExpCoroutine = StartCoroutine(updateExp());
        countSkipBtn.SetActive(true);
    }

    /// <summary>
    /// Returns the server's reported exp minus the supporter's current exp. For example, 1500
    /// reported against 1200 current gives 300.
    /// </summary>
    long getAddedExp(Protocol.SupporterExpInfo supporterExpInfo) {
        //현재 용병 경험치
        DataCode.Value npcCode = _account.findNpcCodeByGroupCode(supporterExpInfo.supporterId);

        Supporter svr = _account.getSupporter(npcCode);
        long addedExp = supporterExpInfo.exp - (long)svr.currentExperience;
        return addedExp;
    }

    void setTotalWarSupporterResult() {
        totalWarBattle.setAvatarsInfo(_totalWarClearResult.supporters);
    }   

    void showGainExpImmediate() {
        if (totalWarBattle.gameObject.activeInHierarchy)
            totalWarBattle.gainExpImmediate((ulong)_totalWarClearResult.exp);
    }

    /// <summary>
    /// Clears the callback after invoking it, so a later skip or close does not run it a second
    /// time.
    /// </summary>
    private void doExpCountingOverAndOffBtn()
    {
        if (doExpCountingOver != null)
            doExpCountingOver();
        doExpCountingOver = null;
    }

    /// <summary>
    /// The coroutine only starts the menu's gainExp and ends at once. The menu animates the gain
    /// and calls back when it finishes. Nothing runs if no result was set or the menu is inactive.
    /// </summary>
    IEnumerator updateExp() {
        if (_totalWarClearResult != null && totalWarBattle.gameObject.activeInHierarchy) {
            totalWarBattle.gainExp((ulong)_totalWarClearResult.exp, doExpCountingOverAndOffBtn);
        }

        yield break;
    }

    /// <summary>
    /// Hides the skip button and stops the counting coroutine if one is stored. It then shows the
    /// full gain at once and fires the pending callback.
    /// </summary>
    public void gevSkipCountExp() {
        countSkipBtn.SetActive(false);
        if(!countSkipBtn.activeInHierarchy)
        {
            if (_updateExpCoroutine != null) {
                StopCoroutine(_updateExpCoroutine);
                _updateExpCoroutine = null;
            }
            showGainExpImmediate();
            doExpCountingOverAndOffBtn();
        }
    }

    /// <summary>
    /// Closing the window also fires the callback if it has not run yet.
    /// </summary>
    public void gevClose() {
        gameObject.SetActive(false);
        doExpCountingOverAndOffBtn();
    }
}
}
