/*
 * Dialogue kinds with explicit values 0 to 10, so the stored numbers stay fixed even if members
 * are reordered.
 */
namespace CatCafe.Enums
{
    public enum ModalDialogueType
    {
        Notification = 0,
        Error = 1,
        LevelUp = 2,
        CustomerBio = 3, 
        VIPCustomerBio = 4,
        ErrorViewer = 5,
		GoalHelp = 6,
		FirstTimeNotification = 7,
		RatePrompt = 8,
		SnapshotShare = 9,
		PurchaseMoreCurrencyPrompt = 10
    }
}
