/*
 * Sets up the display of reward milestones. Each GUICarrotPoint sets its labels, active objects
 * and carrot texture from its target, the running point total and whether its reward was claimed.
 * CashPointData holds one milestone's values. GUICarrotPointDialog groups the point widgets with a
 * progress bar, labels and the shared texture array.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public class GUICarrotPoint
	{
		public UILabel targetAmount;
		public GameObject defaultObject;
		public UILabel defaultAmount;
		
		public GameObject canRecieveObject;
		public UILabel canReciveAmount;

		public GameObject lightingEffect;
		public TweenPosition tpEffect;
		
		public UITexture carrotStateTex;
		
		public GameObject fxCompleteHarvest;
		
		/// <summary>
		/// carrotTexs needs at least two entries: the last shows a claimed reward, the one before
		/// it a reached but unclaimed reward, and the earlier ones show growth stages.
		/// </summary>
		public void initialize(int order, int prevTargetCount, int targetPoint, int totalPoint, int rewardAmount, bool received, Texture2D[] carrotTexs, bool receivedLeft)
		{
			defaultAmount.text = string.Format("x{0}", rewardAmount);
			canReciveAmount.text = string.Format("x{0}", rewardAmount);
			targetAmount.text = targetPoint.ToString();

			defaultObject.SetActive(targetPoint > totalPoint);
			canRecieveObject.SetActive(targetPoint <= totalPoint && !received);
			fxCompleteHarvest.SetActive(false);

			if (targetPoint > totalPoint)
			{
				carrotStateTex.enabled = true;

				if (totalPoint <= prevTargetCount)
				{
					carrotStateTex.mainTexture = carrotTexs[0];
				}
				else if(totalPoint >= targetPoint)
				{
					carrotStateTex.mainTexture = carrotTexs[carrotTexs.Length - 2];
				}
				else
				{
					// Rebasing on the previous target measures progress within this milestone's
					// span only.
					totalPoint -= prevTargetCount;
					targetPoint -= prevTargetCount;
					
					// With four textures, prevTargetCount 10, targetPoint 30 and totalPoint 20,
					// the span is 20, oneCellPoint is 10, cellValue is 1, and index 1 is used.
					var oneCellPoint = (float)targetPoint / (carrotTexs.Length - 2);
					var cellValue = totalPoint / oneCellPoint;

					var texIndex = Mathf.FloorToInt(cellValue);
					
					if(texIndex < 1)
					{
						texIndex = 0;
					}
					carrotStateTex.mainTexture = carrotTexs[texIndex];
				}
			}
			else if(received)
			{
				carrotStateTex.mainTexture = carrotTexs[carrotTexs.Length - 1];
				
				fxCompleteHarvest.SetActive(true);
			}
			else
			{
				carrotStateTex.enabled = true;
				carrotStateTex.mainTexture = carrotTexs[carrotTexs.Length - 2];

				// receivedLeft toggles the highlight and its tween together.
				lightingEffect.SetActive(receivedLeft);
				tpEffect.enabled = receivedLeft;
			}
		}
	}
	
	public struct CashPointData
	{
		public int targetPoint;
		public int rewardCount;
		public bool isReceived;
		
		public CashPointData(int point, int count, bool received)
		{
			targetPoint = point;
			rewardCount = count;
			isReceived = received;
		}
	}
	
	[Serializable]
	public class GUICarrotPointDialog
	{
		public GUICarrotPoint[] carrotPoints;
		public UIProgressBar progressBar;
		public UILabel progressLabel;
		public UILabel restRefreshTime;

		public Texture2D[] carrotTextures;
	}
}
