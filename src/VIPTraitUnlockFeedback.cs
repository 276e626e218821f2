/*
 * Shows a short text popup above a world position. PlayFeedback places and activates the object,
 * then runs a sequence that fades the text in while rising, holds it, fades it out and deactivates
 * the object.
 */
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class VIPTraitUnlockFeedback : MonoBehaviour
{
    private Text        _feedbackText;
    private Outline     _feedbackTextOutline;

    void Awake()
    {
        _feedbackText        = this.transform.SearchForNamedChild<Text>("SuccessText");
        _feedbackTextOutline = _feedbackText.GetComponent<Outline>();
    }

    /*
	 * Play feedback above an interaction
	 */
    public void PlayFeedback(string feedbackText, Vector3 targetPosition)
    {
        // Starts 2.5 units above the target. The rise below aims 0.25 higher, so the text ends
        // 2.75 above it.
        transform.position = targetPosition + new Vector3(0f, 2.5f, 0f);

        gameObject.SetActive(true);

        // Text alpha is zeroed instantly so the fade-in starts from invisible.
        _feedbackText.DOFade(0f, 0);

        string originalText = feedbackText;

        _feedbackText.text = originalText;

        Sequence feedbackSequence = DOTween.Sequence();
        feedbackSequence.AppendCallback(() =>
        {
            _feedbackText.gameObject.SetActive(true);
        });
        feedbackSequence.Append(_feedbackText.DOFade(1f, 0.2f));
        if (_feedbackTextOutline != null)
        {
            feedbackSequence.Join(_feedbackTextOutline.DOFade(1f, 0.2f));
        }
        feedbackSequence.Join(this.transform.DOMoveY(this.transform.position.y + 0.25f, 0.2f));

        // Timeline: a 0.2 s fade-in and rise, a 2 s hold and a 0.4 s fade-out, so the popup lasts
        // about 2.6 s.
        feedbackSequence.AppendInterval(2f);
        feedbackSequence.Append(_feedbackText.DOFade(0f, 0.4f));
        if (_feedbackTextOutline != null)
        {
            feedbackSequence.Join(_feedbackTextOutline.DOFade(0f, 0.4f));
        }
        feedbackSequence.OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    /*
     * Unity methods start here
     */
    void Update()
    {

    }
}
