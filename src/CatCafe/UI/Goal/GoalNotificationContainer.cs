/*
 * Shows a goal progress popup that slides on screen, animates its fill bar from the old progress
 * to the new progress, waits one second, then slides away and hides itself. SetGoalInstance must
 * be called before TriggerAnimation, because TriggerAnimation and FullAnimation read the stored
 * goal without a null check. The goal's RewardShown flag is set here once the bar reaches full,
 * and AnimateIn then skips the slide-in for that goal.
 */
using System.Collections;
using CatCafe.Instances;
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Goal
{
	public class GoalNotificationContainer : UIBehaviour
	{
		private Transform _barHolder;
		private Image _fillBar;
		private Image _fullBar;
		private AudioManager _audioManager;
		private GoalInstance _goalInstance;

		public float AnimationSpeed = 5f;

		public float OnScreenPosition = 175;
		public float OffScreenPosition = -175;

		#region Initialisation
		[Inject]
		public void Initialise(AudioManager audioManager)
		{
			_audioManager = audioManager;
		}

		void Start()
		{
			FindAllReferences();
		}

		public void FindAllReferences()
		{
			_barHolder = transform.SearchForNamedChild("BarHolder");
			_fillBar = _barHolder.SearchForNamedChild<Image>("Fill");
			_fullBar = _barHolder.SearchForNamedChild<Image>("Full");
		}
		#endregion

		public override void ShowMenu()
		{
			base.ShowMenu();
			// References are looked up again here because ShowMenu can run before Start.
			FindAllReferences();
			StopAllCoroutines ();
			StartCoroutine(AnimateIn());
		}

		public void SetGoalInstance(GoalInstance goalInstance)
		{
			_goalInstance = goalInstance;
		}

		public void TriggerAnimation(float fillAmount, float oldFillAmount)
		{
			// Solo goals, and goals whose reward has already been given, get no popup.
			if (!_goalInstance.SoloGoal && !_goalInstance.RewardGiven)
			{
				ShowMenu();
				// ShowMenu has just started its own AnimateIn coroutine, so it is stopped here to
				// keep it from running alongside the AnimateIn that FullAnimation starts.
				StopAllCoroutines();
				StartCoroutine(FullAnimation(fillAmount, oldFillAmount));	
			}
		}

		IEnumerator FullAnimation(float fillAmount, float oldFillAmount)
		{
            _fillBar.fillAmount = 0;

			// The bar starts from the old fill only while progress is within the target. For
			// example, with Amount 10 and currentAmount 12 it starts from 0.
			if (_goalInstance.currentAmount <= _goalInstance.Amount)
			{
                _fillBar.fillAmount = oldFillAmount;
            }

			_fullBar.fillAmount = 0;

			yield return AnimateIn();
			yield return AnimateBar(fillAmount);
			yield return new WaitForSeconds(1f);
			yield return AnimateOut();
		}

		public IEnumerator AnimateIn()
		{
			if (_goalInstance != null && !_goalInstance.RewardGiven && !_goalInstance.RewardShown)
			{
				_audioManager.PlaySFX (AudioEvent.SlideInLong);
				transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutBack);
				transform.DOLocalMove(new Vector2(transform.localPosition.x, OnScreenPosition), .5f).SetEase(Ease.OutBack);
				yield return new WaitForSeconds(0.5f);
			}
			yield return 0;
		}

		IEnumerator AnimateBar(float fillAmount)
		{
			// Any value of 1 or more fills the bar to exactly 1 and turns on the full overlay.
			if (fillAmount >= 1)
			{
				yield return _fillBar.DOFillAmount(1, .5f).WaitForCompletion();
				_goalInstance.RewardShown = true;

                _fullBar.fillAmount = 1;
            }
			else
			{
				yield return _fillBar.DOFillAmount(fillAmount, .5f).WaitForCompletion();
                _fullBar.fillAmount = 0;
            }
		}

		public IEnumerator AnimateOut()
		{
			_audioManager.PlaySFX (AudioEvent.SlideOutLong);

			transform.DOScale(Vector3.zero, .5f).SetEase(Ease.InBack);
			transform.DOLocalMove(new Vector2(transform.localPosition.x, OffScreenPosition), .5f).SetEase(Ease.InBack);
			yield return new WaitForSeconds(0.5f);
			HideMenu();
		}
	}
}
