/*
 * Builds a full-screen canvas that sits at a chosen sorting layer and order and catches input
 * meant for what lies behind it. The factory configures the canvas and flags, and Start applies
 * them by showing the blocking panel and fading the dim overlay in. Kill fades the overlay out and
 * destroys the object after the given duration. StopKillingBlocker can cancel that in time and
 * restore the original tap setting. Taps reach OnBlockerDismissed only while tap-to-close is
 * enabled.
 */
using System.Collections;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.InputBlocking
{
	public class InputBlocker : MonoBehaviour
	{
		public class Factory : Factory<InputBlocker>
		{
			public InputBlocker Create(string sortingLayer, int sortOrder, bool blockAllBehindLayer = true,
				bool fade = false, bool tapToClose = false, OnBlockerDismissedHandler handle = null, bool visible = true)
			{
				InputBlocker inputBlocker = base.Create();
				inputBlocker.BlockerCanvas = inputBlocker.GetComponent<Canvas>();
				inputBlocker.BlockerCanvas.worldCamera = Camera.main;
				inputBlocker.BlockerCanvas.sortingLayerName = sortingLayer;
				inputBlocker.BlockerCanvas.sortingOrder = sortOrder;
				inputBlocker._blockAllBehindLayer = blockAllBehindLayer;
				inputBlocker._fadeStatus = fade;
				inputBlocker._tapToClose = tapToClose;
				// This keeps the requested value, because _tapToClose is switched off during fades
				// and must be restored from here when a kill is cancelled.
				inputBlocker._tapToCloseSetting = tapToClose;
				inputBlocker.OnBlockerDismissed = handle;
				inputBlocker.Visible = visible;

				return inputBlocker;
			}
		}

		public bool Visible;
		private bool _blockAllBehindLayer;
		private bool _fadeStatus;
		private bool _tapToClose;
		private bool _tapToCloseSetting;

		public OnBlockerDismissedHandler OnBlockerDismissed;

		public Canvas BlockerCanvas;
		private GameObject _panel;
		private Image _fade;
		private bool killing;
		private const float visibleOpacity = .6f;
		private float _fadeOutDuration = 0.2f;
		private Coroutine _fadeOut;

		private void Awake()
		{
			_panel = transform.SearchForNamedChild("Panel").gameObject;
			_fade = transform.SearchForNamedChild<Image>("Fade");
		}

		private void Start()
		{
			BlockAllBehind(_blockAllBehindLayer);
			FadePanel(_fadeStatus);
		}

		public void BlockAllBehind(bool blockAllBehindLayer)
		{
			_panel.SetActive(blockAllBehindLayer);
		}

		public void FadePanel(bool fade)
		{
			_fade.gameObject.SetActive(fade);
			
			// Tap-to-close is disabled for 0.2 seconds while the overlay fades in, so the tap that
			// opened the blocker cannot also dismiss it.
			if (_tapToClose)
			{
				_tapToClose = false;
				StartCoroutine(SetTapToTrue());
			}
			else
				StopCoroutine(SetTapToTrue());
			
			// An invisible blocker fades to opacity 0, not 0.6, but its panel still catches input.
			float targetOpacity = Visible ? visibleOpacity : 0f;

			_fade.DOFade(targetOpacity, 0.2f);
		}

		public IEnumerator SetTapToTrue()
		{
			yield return new WaitForSeconds(0.2f);
			_tapToClose = true;
		}

		/// <summary>
		/// Returns true only when a kill was in progress. In that case it stops the pending
		/// destroy, kills the running tween, and runs FadePanel again to bring the overlay back.
		/// </summary>
		public bool StopKillingBlocker()
		{
			if (killing)
			{
				if(_fadeOut != null)
				{
					StopCoroutine(_fadeOut);
					_fadeOut = null;
				}
				
				DOTween.Kill(_fade);
				killing = false;
				_tapToClose = _tapToCloseSetting;
				FadePanel(_fadeStatus);
				return true;
			}

			return false;
		}

		public void Kill(float duration = .2f)
		{
			killing = true;
			_fadeOutDuration = duration;
			// Keeping the coroutine handle lets StopKillingBlocker stop it before Destroy runs.
			_fadeOut = StartCoroutine(FadeOut());
		}

		private IEnumerator FadeOut()
		{
			_fade.DOFade(0f, _fadeOutDuration);
			// Taps are ignored during the fade-out so a dying blocker cannot fire
			// OnBlockerDismissed.
			_tapToClose = false;
			yield return new WaitForSeconds(_fadeOutDuration);
			Destroy(gameObject);
		}

		public void ClosePanelWithTap()
		{
			if (_tapToClose)
			{
				OnBlockerDismissed?.Invoke();
			}
		}
	}
}
