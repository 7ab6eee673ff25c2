using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// A popup a request is made from; SessionManager.requestErrorAction closes it when the request fails.
	/// </summary>
	public class SecretaryPopup : MonoBehaviour
	{
	}
}
