using System.Collections.Generic;
using Runaway.Extensions;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// The soft guidance arrows on the HUD: one bouncing over whatever in the world wants a tap
    /// (the newest target), and one each for the cat inventory button, the delivery button and
    /// the cat info close button. Each is a SoftGuidanceHint child, kept active and faded in and
    /// out by StartBounce/StartPulse and Stop. Furniture and snapshot mode hide them all; an open
    /// menu hides all but the close guidance.
    /// </summary>
    public class SoftGuidance : HintBase
    {
        private const int TargetGuidance = 0;
        private const int CatInventoryGuidance = 1;
        private const int DeliveryGuidance = 2;
        private const int CloseGuidance = 3;

        private static readonly string[] HintNames = { "TargetGuidance", "CatInventoryGuidance", "DeliveryGuidance", "CloseGuidance" };

        /// <summary>
        /// Canvas offset of the target arrow's bounce, above the target's screen point.
        /// </summary>
        private static readonly Vector3 TargetArrowTop = new Vector3(0f, 60f, 0f);
        private static readonly Vector3 TargetArrowBottom = new Vector3(0f, 30f, 0f);

        private readonly SoftGuidanceHint[] _hints = new SoftGuidanceHint[HintNames.Length];
        private readonly bool[] _requested = new bool[HintNames.Length];
        private readonly bool[] _running = new bool[HintNames.Length];

        private readonly List<Transform> _targets = new List<Transform>();

        private bool _displayed = true;
        private bool _hiddenByMenu;

        private void Awake()
        {
            for (int i = 0; i < HintNames.Length; i++)
            {
                _hints[i] = transform.SearchForNamedChild<SoftGuidanceHint>(HintNames[i]);
            }
            // Guidance shows unless a mode hides it, so leaving furniture or snapshot mode brings
            // it back.
            WantsToShow = true;
        }

        public void SetTargetToGuideTowards(Transform target)
        {
            if (!_targets.Contains(target))
            {
                _targets.Add(target);
            }
            SetRequested(TargetGuidance, true, 0f);
        }

        public void RemoveTargetToGuideTowards(Transform target)
        {
            _targets.Remove(target);
            SetRequested(TargetGuidance, _targets.Count > 0, 0f);
        }

        public void SetCatHintGuidanceActive(bool active, float delay)
        {
            SetRequested(CatInventoryGuidance, active, delay);
        }

        public void SetDeliveryGuidanceActive(bool active, float delay)
        {
            SetRequested(DeliveryGuidance, active, delay);
        }

        public void SetCloseGuidanceActive(bool active, float delay)
        {
            SetRequested(CloseGuidance, active, delay);
        }

        /// <summary>
        /// show is false while a menu is open and true once it closes.
        /// </summary>
        public void HideWhileMenuUp(bool show)
        {
            _hiddenByMenu = !show;
            UpdateAllHints();
        }

        protected override void SetDisplayWidget(bool active)
        {
            _displayed = active;
            UpdateAllHints();
        }

        private void LateUpdate()
        {
            // Targets can be destroyed without being removed (a customer leaving mid-wait).
            if (_targets.RemoveAll(target => target == null) > 0)
            {
                SetRequested(TargetGuidance, _targets.Count > 0, 0f);
            }

            if (_running[TargetGuidance])
            {
                PlaceTargetArrow(_targets[_targets.Count - 1]);
            }
        }

        /// <summary>
        /// Moves the arrow's bounce above the target's point on screen; the running bounce picks
        /// the new ends up on its next move.
        /// </summary>
        private void PlaceTargetArrow(Transform target)
        {
            SoftGuidanceHint arrow = _hints[TargetGuidance];
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(target.position);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(arrow.transform.parent as RectTransform, screenPoint, null, out localPoint);
            arrow._startPosition = (Vector3)localPoint + TargetArrowTop;
            arrow._endPosition = (Vector3)localPoint + TargetArrowBottom;
        }

        private void SetRequested(int hint, bool active, float delay)
        {
            _requested[hint] = active;
            UpdateHint(hint, delay);
        }

        private void UpdateAllHints()
        {
            for (int i = 0; i < _hints.Length; i++)
            {
                UpdateHint(i, 0f);
            }
        }

        /// <summary>
        /// A hint that is already showing keeps its bounce; only a change starts or stops it, so
        /// Stop never reaches a hint that was not started.
        /// </summary>
        private void UpdateHint(int hint, float delay)
        {
            bool show = _requested[hint] && _displayed && (hint == CloseGuidance || !_hiddenByMenu);
            if (show == _running[hint])
            {
                return;
            }
            _running[hint] = show;

            SoftGuidanceHint softGuidanceHint = _hints[hint];
            if (!show)
            {
                softGuidanceHint.Stop();
            }
            else if (softGuidanceHint.IsCircleGuidance)
            {
                softGuidanceHint.StartPulse(delay);
            }
            else
            {
                softGuidanceHint.StartBounce(delay);
            }
        }
    }
}
