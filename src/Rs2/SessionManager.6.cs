using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace Rs2
{
	public partial class SessionManager : MonoSingleton<SessionManager>
	{
		#region Private Variables
			
		/// <summary>
		/// Follow-up offered to the player after a failed server request.
		/// </summary>
		private enum ErrorActionType
		{
			confirm,
			initialize,
			retry
		};
			
		#endregion
	}
}
