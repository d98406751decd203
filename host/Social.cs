// What the gift manager's inspector holds (replaces its prefab data): the localization keys of the send-gift error popup.
namespace Host
{
	public static class Social
	{
		public static void Configure(UnityEngine.GameObject giftManager)
		{
			GiftManager gifts = giftManager.GetComponent<GiftManager>();
			gifts.sendGiftErrorTitle = new LocalizationKey("GIFT_SEND_ERROR_TITLE");
			gifts.sendGiftErrorMsg = new LocalizationKey("GIFT_SEND_ERROR_MSG");
			gifts.sendGiftAccountErrorMsg = new LocalizationKey("GIFT_SEND_ACCOUNT_ERROR_MSG");
		}
	}
}
