/*
 * Floating icon over a square menu object that tracks its transform. Clicking it enters the menu
 * directly when isStayIn is set; otherwise it enables the object's trigger collider and asks the
 * square manager to go there.
 */
using UnityEngine;

namespace Rs2 {

	public class SquareMenuHeadMessageHelper : MonoBehaviour {

		[SerializeField] private UISprite icon;
		[SerializeField] private UISprite glowIcon;

		private SquareMenuObject _menuObject;

		public void setMenuObject(SquareMenuObject menuObject)
		{
			_menuObject = menuObject;
		}

		public void setTarget(Transform target)
		{
			UIFollowTarget followTarget = GetComponent<UIFollowTarget>();
			if(MonoSingleton<MainPlayCamera>.hasInstance())
				followTarget.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
			followTarget.target = target;
		}

		public void setSprite(string name)
		{
			// Normal and glow sprites share a base name, e.g. "shop" gives "shop_N" and "shop_G".
			icon.spriteName = name + "_N";
			glowIcon.spriteName = name + "_G";
		}

		public void gevGotoTargetObject()
		{
			if(_menuObject.isStayIn)
			{
				_menuObject.enterMenu();
				return;
			}

			_menuObject.enableTriggerCollider(true);

			if(MonoSingleton<SquareManager>.hasInstance())
			{
				MonoSingleton<SquareManager>.instance.tryToGoToTargetTransform(_menuObject);
			}
		}

	}
}
