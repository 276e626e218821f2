/*
 * Event states numbered 0 to 3, with NoEvent as the zero default.
 */
namespace CatCafe.Enums {
	public enum IGEventState {
		NoEvent,
		DefaultEvent,
		DoubleTokenEvent,
		DoubleFishEvent
	}
}
