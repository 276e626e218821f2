/*
 * Lets the player brush a cat by dragging across it, and feeds the result to the parent
 * MinigameBrushCat. Nothing happens until BeginMinigame caches the collider and camera, and Update
 * stops once the parent reports GameOver. A press starts patting at most once per 0.2 s cooldown.
 * A release schedules a return to idle 0.3 s later, unless the player is dragging again by then.
 * While the button is held, horizontal movement over the collider adds cleanliness.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CatCafe.UI.Minigame
{
    public class MinigameBrushCatMGCat : MonoBehaviour
    {
        private Camera m_camera;
        private MinigameBrushCat _minigameGroomCat;
        private BoxCollider2D _collider;

        private bool _isDragging;
        private Vector3 _lastLocation;
        private Coroutine _startPattingCoroutine;
        private Coroutine _stopPattingCoroutine;
        private DateTime _nextAvailableStartPatTime;

        /// <summary>
        /// This is how many seconds a release waits before stopping the patting, so a quick lift
        /// and re-press keeps patting going.
        /// </summary>
        private float _patTimeoutBuffer = 0.3f;
        /// <summary>
        /// This is the minimum number of seconds between two StartPatting calls, enforced through
        /// _nextAvailableStartPatTime.
        /// </summary>
        private float _beginPatCooldown = 0.2f;

        private void Awake()
        {
            _minigameGroomCat = GetComponentInParent<MinigameBrushCat>();
        }

        public void BeginMinigame()
        {
            _collider = GetComponent<BoxCollider2D>();

            _collider.transform.position = new Vector3(_collider.transform.position.x, _collider.transform.position.y, 0);

            m_camera = Camera.main;
        }

        private void Update()
        {
            if (_minigameGroomCat.GameOver)
            {
                return;
            }

            if (_collider == null)
            {
                return;
            }

            // The z value is copied from this object so the world point shares the collider's
            // depth, leaving Contains decided by x and y.
            var touch = m_camera.ScreenToWorldPoint(Input.mousePosition);
            touch.z = transform.position.z;

            //Check for input to see if this is a new touch, or end of a drag ONLY

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                _isDragging = true;

                //check if we are recently pressing, only allow brush initiate if not recently setting brush down
                if (_startPattingCoroutine != null)
                {
                    StopCoroutine(_startPattingCoroutine);
                }

                // StartCoroutine runs DelayPat up to its first yield at once, so StartPatting
                // happens in this frame and the cooldown is armed immediately.
                if (DateTime.Now > _nextAvailableStartPatTime)
                {
                    _startPattingCoroutine = StartCoroutine(DelayPat());
                }
            }
            else if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                _isDragging = false;
                if (_stopPattingCoroutine != null)
                {
                    StopCoroutine(_stopPattingCoroutine);
                }
                _stopPattingCoroutine = StartCoroutine(DelayReturnToIdle());
            }

            //Check for Dragging

            if (_isDragging)
            {
                if (_collider.bounds.Contains(touch))
                {
                    // Only horizontal travel since the previous frame counts. For example, moving
                    // 0.1 world units sideways adds 0.5, and a purely vertical stroke adds
                    // nothing.
                    var cleanliness = Mathf.Abs((_lastLocation.x - touch.x) * 5f);
                    _minigameGroomCat.addCleanliness(cleanliness);
                }
            }

            // This updates every frame, held or not, so the first dragged frame measures from
            // where the pointer was in the frame before the press.
            _lastLocation = touch;
        }

        /// <summary>
        /// This restarts on every release. If the player is dragging again when the wait ends,
        /// patting continues.
        /// </summary>
        private IEnumerator DelayReturnToIdle()
        {
            yield return new WaitForSeconds(_patTimeoutBuffer);

            if (!_isDragging)
            {
                _minigameGroomCat.StopPatting();
            }
        }

        private IEnumerator DelayPat()
        {
            if (_isDragging)
            {
                _minigameGroomCat.StartPatting();
            }
            _nextAvailableStartPatTime = DateTime.Now + TimeSpan.FromSeconds(_beginPatCooldown);
            yield return 0;
        }
    }
}
