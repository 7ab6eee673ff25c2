/*
 * Shows one buff as a bordered icon. initialize sizes the border to the cell, centres the icon in
 * it, and starts a coroutine that plays the alert tween when three seconds remain. Enabling
 * restores full alpha and replays the attach tween, and disabling stops both tweens.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
	/*
	 * 
	 * ЙіЧС ОЦРЬФм
	 * 
	 * */
	public class BuffIcon : MonoBehaviour
	{
		[SerializeField] UISprite _icon;
		[SerializeField] UITweener _tweenerAttached;
		[SerializeField] UITweener _tweenerAlert;

		public Transform cachedTransform { get; private set; }	// БіИЖФЁИІ ХЉЦФРЬЧЯАэ РжДйДЯ! ФГНКФЁЙцНФРИЗЮ МГСЄЧиЕаДй..
		public Buff buff { get; private set; }					// РЬ ОЦРЬФмРЬ ГЊХИГЛДТ КљЧСПЁ ДыЧб СЄКИДй..

		UISprite _border;										// НКЧСЖѓРЬЦЎ ХЉБтИІ АЁСЎПРБтРЇЧи ЧЪПфЧЯДй.

		public int width { get { var sprite = GetComponent<UISprite>(); if(null != sprite) return sprite.width; return 0; } }
		public int height { get { var sprite = GetComponent<UISprite>(); if(null != sprite) return sprite.height; return 0; } }

		void Awake()
		{
			cachedTransform = transform;
			// The border is this object's own UISprite, which width and height also read.
			_border = GetComponent<UISprite>();
		}
		void OnEnable()
		{
			_icon.alpha = 1.0f;
			_border.alpha = 1.0f;
			playTween(_tweenerAttached);
		}
		void OnDisable()
		{
			_tweenerAttached.enabled = _tweenerAlert.enabled = false;
		}

		public void initialize(Buff buff, int cellWidth, int cellHeight, int depth, UIWidget.Pivot pivot)
		{
			this.buff = buff;
			_border.width = cellWidth;
			_border.height = cellHeight;
			_border.depth = depth;
			_border.pivot = pivot;

			var icon = buff.buffTemplate.entry.icon;
			if(string.IsNullOrEmpty(icon))
				return;

			_icon.spriteName = icon;
			_icon.depth = depth + 1;

			Vector3 localPos = Vector.zero3;
			if(UIWidget.Pivot.TopLeft == _border.pivot)
			{
				// A 40x40 cell with a TopLeft pivot puts the icon at (20, -20), the cell centre;
				// other pivots leave it at zero.
				localPos = new Vector3((float)cellWidth * 0.5f, (float)-cellHeight * 0.5f, 0.0f);
			}
			else if(UIWidget.Pivot.TopRight == _border.pivot)
			{
				localPos = new Vector3((float)-cellWidth * 0.5f, (float)-cellHeight * 0.5f, 0.0f);
			}
			_icon.transform.localPosition = localPos;

			StartCoroutine(waitToAlert());
		}

		IEnumerator waitToAlert()
		{
			// A 10-second buff alerts after 7 seconds; one lasting 3 seconds or less alerts at
			// once.
			float time = buff.duration - 3.0f;
			if(time > 0.0f)
			{
				yield return new WaitForSeconds(time);
			}
			playTween(_tweenerAlert);
		}
		void playTween(UITweener tweener)
		{
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}
	}
}
