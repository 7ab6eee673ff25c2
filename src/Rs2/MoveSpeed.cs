namespace Rs2
{
    public struct MoveSpeed
    {
        public float baseSpeed;
        public float rate;

        /// <summary>
        /// Expects "base/rate", as in "5/1.2". Input with no '/' throws on splitArgs[1], and null
        /// args throws. The parse uses the invariant culture's decimal separator, '.'.
        /// </summary>
        public MoveSpeed(string args)
        {
            var splitArgs = args.Split('/');
            baseSpeed = System.Convert.ToSingle (splitArgs[0], System.Globalization.CultureInfo.InvariantCulture);
            rate = System.Convert.ToSingle(splitArgs[1], System.Globalization.CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// Effective speed, for example 5 * 1.2 = 6.
		/// </summary>
		public float speed { get { return this.baseSpeed * this.rate; } }

        /// <summary>
        /// A negative base speed allows rotating but not moving.
        /// </summary>
        public bool canMoveOrRotate()
        {
            return baseSpeed > 0;
        }

        public bool canRotate()
        {
			// True for any nonzero base speed, negative included.
			return baseSpeed > 0 || baseSpeed < 0;
        }

    }
}
