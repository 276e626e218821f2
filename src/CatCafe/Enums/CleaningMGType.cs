/*
 * Two kinds, Paws 0 and CoffeeSpill 1, so Paws is the default value.
 */
namespace CatCafe.Enums {
	public enum CleaningMGType {
		Paws,
		CoffeeSpill
	}
}
