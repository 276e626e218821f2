using UnityEngine;

namespace CatCafe.Audio
{
    /// <summary>
    /// Empty component kept for scene and prefab references.
    /// </summary>
    public class GameAudioToggle_FMOD : MonoBehaviour
    {
    }
}
