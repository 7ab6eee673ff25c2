/// <summary>
/// FRIENDS is 0 and therefore the default, even though GLOBAL is listed first.
/// </summary>
public enum UM_CollectionType
{
	GLOBAL = 1,
	FRIENDS = 0
}
