/*
 * Job change panel: job icons, job info, arrow sprites, focus toggles, and change and preview
 * buttons.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct JobChangeObject
	{
		public GUIJobIcon[] job;

		public GUIJobInfo info;

		public UISprite[] arrows;

		public UIToggle[] focuses;

		public UIButton changeButton;

		public UIButton previewButton;
	}
}
