/*
 * Serializable state of a furniture item: a purchase-preview flag, a placed flag, and the position
 * it had before being dragged. When saved, an unplaced piece writes its pre-drag position over its
 * current one, so it loads where it was before the drag.
 */
using UnityEngine;
using System;
using CatCafe.Data;
using CatCafe.Animators;

namespace CatCafe.Instances
{
    [Serializable]
    public class FurnitureInstance : ItemInstance
    {
        public bool IsPurchasePreview;
        public bool IsPlaced;

        public float preDraggingPositionX;
        public float preDraggingPositionY;

        public bool HasPreDragPosition; 
        
        #region Constructors

        public FurnitureInstance() : base() { }

        public FurnitureInstance (FurnitureItemData furnitureItemData) : base (furnitureItemData)
        {

        }

        #endregion

        #region Serialization and Deserialization

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
            
            // This branch reads the pre-drag fields whether or not HasPreDragPosition is set. Both
            // fields start at 0.
            if(!IsPlaced)
            {
                PositionX = preDraggingPositionX;
                PositionY = preDraggingPositionY;
            }
        }

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
        }
        #endregion
    }
}
