/*
 * Serializable result payloads, where any nonzero error code marks a failure.
 */
namespace Rs2.Protocol {

	[System.Serializable]
	public class ErrorResult {
		public int errorCode;

		/// <summary>
		/// The cast accepts any int, whether or not it names a defined value.
		/// </summary>
		public DataCode.Value asErrorDataCode => (DataCode.Value)errorCode;
		public bool isFailed => errorCode != 0;
	}

	[System.Serializable]
	public class PublicResult {
		public int result;
		public int changedBalls;
	}
}
