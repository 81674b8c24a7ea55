/// <summary>
/// How NavigationManager brings the destination screen in: at once, or sliding in from a side.
/// </summary>
public enum ETransitionType
{
	None,
	FromTop,
	FromBottom,
	FromLeft,
	FromRight
}
