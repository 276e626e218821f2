/*
 * Animates a guidance hint image in one of two ways. Bounce fades it in and moves it back and
 * forth between two local positions. Pulse repeatedly shrinks it from double size while fading it
 * in and out. Start caches the image and its size and applies the iPhone X offsets. Each start or
 * stop call ends this component's running coroutines, and _pulseRoutine marks a pulse as active.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using CatCafe.Managers;

public class SoftGuidanceHint : MonoBehaviour
{
	[HideInInspector]
	public Vector3 _startPosition = new Vector3(0.0f, -420f, 0.0f);
	[HideInInspector]
	public Vector3 _endPosition = new Vector3(0.0f, -450f, 0.0f);

        public Vector2 iphoneXArrowBump = new Vector2(-20, 0);
        public Vector2 iPhoneXCircleBump = Vector2.zero;
	
        private UnityEngine.UI.Image _mainImage;

        public bool IsCircleGuidance = false;

	private DeviceManager _deviceManager;

	private Vector2 _startDimensions;

        private Coroutine _pulseRoutine;

	[Zenject.Inject]
	public void Initialise(DeviceManager deviceManager)
	{
                _deviceManager = deviceManager;
	}

	// Use this for initialization
	void Start()
	{
        _mainImage = GetComponent<UnityEngine.UI.Image>();
	_startDimensions = GetComponent<RectTransform>().sizeDelta;

        // This relies on Initialise having supplied _deviceManager. Circle hints shift their
        // anchored position, while arrow hints shift both bounce endpoints and snap to the new
        // start.
        if (_deviceManager.IsiPhoneX)
        {
	        if (IsCircleGuidance)
		{
                        _mainImage.rectTransform.anchoredPosition += iPhoneXCircleBump;
		}
		else
		{
			_endPosition += (Vector3)iphoneXArrowBump;
			_startPosition += (Vector3)iphoneXArrowBump;
        		transform.localPosition = _startPosition;
		}
        }
	}

	public void StartBounce(float delay = 0.0f)
	{
                // Only an active object starts the bounce; an inactive hint ignores the call
                // instead of trying to start a coroutine.
                if (gameObject.activeSelf)
                {
                        StopAllCoroutines();
                        StartCoroutine(Bounce(delay));
                }
	}

	public void StartPulse(float delay = 0.0f)
	{
                // A running pulse is left as it is rather than restarted; Stop clears the marker
                // so that a pulse can start again.
                if (_pulseRoutine != null)
                {
                        // already running pulse
                        return;
                }

                StopAllCoroutines();
                _pulseRoutine = StartCoroutine(Pulse(delay));
	}

	public void Stop()
	{
                StopAllCoroutines();
                _pulseRoutine = null;

                // DOKill ends tweens that target the image, such as fades, before the 0.1-second
                // fade-out begins.
                _mainImage.DOKill();

                _mainImage.DOFade(0.0f, 0.1f);

	}

	IEnumerator Bounce(float delay)
	{
		if (delay > 0.0f)
		{
        		yield return new WaitForSeconds(delay);
		}

		yield return null;

		_mainImage.DOFade(1.0f, 0.1f);

		while (true)
                {
                        // Each cycle makes two bounces of 0.2 seconds per leg and then pauses for
                        // 1 second, so one cycle lasts 1.8 seconds.
                        yield return transform.DOLocalMove(_endPosition, 0.2f).WaitForCompletion();
                        yield return transform.DOLocalMove(_startPosition, 0.2f).WaitForCompletion();

                        yield return transform.DOLocalMove(_endPosition, 0.2f).WaitForCompletion();
                        yield return transform.DOLocalMove(_startPosition, 0.2f).WaitForCompletion();

                        yield return new WaitForSeconds(1.0f);
                }
	}

	IEnumerator Pulse(float delay)
	{
                if (delay > 0.0f)
                {
                        yield return new WaitForSeconds(delay);
                }

                yield return null;

                float lowFade = 0.0f;
                float highFade = 1.0f;

                float inTime = 0.4f;
                float outTime = 0.2f;

                // The image starts invisible and grows to double size over 0.1 seconds; for
                // example, 100x50 becomes 200x100.
                _mainImage.DOFade(lowFade, 0.0f);
                Vector2 largeDimensions = new Vector2(_startDimensions.x*2, _startDimensions.y*2);
                _mainImage.rectTransform.DOSizeDelta(largeDimensions, 0.100f);

		while (true)
		{
			// Each pulse snaps to double size and shrinks back over 0.4 seconds while fading in,
			// then fades out over 0.2 seconds. Two pulses plus the 0.5-second wait make a
			// 1.7-second cycle.
			_mainImage.rectTransform.DOSizeDelta(largeDimensions, 0.0f);
			_mainImage.DOFade(highFade, inTime);
                        yield return _mainImage.rectTransform.DOSizeDelta(_startDimensions, inTime).WaitForCompletion();

                        yield return _mainImage.DOFade(lowFade, outTime).WaitForCompletion();

			_mainImage.rectTransform.DOSizeDelta(largeDimensions, 0.0f);
			_mainImage.DOFade(highFade, inTime);
                        yield return _mainImage.rectTransform.DOSizeDelta(_startDimensions, inTime).WaitForCompletion(); 

                        yield return _mainImage.DOFade(lowFade, outTime).WaitForCompletion();

                        yield return new WaitForSeconds(0.5f);
                }
        }
}
