/*
 * Shows a kitten box as open or closed by pointing the renderer at one of two sprite resource
 * paths; each call replaces the previous path.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    public class KittenBoxAnimator : RendererBase
    {
        public void PlayOpenBoxAnimation()
        {
            SetResourcePath(@"Sprites/KittenBox/Kitten_Box_Open");
        }
        
        public void PlayCloseBoxAnimation()
        {
            SetResourcePath(@"Sprites/KittenBox/Kitten_Box_Closed");
        }
    }
}
