namespace Rs2 {
	using Schemas;
	using Rs2;

	/// <summary>
	/// The retreat AI of an npc row, read from its text (ex. WAgro/temp1/temp2/...): the AI name,
	/// then the values in the order of the properties below. A missing value stays 0.
	/// </summary>
	public class RetreatInfo {

		public RetreatInfo(string retreatAi) {
			string[] parts = retreatAi.Split('/');
			float[] values = new float[5];
			for (int i = 1; i < parts.Length && i <= values.Length; i++) {
				float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out values[i - 1]);
			}

			detectInterval = values[0];
			detectRate = values[1];
			detectDistance = values[2];
			retreatDistance = values[3];
			retreatSpeedRate = values[4];
		}

		public float detectInterval { get; private set; }
		public float detectRate { get; private set; }
		public float detectDistance { get; private set; }
		public float retreatDistance { get; private set; }
		public float retreatSpeedRate { get; private set; }
	} // end of class RetreatInfo
}
