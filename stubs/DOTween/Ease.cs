// Stand-in for DOTween (DG.Tweening): the Ease types the game uses and their curves (Robert Penner's equations).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only part of DOTween's Ease list is here, and there is no Unset member ahead of Linear. So
    /// an Ease stored or cast as a number maps to different members here than in DOTween, where
    /// Unset is 0 and Linear is 1.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InQuart,
        OutQuart,
        InQuint,
        OutQuint,
        InExpo,
        OutExpo,
        InCirc,
        OutCirc,
        OutElastic,
        InBack,
        OutBack,
        OutBounce
    }
}

namespace DG.Tweening.Core.Easing
{
    static class EaseManager
    {
        const float HalfPi = (float)(Math.PI / 2);

        /// <summary>The eased progress for a linear progress t in 0..1 (Back overshoots by <paramref name="overshoot"/>).</summary>
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1f + Pow(t - 1f, 3);
                case Ease.InQuart:
                    return Pow(t, 4);
                case Ease.OutQuart:
                    return 1f - Pow(t - 1f, 4);
                case Ease.InQuint:
                    return Pow(t, 5);
                case Ease.OutQuint:
                    return 1f + Pow(t - 1f, 5);
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * (2 * Math.PI) / 0.3f)) + 1f;
                case Ease.InBack:
                    return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
                case Ease.OutBounce:
                    return Bounce(t);
                default:
                    return t;
            }
        }

        static float Pow(float t, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++)
            {
                r *= t;
            }
            return r;
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
