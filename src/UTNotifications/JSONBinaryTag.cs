/*
 * Binary JSON tags with explicit values 1 to 7, so no member is 0.
 */
namespace UTNotifications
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
