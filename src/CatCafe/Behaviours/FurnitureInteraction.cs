using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// The spot on a piece of furniture where one cat or customer sits, sleeps, scratches or
    /// plays. It is a child of the furniture, so it moves and goes away with it; whoever takes the
    /// spot marks it Occupied.
    /// </summary>
    public class FurnitureInteraction : MonoBehaviour
    {
        public bool Occupied;
        public FurnitureInteractionType InteractionType;
        public FurnitureBehaviour FurnitureBehaviour;

        /// <summary>
        /// The mode a cat takes at a spot of this type: asleep on sleeping spots, busy on scratch
        /// posts and toys, idle elsewhere.
        /// </summary>
        public AnimationMode GetCatAnimationFromInteractionType(FurnitureInteractionType interactionType)
        {
            switch (interactionType)
            {
                case FurnitureInteractionType.Sleeping:
                case FurnitureInteractionType.CatSleep_Backing:
                    return AnimationMode.Sleeping;
                case FurnitureInteractionType.CatScratch:
                case FurnitureInteractionType.CatInteract:
                    return AnimationMode.Interacting;
                default:
                    return AnimationMode.Idle;
            }
        }

        public class Factory : Zenject.Factory<FurnitureInteraction>
        {
            /// <summary>
            /// The spot takes the furniture's interaction type and sits at the furniture's
            /// interaction point offset; the furniture instance must already have its behaviour.
            /// </summary>
            public FurnitureInteraction Create(FurnitureInstance furnitureInstance)
            {
                FurnitureItemData furnitureData = (FurnitureItemData)furnitureInstance.Data;

                FurnitureInteraction interaction = base.Create();
                interaction.FurnitureBehaviour = (FurnitureBehaviour)furnitureInstance.Behaviour;
                interaction.InteractionType = furnitureData.InteractionTag;
                interaction.transform.SetParent(interaction.FurnitureBehaviour.transform, false);
                interaction.transform.localPosition = new Vector2(furnitureData.InteractionPointOffsetX, furnitureData.InteractionPointOffsetY);

                return interaction;
            }
        }
    }
}
