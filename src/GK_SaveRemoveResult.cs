/*
 * Result exposing a save name as a read-only string property.
 */
using System.Runtime.CompilerServices;
 
public class GK_SaveRemoveResult : ISN_Result {

	private string _SaveName;


	public string SaveName {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _SaveName;
		}
	}
}
