/*
 * An Image-backed draggable treat that can recolour its own Image. The Image is cached in Awake,
 * so SetTreatImageColor works only after Awake has run.
 */
using UnityEngine.UI;
using UnityEngine;
using CatCafe.Behaviours;
using UnityEngine.EventSystems;

namespace CatCafe.UI.Minigame
{
    public class TreatMGDraggableTreat : InteractableBehaviour
    {
        private Image _treatImage;

        public MinigameGiveCatTreat Manager;

        private void Awake()
        {
            _treatImage = GetComponent<Image>();
        }

        public void SetTreatImageColor(Color color)
        {
            _treatImage.color = color;
        }
    }
}
