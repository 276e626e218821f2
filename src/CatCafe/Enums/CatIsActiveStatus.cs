/*
 * Cat status values with explicit numbers: Disabled 0, Active 1, ComingSoon 2.
 */
namespace CatCafe.Enums {
	public enum CatIsActiveStatus {
		Disabled = 0,
		Active = 1,
		ComingSoon = 2
	}
}
