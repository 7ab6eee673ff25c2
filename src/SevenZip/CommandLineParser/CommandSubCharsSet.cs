/*
 * Builds from a CommandForm, reusing its identifier as Chars and its post-string flag as
 * EmptyAllowed.
 */
namespace SevenZip.CommandLineParser
{
	internal class CommandSubCharsSet
	{
		internal CommandSubCharsSet(CommandForm commandForm)
		{
			this.Chars = commandForm.IDString;
			this.EmptyAllowed = commandForm.PostStringMode;
		}

		public string Chars = "";

		public bool EmptyAllowed;
	}
}
