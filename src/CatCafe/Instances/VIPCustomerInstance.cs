/*
 * Serializable customer record for a VIP guest. It adds counts of unlocked paragraphs and revealed
 * fields, the unlocked traits, and a first-session flag.
 */
using CatCafe.Data;
using System;
using CatCafe.Enums;


namespace CatCafe.Instances
{
    [Serializable]
    public class VIPCustomerInstance : CustomerInstance
    {
        public int NoParagraphsUnlocked;

        public int NoFieldsRevealed;

        public CatTrait[] UnlockedTraits = new CatTrait[0];

        public bool HasDoneFirstSession;

        public VIPCustomerInstance() : base()
        {
            DesiredLevel = 1;
        }

        public VIPCustomerInstance(VIPCustomerData data)
        {
            ItemID = data.ID;
            DesiredLevel = 1;

            NoParagraphsUnlocked = 0;
            MaxWaitTime = TimeSpan.FromMinutes(30d);

            // Marked as generated, so CustomerAnimator reapplies stored parts instead of rolling a
            // random look.
            HasRandomInstanceGenerated = true;
        }
    }
}
