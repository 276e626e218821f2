// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on Transform, RectTransform and SpriteRenderer, and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random _shakeRandom = new System.Random(1);

        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return DOTween.Create(target, duration, () =>
            {
                Vector3 start = get();
                return p => set(start + (end - start) * p);
            });
        }

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return DOTween.Create(target, duration, () =>
            {
                float start = get();
                return p => set(start + (end - start) * p);
            });
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        static float Snap(float f, bool snapping)
        {
            return snapping ? (float)Math.Round(f) : f;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration);
        }

        /// <summary>Moves by an offset, adding only its own change each update, so it blends with other moves.</summary>
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return DOTween.Create(target, duration, () =>
            {
                Vector3 applied = Vector3.zero;
                return p =>
                {
                    Vector3 now = byValue * p;
                    target.position += now - applied;
                    applied = now;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        /// <summary>Fast: to the given euler angles the short way round; LocalAxisAdd: turns by them about the local axes.</summary>
        static Tweener Rotation(Transform target, Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode)
        {
            return DOTween.Create(target, duration, () =>
            {
                Quaternion startRotation = get();
                if (mode == RotateMode.LocalAxisAdd)
                {
                    return p => set(startRotation * Quaternion.Euler(endValue * p));
                }
                Vector3 start = startRotation.eulerAngles;
                Vector3 change = new Vector3(ShortWay(endValue.x - start.x), ShortWay(endValue.y - start.y), ShortWay(endValue.z - start.z));
                return p => set(Quaternion.Euler(start + change * p));
            });
        }

        static float ShortWay(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f)
            {
                return degrees - 360f;
            }
            return degrees < -180f ? degrees + 360f : degrees;
        }

        /// <summary>Swings the local rotation towards the punch and back, <paramref name="vibrato"/> half-swings fading out; back-swings scaled by elasticity.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return DOTween.Create(target, duration, () =>
            {
                Vector3 start = target.localEulerAngles;
                return p =>
                {
                    float swing = (float)Math.Sin(p * vibrato * Math.PI) * (1f - p);
                    target.localRotation = Quaternion.Euler(start + punch * (swing < 0f ? swing * elasticity : swing));
                };
            });
        }

        /// <summary>Shakes the local position by random offsets up to <paramref name="strength"/>, fading out, and ends where it began.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength)
        {
            return DOTween.Create(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return p =>
                {
                    float amount = strength * (1f - Mathf.Clamp01(p));
                    // A fresh random offset is picked on every update, with x and y each within
                    // ±amount and z left at 0. The shake's speed therefore follows the frame rate,
                    // and the fixed seed of _shakeRandom makes the same offsets repeat from run to
                    // run. DOTween instead moves through a set number of shake points given by its
                    // vibrato argument, which this overload lacks. At p = 1 the amount is 0, so
                    // the tween ends at the start position.
                    Vector3 offset = new Vector3((float)(_shakeRandom.NextDouble() * 2 - 1), (float)(_shakeRandom.NextDouble() * 2 - 1), 0f);
                    target.localPosition = start + offset * amount;
                };
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(Snap(x, snapping), target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Snap(y, snapping)), endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Vector(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        internal static Color WithAlpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }

        internal static Tweener ColorTween(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            return DOTween.Create(target, duration, () =>
            {
                Color s = get();
                return p => set(new Color(s.r + (end.r - s.r) * p, s.g + (end.g - s.g) * p, s.b + (end.b - s.b) * p, s.a + (end.a - s.a) * p));
            });
        }

        /// <summary>Kills the tweens started on this component (DOMove on a transform, DOFade on an image...).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
