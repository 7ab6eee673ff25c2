namespace Rs2 {
	using Schemas;
	using Rs2;

	/// <summary>
	/// Properties have private setters and nothing here assigns them, so they stay 0 unless set
	/// inside this class.
	/// </summary>
	public class RetreatInfo {

		public float detectInterval { get; private set; }
		public float detectRate { get; private set; }
		public float detectDistance { get; private set; }
		public float retreatDistance { get; private set; }
		public float retreatSpeedRate { get; private set; }
	} // end of class RetreatInfo
}
