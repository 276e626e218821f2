using UnityEngine;

namespace CatCafe.UI.Minigame
{
    /// <summary>
    /// What a serve-customer minigame's ingredients are dropped on (the drink, glass, bowl,
    /// blender or plate): it starts with the minigame and takes each dropped ingredient's collider.
    /// </summary>
    public interface IServeCustomerDropTarget
    {
        void BeginMinigame();

        void ManageCollision(Collider2D other);
    }
}
