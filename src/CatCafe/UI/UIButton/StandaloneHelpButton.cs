#if UNITY_ANDROID

using Helpshift;
using UnityEngine;

namespace CatCafe.UI.UIButton
{
    public class StandaloneHelpButton : MonoBehaviour 
    {
        const string _faqUrl = "https://support.example/a/faq";
        HelpshiftSdk _help;

        public void OpenFAQ()
        {
            Debug.LogWarning("Cannot open Helpshift native FAQ on Android yet, opening in browser instead");
            Application.OpenURL(_faqUrl);
        }

        public void SetHidden(bool hidden)
        {
            gameObject.SetActive(!hidden);
        }
    }
}

#endif
