/*
 * Five game titles numbered 0 to 4, with CatCafe at 3.
 */
namespace CatCafe.Enums {
	public enum RunawayGame {
		Flutter,
		Starlight,
		Splash,
		CatCafe,
		FlutterVR
	}
}
