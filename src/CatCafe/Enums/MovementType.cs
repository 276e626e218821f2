/*
 * Three movement kinds: Walk 0, Run 1 and Crawl 2.
 */
namespace CatCafe.Enums {
	public enum MovementType {
		Walk,
		Run,
		Crawl
	}
}
