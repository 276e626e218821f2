namespace CatCafe.Enums {
	/// <summary>
	/// FCM is at 9. StarterPack is the default.
	/// </summary>
	public enum ShopPackType {
		StarterPack,
		Item,
		Customisation,
		Delivery,
		KittyKash,
		Fish,
		Tokens,
		Other,
		TieredIAP,
		FCM,
		Bundle,
		Timed,
		None,
	}
}
