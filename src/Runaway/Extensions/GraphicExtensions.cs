using UnityEngine.UI;

namespace Runaway.Extensions
{
    public static class GraphicExtensions
    {
        /// <summary>
        /// Sets only the alpha of the graphic's colour.
        /// </summary>
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            UnityEngine.Color colour = graphic.color;
            colour.a = alpha;
            graphic.color = colour;
        }
    }
}
