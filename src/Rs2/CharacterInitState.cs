/*
 * Character state whose only override, getCode, reports CharacterState.Code.init.
 */
namespace Rs2
{
	public class CharacterInitState : CharacterState
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override CharacterState.Code getCode()
		{
			return CharacterState.Code.init;
		}
	}
}
