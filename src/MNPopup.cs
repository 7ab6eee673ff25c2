/*
 * Component holding a popup's title, message and completion callback, plus a static callback slot
 * and a no-op handler.
 */
using System;
using UnityEngine;



public class MNPopup : MonoBehaviour {

	public string title;
	public string message;
	
	public Action<MNDialogResult> OnComplete;
	
	private static Action<MNDialogResult> _tmpCallback = null;

	private static void EmptyCallback(MNDialogResult result) {
	}

}
