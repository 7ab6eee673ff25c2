/// <summary>
/// Empty class with only a parameterless public constructor and no state.
/// </summary>
public class NS_Predicate {

	public NS_Predicate() { }





};
