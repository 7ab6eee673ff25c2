/*
 * Serializable set of UI references for one quest list row, with no logic of its own. It holds
 * controls for a single quest and a separate group of bundel and bundle fields: a reward image and
 * count, a progress bar with a label, a title, a dim overlay and a completion marker.
 */
using System;
using UnityEngine;
using ContentHelper;

namespace Rs2
{
[Serializable]
public class GUIQuestListItem
{
    public UISprite qusetEmblem;

    public UILabel questTitle;

    public UIProgressBar progressBar;

    public UILabel progressLabel;

    public UISprite[] rewardSprites;
    
    public UILabel[] rewardLabels;
    
    public UISprite buttonSprite;
    
    public UILabel buttonTitle;
    /// <summary>
    /// 선택시에만 보이는 이펙트 스프라이트
    /// </summary>
    public UISprite selectedEffect;

    public GameObject completeLabel;

    public GameObject newQuest;

    public GameObject clearQuestDim;

    public GameObject questObject;
    
    public GameObject bundelObject;
    
    public UISprite bundelRewardImage;
    
    public UILabel bundelRewardCount;
    
    public UIProgressBar bundelProgress;
    
    public UILabel bundelProgressLabel;

    public UILabel bundelTitleLabel;
    
    public GameObject bundleDim;

    public GameObject bundleComplate;
}
}
