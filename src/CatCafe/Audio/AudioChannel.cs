using UnityEngine;
using Zenject;

namespace CatCafe.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioChannel : MonoBehaviour
    {
        /// <summary>
        /// Sets the cached AudioSource straight after creation; a channel made any other way has a
        /// null source.
        /// </summary>
        public class Factory : Factory<AudioChannel>
        {
            [Inject]
            public void Initialise()
            {
            }

            public new AudioChannel Create()
            {
                AudioChannel audioChannel = base.Create();
                // RequireComponent guarantees the AudioSource exists on the same object.
                audioChannel._audioSource = audioChannel.GetComponent<AudioSource>();
                return audioChannel;
            }
        }

        /// <summary>
        /// Flag exposed for callers; nothing in this class reads or sets it.
        /// </summary>
        public bool IsActive;
        
        private AudioSource _audioSource;

        public float Volume
        {
            get => _audioSource.volume;
            set => _audioSource.volume = value;
        }

        public void PlayOneShot(AudioClip audioClip)
        {
            _audioSource.PlayOneShot(audioClip);
        }
    }
}
