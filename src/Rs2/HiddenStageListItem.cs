/*
 * A list row for a hidden stage. setItem stores the stage info and new flag, then redraws. The
 * redraw shows the boss name and icon from the stage's source scene and starts a coroutine that
 * refreshes the countdown to expiry every half second. Pressing the button after expiry shows an
 * expired message. Otherwise it clears the new flag and raises buttonPressed with the source scene
 * code.
 */
using UnityEngine;
using System.Collections;
using Rs2;
using Rs2.Protocol;
using System;

namespace Rs2
{
public class HiddenStageListItem : MonoBehaviour
{
    public delegate void ButtonPressedDelegate(DataCode.Value hiddenStageCode);

    [SerializeField] GUIHiddenStageListItem guiLinker;

    Rs2.Protocol.HiddenStageInfo hiddenStageInfo;

    bool isNew;

    public event ButtonPressedDelegate buttonPressed;

    void updateContents()
    {
        if (hiddenStageInfo == null)
            return;

        StopCoroutine("updateRemainTime");
        
        guiLinker.newFlag.SetActive(isNew);

        SceneTemplate scene = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(hiddenStageInfo.fromSceneCode);
        if (scene != null)
        {
            guiLinker.bossName.text = L10n.getDataCodeName(scene.bossNpcCode);

            NpcTemplate npc = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(scene.bossNpcCode);            
            guiLinker.bossIcon.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(npc.iconName);
        }

        StartCoroutine(updateRemainTime());
    }

    IEnumerator updateRemainTime()
    {
        // One wait object is reused for every half-second tick.
        WaitForSeconds wait = new WaitForSeconds(0.5f);
	
        while (true)
        {
            // Once no time remains, the label is pinned to zeros and the loop ends.
            TimeSpan remainTime = hiddenStageInfo.expireTimeUTC - TimeManager.serverTimeUTC;
            if (remainTime.Ticks <= 0)
            {
                guiLinker.remainTime.text = "00:00:00";
                break;
            }

            // Example: 1 hour 2 minutes 3 seconds remaining is shown as 01:02:03.
            guiLinker.remainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                remainTime.Hours, remainTime.Minutes, remainTime.Seconds);

            yield return wait;
        }
    }

    public void setItem(Rs2.Protocol.HiddenStageInfo info, bool isNew)
    {
        hiddenStageInfo = info;
        this.isNew = isNew;

        updateContents();
    }

    public void gevButtonPressed()
    {
        // The same expiry test as the countdown, so a row whose time has run out cannot be opened.
        TimeSpan remainTime = hiddenStageInfo.expireTimeUTC - TimeManager.serverTimeUTC;
        if (remainTime.Ticks <= 0)
        {
            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expired"), null);
            return;
        }

        // Pressing marks the stage as seen and hides the new flag for this row.
        isNew = false;
        guiLinker.newFlag.SetActive(isNew);

        buttonPressed(hiddenStageInfo.fromSceneCode);
    }
}
}
