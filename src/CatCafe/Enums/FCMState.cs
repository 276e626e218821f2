/*
 * Three membership states numbered 0 to 2, with Member as the zero default.
 */
namespace CatCafe.Enums {
	public enum FCMState {
		Member,
		NonMember,
		AwaitingRenewal
	}
}
