/*
 * Error with a code and description kept in protected fields that subclasses set and getters
 * expose.
 */
using System.Runtime.CompilerServices;

public class ISN_Error
{

	protected int _Code;
	protected string _Description;



		
	public int Code {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get { return _Code; }
	}



	public string Description {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get { return _Description; }
	}






}
