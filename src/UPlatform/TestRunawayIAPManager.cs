/*
 * Simulates a store for testing: after InitialisePurchasing collects the storefront's SKUs, each
 * purchase waits Delay seconds and then reports completion or a failure chosen by keywords in the
 * SKU text. Purchase outcomes are driven by how test products are named, with no real store
 * involved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UPlatform
{
    public class TestRunawayIAPManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds waited before each simulated purchase result, set per component.
        /// </summary>
        public float Delay = 1.0f;

        private bool isInited;
        private IRunawayStorefront storeFront;
        private List<string> skus;

        void Start()
        {
        }

        /// <summary>
        /// Must run before getLocalisedPriceString, which reads skus. The consumable list returned
        /// by the storefront is extended with the non-consumable and subscription SKUs.
        /// </summary>
        public void InitialisePurchasing(IRunawayStorefront sf)
        {
            storeFront = sf;
            isInited = true;
            skus = sf.GetConsumableSkus();
            skus.AddRange(sf.GetNonConsumableSkus());
            skus.AddRange(sf.GetSubscriptionSkus());
        }

        public void PurchaseProduct(string sku)
        {
            StartCoroutine(DoDelayedPurchase(sku));
        }

        /// <summary>
        /// Every known SKU gets the same fixed price text; an unknown one throws.
        /// </summary>
        public string getLocalisedPriceString(string sku)
        {
            if(skus.Contains(sku))
            {
                return "$2.99";
            }

            throw new ArgumentOutOfRangeException("sku", "No product with matching sku found. sku: " + sku);
        }

        private IEnumerator DoDelayedPurchase(string sku)
        {
            yield return new WaitForSeconds(Delay);

            // A SKU containing NotInitialised fails as StoreNotInitialised even after
            // initialisation.
            if (IsInitialised() && !sku.Contains("NotInitialised"))
            {
                if (skus.Contains(sku))
                {
                    // The keyword checks run in order, case-sensitively, and the first match wins:
                    // "Pack_Cancelled_Declined" fails as PurchaseCancelled. A known SKU with none
                    // of the keywords completes.
                    if (sku.Contains("NoPurchasing"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchasingUnavailable);
                    }
                    else if (sku.Contains("PreviousPending"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchasePending);
                    }
                    else if (sku.Contains("InvalidReceipt"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.InvalidReceipt);
                    }
                    else if(sku.Contains("Cancelled"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchaseCancelled);
                    }
                    else if (sku.Contains("Declined"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.PurchaseDeclined);
                    }
                    else if (sku.Contains("Duplicate"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.DuplicatePurchase);
                    }
                    else if (sku.Contains("Unknown"))
                    {
                        storeFront.OnPurchaseFailed(sku, IAPErrors.UnknownError);
                    }
                    else
                    {
                        storeFront.OnPurchaseCompleted(sku);
                    }
                }
                else
                {
                    // SKUs the storefront did not list fail as ProductUnavailable.
                    storeFront.OnPurchaseFailed(sku, IAPErrors.ProductUnavailable);
                }
            }
            else
            {
                storeFront.OnPurchaseFailed(sku, IAPErrors.StoreNotInitialised);
            }
        }

        public bool IsInitialised()
        {
            return isInited;
        }
    }
}
