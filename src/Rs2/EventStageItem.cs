/*
 * Stage entry that shows an event dungeon template's localized name and icon. When selected, it
 * passes the template to eventSelect and then turns on its own highlight.
 */
using System;
using UnityEngine;
namespace Rs2
{
	public class EventStageItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIEventStageItem
		{
			public UILabel		stageName;
			public UISprite		sprite;
			public GameObject	selectEffect;
		}

		public GUIEventStageItem	guiLinker;
		public Action<EventDungeonTemplate>	eventSelect;

		EventDungeonTemplate		_eventTemplate;

		public void					set(EventDungeonTemplate template)
		{
			_eventTemplate = template;

			updateContent();
		}

		public void					updateContent()
		{
			guiLinker.stageName.text = L10n.getDataCodeName(_eventTemplate.eventDungeonCode);
			guiLinker.sprite.spriteName = _eventTemplate.iconName;
		}

		public void					setFocus(bool focus)
		{
			if (guiLinker.selectEffect != null) {
				guiLinker.selectEffect.SetActive (focus);
			}

		}

		public void					gevSelected()
		{
			if (eventSelect != null) {
				eventSelect (_eventTemplate);
			}
			// The highlight turns on even when no listener is attached, and only setFocus(false)
			// turns it off again.
			setFocus (true);
		}
	}
}
