/// <summary>
/// The state sent to a menu's components with the "OnState" message: 1 while the menu is shown,
/// 0 once it is hidden.
/// </summary>
public enum UIState
{
	FADE_OUT = 0,
	FADE_IN = 1,
}
