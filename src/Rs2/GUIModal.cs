using UnityEngine;

namespace Rs2
{
	public class GUIModal : MonoBehaviour
	{
		public string rootTagName = "FindMyTag";
		public void Start()
		{
			var uiRootObj = GameObject.FindWithTag(this.rootTagName);
			
			if(uiRootObj != null)
			{
				var uiRoot = uiRootObj.GetComponent<UIRoot>();
				
				if(uiRoot != null)
				{
					var modalCollider = this.gameObject.AddComponent<BoxCollider>();
					modalCollider.center = uiRoot.gameObject.transform.position;
					// Width is manualHeight scaled by the screen aspect ratio, e.g. 720 *
					// (1920/1080) = 1280; zero depth gives a flat blocking plane.
					modalCollider.size = new Vector3(uiRoot.manualHeight * ((float)Screen.width / (float)Screen.height), uiRoot.manualHeight, 0f);
				}
			}
		}
	}
}
