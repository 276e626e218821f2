/*
 * Six values named after countries, numbered 0 to 5, America first.
 */
namespace CatCafe.Enums {
	public enum Ethnicity {
		America,
		Ethiopia,
		Norway,
		India,
		China,
		NewZealand
	}
}
