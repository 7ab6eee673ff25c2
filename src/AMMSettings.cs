using UnityEngine;


public class AMMSettings  {


	/// <summary>
	/// Being const, this value is copied into callers when they compile.
	/// </summary>
	public const string VERSION_NUMBER 				= "1.7";




}
