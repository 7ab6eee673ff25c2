/*
 * Two floating NPC markers that follow a world transform on the main camera. One picks an
 * exclamation sprite by event type and starts hidden. The other sets an icon's sprite and pixel
 * size by event type and forwards clicks to a supplied action. Both show or hide by enabling every
 * UISprite under their background and mark, rather than deactivating objects.
 */
using UnityEngine;
using System;

namespace Rs2 {

	public class SquareNpcHeadMessageHelper : MonoBehaviour {

		[SerializeField] private UISprite bg;
		[SerializeField] private UISprite exclamationMark;
		[SerializeField] private ExclamationMarkInfo[] markInfos;

		private void setTarget(Transform target)
		{
			UIFollowTarget followTarget = GetComponent<UIFollowTarget>();
			if(MonoSingleton<MainPlayCamera>.hasInstance())
				followTarget.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
			followTarget.target = target;
		}

		/// <summary>
		/// Linear search over markInfos in which the first entry matching the type wins. An empty
		/// result means no entry, and it leaves the current sprite untouched.
		/// </summary>
		private string getSpriteName(SquareEventType type)
		{
			for(int i = 0; i < markInfos.Length; i++)
			{
				if(markInfos[i].eventType == type)
					return markInfos[i].markName;
			}
			return string.Empty;
		}

		private void setSprite(SquareEventType type)
		{
			string spriteName = getSpriteName(type);
			if(string.IsNullOrEmpty(spriteName))
				return;

			exclamationMark.spriteName = spriteName;
		}

		/// <summary>
		/// Toggles the parent's own component along with its children's, since
		/// GetComponentsInChildren includes the parent object.
		/// </summary>
		private void enableBehaviours<T>(Component parent, bool on) where T : Behaviour
		{
			T[] targets = parent.GetComponentsInChildren<T>();
			for(int i = 0, length = targets.Length; i < length; i++)
				targets[i].enabled = on;
		}

		public void setTarget(Transform target, SquareEventType type)
		{
			setTarget(target);
			setSprite(type);
			// New targets start with the mark hidden until showExclamationMark(true) is called.
			showExclamationMark(false);
		}

		public void showExclamationMark(bool value)
		{
			// Only the root sprite's enabled state is compared, so if it already matches, its
			// children are left as they are.
			if(exclamationMark.enabled != value)
				this.enableBehaviours<UISprite>(exclamationMark, value);

			if(bg.enabled != value)
				this.enableBehaviours<UISprite>(bg, value);
		}
	}

	[Serializable]
	public class NpcHeadMesageIconInfo {
		public SquareEventType eventType;
		public Vector2 size;
		public string iconName;
	}

	public class SquareNpcHeadMessageHelperAlwaysPop : MonoBehaviour {

		[SerializeField] private UISprite bg;
		[SerializeField] private UISprite icon;
		[SerializeField] private NpcHeadMesageIconInfo[] iconInfos;

		private Action _doEventAction;

		public void setTarget(Transform target, SquareEventType type)
		{
			setTarget(target);
			setSprite(type);
		}

		public void setEventAction(Action doEventAction)
		{
			_doEventAction = doEventAction;
		}

		public void showIcon(bool value)
		{
			if(null != bg)
			{
				if(bg.enabled != value)
					this.enableBehaviours<UISprite>(bg, value);
			}

			if(null != icon)
			{
				if(icon.enabled != value)
					this.enableBehaviours<UISprite>(icon, value);
			}
		}

		private void setTarget(Transform target)
		{
			UIFollowTarget followTarget = GetComponent<UIFollowTarget>();
			if(MonoSingleton<MainPlayCamera>.hasInstance())
				followTarget.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
			followTarget.target = target;
		}

		/// <summary>
		/// Returns null when the array is unassigned or no entry matches the type; the first match
		/// wins.
		/// </summary>
		private NpcHeadMesageIconInfo getSpriteIconInfo(SquareEventType type)
		{
			if(iconInfos == null)
				return null;

			for(int i = 0; i < iconInfos.Length; i++)
			{
				if(iconInfos[i].eventType == type)
					return iconInfos[i];
			}
			return null;
		}

		private void setSprite(SquareEventType type)
		{
			NpcHeadMesageIconInfo iconInfo = getSpriteIconInfo(type);
			if(iconInfo == null)
				return;

			if(null == icon)
				return;

			icon.spriteName = iconInfo.iconName;

			// Size is cast to int, truncating fractions, e.g. 40.9 by 32.5 becomes 40 by 32.
			icon.width = (int)iconInfo.size.x;
			icon.height = (int)iconInfo.size.y;
		}

		private void enableBehaviours<T>(Component parent, bool on) where T : Behaviour
		{
			T[] targets = parent.GetComponentsInChildren<T>();
			for(int i = 0, length = targets.Length; i < length; i++)
				targets[i].enabled = on;
		}

		/// <summary>
		/// Does nothing if no action was set through setEventAction.
		/// </summary>
		public void gevClickedAction()
		{
			if(null != _doEventAction)
				_doEventAction();
		}
	}

	[Serializable]
	public class ArrowInfo {
		public TargetType targetType;
		public string spriteName;
	}
}
