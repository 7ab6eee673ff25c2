/*
 * Detects a press held for holdTime seconds. OnPress(true) starts a coroutine that checks each
 * frame how long the press has lasted, and fires OnHold and OnHoldEx once with index when it
 * reaches holdTime. Releasing fires OnRelease and then reset clears pressed, which ends any
 * running check without a hold event.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Rs2 {
public class UI_HoldController : MonoBehaviour {
	[SerializeField]
	float holdTime;

	public delegate void onHold(int index);
	public delegate void onHoldEx(int index, UI_HoldController holdCtrlr);
	public delegate void onRelease();

	bool pressed;
	float pressStartTime;

	public int index { get; set; }
	public bool isPressed { get { return pressed; } }

	public onHold OnHold;
	public onHoldEx OnHoldEx;
	public onRelease OnRelease;


	void OnEnable() {
		reset();
	}

	void OnPress(bool isPressed) {
		if (isPressed) {
			pressed = true;
			StartCoroutine(checkPressing());
		} else {
			if (OnRelease != null) {
				OnRelease();
			}
			reset();
		}
	}

	IEnumerator checkPressing() {
		pressStartTime = Time.time;

		while(pressed) {
			float time = Time.time - pressStartTime;

			if(time>=holdTime) {
				if(OnHold!=null) {
					OnHold(index);
				}
				if(OnHoldEx!=null) {
					OnHoldEx(index, this);
				}
				pressStartTime = 0;
				yield break;
			}

			yield return null;
		}
	}

	void reset() {
		pressed = false;
		pressStartTime = 0;
	}
  }
}
