/*
 * The single member, KittenEvent, is 0 and so is also the default.
 */
namespace CatCafe.Enums {
	public enum TimedEventType {
		KittenEvent,
	}
}
