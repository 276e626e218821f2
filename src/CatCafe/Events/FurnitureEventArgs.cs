/*
 * Event payload for a furniture instance. Its properties can only be set through the constructor.
 */
using CatCafe.Instances;
using System;

namespace CatCafe.Events
{
  public class FurnitureEventArgs : EventArgs
  {
    /// <summary>
    /// By default the furniture is not marked as placed and carries no payment receipt.
    /// </summary>
    public FurnitureEventArgs(
      FurnitureInstance furnitureInstance,
      bool placed = false,
      TransactionReceiptInstance receipt = null)
    {
      this.FurnitureInstance = furnitureInstance;
      this.Placed = placed;
      this.PaymentReceipt = receipt;
    }

    public FurnitureInstance FurnitureInstance { get; private set; }

    public bool Placed { get; private set; }

    public TransactionReceiptInstance PaymentReceipt { get; private set; }
  }
}
