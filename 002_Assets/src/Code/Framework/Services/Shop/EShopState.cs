/// <summary>
/// The states of the Shop. NotReady is the older name of Dormant: a shop not yet initialized.
/// </summary>
public enum EShopState
{
	Dormant,
	/// <summary>
	/// Same value as Dormant: the two compare equal, and a switch cannot list both.
	/// </summary>
	NotReady = Dormant,
	Initializing,
	ReadyToUse,
	RetrievingProductData,
	PurchasingConsumable,
	PurchasingNonConsumable,
	RestoringTransactions,
	Closing
}
