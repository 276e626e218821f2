/*
 * Five push notification kinds numbered 0 to 4, with DELIVERY first.
 */
using UnityEngine;

namespace CatCafe.Enums
{
	public enum PushNotificationType
	{
		DELIVERY,
		FREEDELIVERY,
		ALLCUSTOMERS,
		ONEDAY,
		ONEWEEK
	}
}
