/// <summary>
/// Hardware key codes, as read with message_reciver_h.getKeyState.
/// </summary>
public class KeyAction
{
	public enum REWARDKEYS
	{
		/// <summary>
		/// The device's back key (message_reciver_h.KEYCODE_BACK).
		/// </summary>
		ENTER_KEY = message_reciver_h.KEYCODE_BACK,
	}
}
