/*
 * Writes a currency transaction to JSON with JsonUtility and reads it back, checking that its
 * time, signed delta and currency survive the round trip.
 */
using System;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Saved records: what the game writes through JsonUtility comes back when it is read.</summary>
    public class SaveDataTests
    {
        [Fact]
        public void SavedTransactionKeepsItsTimeAndDelta()
        {
            DateTime when = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            TransactionInstance spend = new TransactionInstance(Currency.HC, -50, when);

            // JsonUtility does not write a DateTime by itself, so the time comes back only if the
            // record keeps it in a form JsonUtility can write.
            TransactionInstance loaded = JsonUtility.FromJson<TransactionInstance>(JsonUtility.ToJson(spend));

            Assert.Equal(when, loaded.TransactionTime);
            // A negative delta marks a spend, so the sign must survive too.
            Assert.Equal(-50, loaded.Delta);
            Assert.Equal(Currency.HC, loaded.Currency);
        }
    }
}
