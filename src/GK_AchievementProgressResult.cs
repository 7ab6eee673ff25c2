/*
 * Carries an achievement template with the ISN_Result status; info and Achievement both return the
 * same private field.
 */
using System.Runtime.CompilerServices;
 
public class GK_AchievementProgressResult : ISN_Result {

	private GK_AchievementTemplate _tpl;



	public GK_AchievementTemplate info {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get { return _tpl; }
	}


	public GK_AchievementTemplate Achievement {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get { return _tpl; }
	}
}
