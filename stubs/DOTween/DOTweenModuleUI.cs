// Stand-in for DOTween's UI module (DG.Tweening): DOFade/DOColor on uGUI graphics and outlines, DOFillAmount on images.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, a => target.color = ShortcutExtensions.WithAlpha(target.color, a), endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Outline target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.effectColor.a, a => target.effectColor = ShortcutExtensions.WithAlpha(target.effectColor, a), endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration);
        }
    }
}
