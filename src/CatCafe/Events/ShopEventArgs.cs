using System;
using System.Collections.Generic;
using CatCafe.Instances;

namespace CatCafe.Events
{
	/// <summary>
	/// Allow's the shop packs to pass in unique pack ID or shop pack instances
	/// Note: Can only use one at a time currently
	/// </summary>
	public class ShopEventArgs : EventArgs
	{
		/// <summary>
		/// Only one of PackID and PackInstance is ever set, depending on the constructor, so
		/// handlers must check which one is null.
		/// </summary>
		public ShopEventArgs(String ID, TransactionReceiptInstance paymentReceipt = null, IList<TransactionReceiptInstance> acquiredItemsReceipts = null)
		{
			PackID = ID;
			PaymentReceipt = paymentReceipt;
			AcquiredItemsReceipts = acquiredItemsReceipts;
		}

		/// <summary>
		/// PackID stays null when an instance is passed.
		/// </summary>
		public ShopEventArgs(ShopItemInstance instance, TransactionReceiptInstance paymentReceipt = null, IList<TransactionReceiptInstance> acquiredItemsReceipts = null)
		{
			PackInstance = instance;
			PaymentReceipt = paymentReceipt;
			AcquiredItemsReceipts = acquiredItemsReceipts;
		}

		public String PackID
		{
			get;
			private set;
		}

		public ShopItemInstance PackInstance
		{
			get;
			private set;
		}

		/// <summary>
		/// If PackType was Hardcurrency, this will never be null
		/// </summary>
		/// <value>The receipt.</value>
		public TransactionReceiptInstance PaymentReceipt
		{
			get;
			private set;
		}

		public IList<TransactionReceiptInstance> AcquiredItemsReceipts
		{
			get;
			private set;
		}

	}
}
