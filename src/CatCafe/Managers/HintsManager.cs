using CatCafe.Animators;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// Hands out the scene's single hint widgets: the soft guidance arrows and the tap and drag
    /// hints under the hints root.
    /// </summary>
    public class HintsManager
    {
        public SoftGuidance SoftGuidance { get; private set; }
        public TapHint TapHint { get; private set; }
        public DragHint DragHint { get; private set; }

        [Inject]
        void Initialise(SoftGuidance softGuidance, TapHint tapHint, DragHint dragHint)
        {
            SoftGuidance = softGuidance;
            TapHint = tapHint;
            DragHint = dragHint;
        }
    }
}
