namespace Rs2
{
	/// <summary>
	/// The failure of a server request, as SessionManager.getApiErr gives it.
	/// </summary>
	public class ApiErr
	{
		public readonly RequestResultCode result;

		public ApiErr(RequestResultCode result)
		{
			this.result = result;
		}

		public bool isOk
		{
			get { return result.isSucceeded(); }
		}
	}
}
