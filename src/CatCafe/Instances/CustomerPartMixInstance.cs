/*
 * A slot name and attachment key with an optional sprite. The spine-unity attributes let the
 * inspector offer Spine slots and attachments for picking.
 */
using System;
using Spine.Unity;
using UnityEngine;

namespace CatCafe.Instances
{
    [Serializable]
    public class CustomerPartMixInstance
    {
        public Sprite sprite;
        [SpineSlot]
        public string slot;
        [SpineAttachment()]
        public string key;

        /// <summary>
        /// Leaves sprite null until SetSprite is called.
        /// </summary>
        public CustomerPartMixInstance(string slot, string key)
        {
            this.slot = slot;
            this.key = key;
            this.sprite = null;
        }

        public CustomerPartMixInstance(string slot, string key, Sprite sprite)
        {
            this.slot = slot;
            this.key = key;
            this.sprite = sprite;
        }

        public void SetSprite(Sprite sp)
        {
            this.sprite = sp;
        }
    }
}
