/*
 * Finds the child renderer named LockRenderer in Awake, then forwards label text and visibility to
 * it, so neither call works before Awake has run.
 */
using CatCafe.Animators;
using UnityEngine;
using UnityEngine.UI;
using Runaway.Extensions;
using DG.Tweening;

namespace CatCafe.Behaviours
{

    public class ExpansionLockBehaviour : MonoBehaviour
    {
        ExpansionLockRenderer _elr;

        void Awake()
        {
            _elr = transform.SearchForNamedChild<ExpansionLockRenderer>("LockRenderer");
        }

        public void UpdateLabel(string label)
        {
            _elr.SetLabel(label);
        }

        public void SetVisible(bool show)
        {
            _elr.SetVisible(show);
        }
    }

}
