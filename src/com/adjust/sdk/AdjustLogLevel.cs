/*
 * Log levels with explicit values 1 to 7, so the default of 0 matches no member.
 */
using UnityEngine;
 
namespace com.adjust.sdk
{
	public enum AdjustLogLevel
	{
		Verbose     = 1,
		Debug       = 2,
		Info        = 3,
		Warn        = 4,
		Error       = 5,
		Assert      = 6,
		Suppress    = 7
	}
}
