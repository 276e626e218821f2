/*
 * Marks a delivery position by its slot number. Its Zenject factory builds the object and then
 * stores the given number.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Delivery
{
    public class DeliverySlotPlaceHolder: MonoBehaviour
    {
        /// <summary>
        /// Position number passed to Factory.Create. It is assigned after base.Create returns.
        /// </summary>
        public int slot;

        public class Factory : Factory<DeliverySlotPlaceHolder>
        {
            public DeliverySlotPlaceHolder Create(int slot)
            {
                DeliverySlotPlaceHolder placeholder = base.Create();

                placeholder.slot = slot;

                return placeholder;
            }
        }
    }
}
