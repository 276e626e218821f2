/*
 * Names a delivery and its DeliveryType; the one-argument constructor defaults the type to Normal.
 */
using System;
using CatCafe.Enums;
using CatCafe.Instances;

namespace CatCafe.Events
{
	public class DeliveryEventArgs : EventArgs
	{
		public DeliveryEventArgs(DeliveryInstance deliveryInstance)
		{
			DeliveryInstance = deliveryInstance;
			DeliveryType = DeliveryType.Normal;
		}

		public DeliveryEventArgs(DeliveryInstance deliveryInstance, DeliveryType deliveryType)
		{
			DeliveryInstance = deliveryInstance;
			DeliveryType = deliveryType;
		}
		
		/// <summary>
		/// Private setters keep both values fixed after construction.
		/// </summary>
		public DeliveryInstance DeliveryInstance { get; private set; }

		public DeliveryType DeliveryType { get; private set; }
	}
}
