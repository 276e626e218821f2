/*
 * The same tag names and values 1 to 7 as the UTNotifications JSONBinaryTag, in another namespace.
 */
using UnityEngine;
 
namespace com.adjust.sdk
{
    public enum JSONBinaryTag
	{
		Array         = 1,
		Class         = 2,
		Value         = 3,
		IntValue      = 4,
		DoubleValue   = 5,
		BoolValue     = 6,
		FloatValue    = 7,
    }//end JSONBinaryTag
}
