// Stand-in for the HUD Text add-on of NGUI (floating damage and heal numbers over a character):
// it holds the entries added to it, each shown for its stay time, and the gradient and depth set.
using System.Collections.Generic;
using UnityEngine;
using Rs2;

public class HUDText : MonoBehaviour
{
	private class Entry
	{
		public string text;
		public Color color;
		public float fontSizeRate;
		public string elementalIcon;
		public ElementBonus bonus;
		public float time;
		public float stay;
	}

	public Color gradientTop = Color.white;
	public Color gradienBottom = Color.white;

	private readonly List<Entry> _list = new List<Entry>();
	private int _fixedDepth;

	public void setFixedDepth(int depth)
	{
		_fixedDepth = depth;
	}

	public void Add(object obj, Color c, float stayDuration, float fontSizeRate, string elementalIcon, ElementBonus bonus)
	{
		_list.Add(new Entry
		{
			text = obj != null ? obj.ToString() : string.Empty,
			color = c,
			fontSizeRate = fontSizeRate,
			elementalIcon = elementalIcon,
			bonus = bonus,
			time = Time.realtimeSinceStartup,
			stay = stayDuration,
		});
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		_list.RemoveAll(e => now - e.time > e.stay);
	}
}
