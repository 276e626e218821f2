/*
 * Builds one entry of a news list from plain fields. The nested factory creates the item, then
 * Setup fills the title, date, body and optional link button and parents the item, and
 * CheckLanguageSpecifics adjusts best fit and fonts for the current language. Child UI references
 * are found by name in Awake, so they must exist before Setup writes to them. When an image
 * address is given, the picture is downloaded in a coroutine and faded in. ImageURL keeps the
 * address for a later StartLoadingStoryImage call, and LoadedNewsImage turns true only after a
 * successful download.
 */
using UnityEngine;
using UnityEngine.UI;

using Zenject;
using DG.Tweening;

using CatCafe.UI.UIButton;
using CatCafe.Managers;
using Runaway.Extensions;

namespace CatCafe.Hub
{
    public class NewsItem : MonoBehaviour
    {
        //Variable References
        private Text _titleText;
        private Text _dateText;
        private Image _storyImage;
        private Text _bodyText;

        private CustomButton _customButton;
        private Text _buttonText;

        //Other Variables
        private string _buttonURL;


        public string ImageURL;
        public bool LoadedNewsImage = false;


        public class Factory : Factory<NewsItem>
        {
            LocalizationManager _localizationManager;

            [Inject]
            private void Intialize(LocalizationManager localizationManager)
            {
                _localizationManager = localizationManager;
            }

            public NewsItem Create(string title, System.DateTime date, string image, string body, string buttonText,
                                          string buttonURL, bool buttonIsActive, Transform parentTransform = null)
            {
                var _newsItem = Create();
                _newsItem.Setup(title, date, image, body, buttonText, buttonURL, buttonIsActive, parentTransform);
                // Language adjustments use the factory's injected LocalizationManager, because the
                // item itself holds no reference to it.
                _newsItem.CheckLanguageSpecifics(_localizationManager);
                return _newsItem;
            }
        }


        //Functions
        private void Awake()
        {
            GetReferences();
        }

        private void GetReferences()
        {
            _titleText = transform.SearchForNamedChild<Text>("StoryTitle");
            _dateText = transform.SearchForNamedChild<Text>("StoryDate");
            _storyImage = transform.SearchForNamedChild<Image>("StoryImage");
            _bodyText = transform.SearchForNamedChild<Text>("StoryBody");
            _customButton = transform.SearchForNamedChild<CustomButton>("Button");
            // The label is searched from the button's own transform, not from the whole item.
            _buttonText = _customButton.transform.SearchForNamedChild<Text>("Text");
        }

        public void Setup(string title, System.DateTime date, string image, string body, string buttonText, string buttonURL, bool buttonIsActive, Transform parentTransform)
        {
            _titleText.text = title;
            _dateText.text = date.ConvertDateTimeToDDMMYY();
            
            ImageURL = image;
            // An empty string hides the picture instead of starting a download; in both cases the
            // address is kept in ImageURL.
            if (image != "")
            {
                StartLoadingStoryImage(image);
            }
            else
            {
                _storyImage.gameObject.SetActive(false);
            }

            _bodyText.text = body;
            _buttonText.text = buttonText;
            
            // When the button is inactive, no click handler is registered and the stored URL keeps
            // its previous value.
            if (buttonIsActive)
            {
                _customButton.gameObject.SetActive(true);
                _buttonURL =buttonURL;
                _customButton.RegisterEvent(HandleButtonClicked);
            }
            else
            {
                _customButton.gameObject.SetActive(false);
            }

            if(parentTransform != null)
            {
                // worldPositionStays is false, so the item keeps its local position, rotation and
                // scale under the new parent instead of being adjusted to hold its world
                // placement.
                transform.SetParent(parentTransform, false);
            }
        }

        public void CheckLanguageSpecifics(LocalizationManager localizationManager)
        {
            // Best fit is switched on or off for the title, body and button label together; the
            // date text keeps its own setting.
            _titleText.resizeTextForBestFit = _bodyText.resizeTextForBestFit = _buttonText.resizeTextForBestFit = !localizationManager.GetShouldDisableBestFit();

            // Fonts change only for a language that maps "Arial Rounded MT Bold" to another font;
            // otherwise the fonts assigned on the prefab stay.
            if (localizationManager.HasSpecialFontForLanguage(localizationManager.Language, "Arial Rounded MT Bold"))
            {
                var fontToLoad = localizationManager.GetSpecialFontForLanguage(localizationManager.Language, "Arial Rounded MT Bold");

                // The name "Arial" is taken from Unity's built-in resources; any other name is
                // loaded from a Resources folder.
                if (fontToLoad == "Arial")
                {
                    _titleText.font = _bodyText.font = _buttonText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
                }
                else
                {
                    _titleText.font = _bodyText.font = _buttonText.font = Resources.Load<Font>(fontToLoad);
                }

                
                
            }
        }

        private void HandleButtonClicked()
        {
            // Opens the URL stored by the last Setup call that had the button active.
            Application.OpenURL(_buttonURL);
        }

        public void StartLoadingStoryImage(string url)
        {
            // A hidden item cannot run the load; a failed or skipped load is retried when the news
            // is shown again.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(LoadStoryImage(url));
            }
        }

        private System.Collections.IEnumerator LoadStoryImage(string url)
        {
            //Set Image to full transparancy, we will lerp to 1.0f when we know we have the image
            _storyImage.DOFade(0.0f, 0.0f);

            

            using (WWW loadedWWW = new WWW(url))
            {
                // Yielding the WWW object suspends the coroutine until the download finishes or
                // fails.
                yield return loadedWWW;

                // On any error the coroutine ends with the image still fully transparent and
                // LoadedNewsImage left false.
                if (!string.IsNullOrEmpty(loadedWWW.error))
                {
                    yield break;
                }

                _storyImage.DOFade(1.0f, 0.5f);

                var texture = loadedWWW.texture;

                // The sprite covers the whole downloaded texture with its pivot in the centre, and
                // preserveAspect keeps it from being stretched to the Image's rect.
                Sprite newSprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                _storyImage.sprite = newSprite;
                _storyImage.preserveAspect = true;

                LoadedNewsImage = true;
               
            }

            yield return 0;
        }
    }
}
