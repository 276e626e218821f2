/*
 * Plays FMOD one-shot sound effects for game audio events and controls the SFX and Music bus
 * volumes. In Awake it subscribes to the injected video player, whose start mutes both buses and
 * whose finish restores them to the stored volumes. Setup loads saved volumes from PlayerPrefs and
 * applies them, and the Change methods update a field, persist it and set its bus. PlaySFX maps an
 * AudioEvent to an FMOD event path through a fixed dictionary.
 */
using CatCafe.Events;
using CatCafe.Enums;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class AudioManager : MonoBehaviour
    {
       
        /// <summary>
        /// These defaults are overwritten by Setup from PlayerPrefs and by the Change methods, and
        /// the video finish handler reapplies them to the buses.
        /// </summary>
        public float MusicVolume = 0.5f;
        public float SFXVolume = 0.5f;
        public int MaxAudioChannels = 32;

        /// <summary>
        /// Scales the music bus in Setup and ChangeVolumeMutliplier, while the SFX bus and
        /// ChangeMusicVolume use the raw volume.
        /// </summary>
        private float AudioMutliplier = 1f;

        private VideoPlayer _videoPlayer;

        private FMOD.Studio.Bus _sfxBus;
        private FMOD.Studio.Bus _musicBus;

        /// <summary>
        /// Maps each AudioEvent to an FMOD Studio event path, and an event with no entry here is
        /// reported by GetEventString and plays nothing.
        /// </summary>
        private Dictionary<AudioEvent, string> _audioLibrary = new Dictionary<AudioEvent, string>()
        {
            // Set up audio library
            {AudioEvent.BasicButtonClick, "event:/UI/UI_button_click"},
            {AudioEvent.DeliveryCardCollection, "event:/SFX/sfx_delivery_card_recieved"},
            {AudioEvent.DeliveryIconUpdate, "event:/UI/UI_hud_button_icon_updated"},
            {AudioEvent.DeliveryOpenBasket, "event:/SFX/sfx_open_delivery_basket"},
            {AudioEvent.StartDeliveryBasket, "event:/SFX/sfx_delivery_start"},
            {AudioEvent.DeliveryCardFlip, "event:/SFX/sfx_flip_delivery_card"},
            {AudioEvent.TakeOutCustomisation, "event:/SFX/sfx_drag_out_furniture"},
            {AudioEvent.DropCustomisation, "event:/SFX/sfx_drop_furniture"},
            {AudioEvent.RemoveCustomisation, "event:/SFX/sfx_remove_furniture"},
            {AudioEvent.CustomerEnter, "event:/SFX/sfx_customer_enter"},
            {AudioEvent.CustomerExit, "event:/SFX/sfx_customer_exit"},
            {AudioEvent.SlideInLong, "event:/UI/UI_slide_in_long"},
            {AudioEvent.SlideOutLong, "event:/UI/UI_slide_out_long"},
            {AudioEvent.SlideInShort, "event:/UI/UI_slide_in_short"},
            {AudioEvent.SlideOutShort, "event:/UI/UI_slide_out_short"},
            {AudioEvent.CollectHearts, "event:/SFX/sfx_collect_hearts"},
            {AudioEvent.SwooshIn, "event:/UI/UI_window_scale_in"},
            {AudioEvent.SwooshOut, "event:/UI/UI_window_scale_out"},
            {AudioEvent.CollectHC, "event:/SFX/sfx_collect_hc"},
            {AudioEvent.CollectSC, "event:/SFX/sfx_collect_sc1"},
            {AudioEvent.CollectItem, "event:/SFX/sfx_collect_item"},
            {AudioEvent.GoalSuccess, "event:/SFX/sfx_goal_success"},
            {AudioEvent.CollectTokens, "event:/SFX/sfx_collect_sc2"},
            {AudioEvent.MatchPerfect, "event:/SFX/sfx_customer_cat_match_perfect"},
            {AudioEvent.MatchNormal, "event:/SFX/sfx_customer_cat_match_normal"},
            {AudioEvent.LevelUp, "event:/Music/Stingers/stg_level_up"},
            {AudioEvent.NewCat, "event:/Music/Stingers/stg_new_cat"},
            {AudioEvent.UpgradeCat, "event:/Music/Stingers/stg_upgrade_cat"},
            {AudioEvent.IconMoveToHUD, "event:/SFX/sfx_icon_move_to_HUD"},
            {AudioEvent.CatNoise, "event:/SFX/sfx_cat_noises"},
            {AudioEvent.TakeOutCat, "event:/SFX/sfx_drag_cat_from_menu"},
            {AudioEvent.CollectXP, "event:/SFX/sfx_collect_XP" },
            {AudioEvent.Grooming, "event:/SFX/sfx_grooming"},
            {AudioEvent.MakeCoffee, "event:/SFX/sfx_making_coffee"},
            {AudioEvent.MinigameSuccess, "event:/SFX/sfx_minigame_success"},
            {AudioEvent.NextDeliveryItem, "event:/SFX/sfx_next_delivery_item"},
            {AudioEvent.RecycleFurniture, "event:/SFX/sfx_recycle_furniture"},
            {AudioEvent.Scrubbing, "event:/SFX/sfx_scrubbing"},
            {AudioEvent.StirringSugar,"event:/SFX/sfx_stirring_sugar"},
            {AudioEvent.TickUp, "event:/SFX/sfx_tick_up"},
            {AudioEvent.ItemPurchased, "event:/SFX/sfx_item_purchased" },
            {AudioEvent.MinigameCorrectAction, "event:/SFX/sfx_minigame_correct_action"},
            {AudioEvent.MinigameIncorrectAction, "event:/SFX/sfx_minigame_incorrect_action"},
            {AudioEvent.MinigameBlender, "event:/SFX/sfx_minigame_blender"},
            {AudioEvent.MinigameSalad, "event:/SFX/sfx_minigame_salad"},
        };

        /// <summary>
        /// Zenject calls this to supply the video player, and Awake dereferences _videoPlayer, so
        /// this injection has to happen first.
        /// </summary>
        [Inject]
        void Initialize(VideoPlayer videoPlayer)
        {
            _videoPlayer = videoPlayer; 
        }

        void Awake()
        {
            FMOD.Studio.Bank Master_Bank;
            FMODUnity.RuntimeManager.StudioSystem.getBank("Master Bank", out Master_Bank);
            // The buses are looked up by path once here and reused by every volume change, so
            // Setup and the Change methods should run after Awake.
            _sfxBus = FMODUnity.RuntimeManager.GetBus("bus:/SFX");
            _musicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");

            _videoPlayer.OnStart += _videoPlayer_OnStart;
            _videoPlayer.OnFinish += _videoPlayer_OnFinish;
        }

        /// <summary>
        /// Sets both buses to 0 while a video plays but leaves the volume fields untouched, so the
        /// finish handler can restore them.
        /// </summary>
        private void _videoPlayer_OnStart(System.Object sender, System.EventArgs e)
        {
            print("AudioManager on game paused");
            _sfxBus.setVolume(0);
            _musicBus.setVolume(0);
        }

        private void _videoPlayer_OnFinish(System.Object sender, VideoEventArgs e)
        {
            _sfxBus.setVolume(SFXVolume);
            _musicBus.setVolume(MusicVolume);
        }

        /// <summary>
        /// Reads saved volumes and falls back to the current field values when no key exists, for
        /// example 0.5 on first run; the SFX path also writes the value back and saves PlayerPrefs.
        /// </summary>
        public void Setup()
        {
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume", MusicVolume);
            SFXVolume = PlayerPrefs.GetFloat("SFXVolume", SFXVolume);

            ChangeSFXVolume(SFXVolume);
            _musicBus.setVolume(MusicVolume * AudioMutliplier);
        }

        /// <summary>
        /// Stores the value in the field and in PlayerPrefs under "SFXVolume", then saves at once
        /// so the setting survives a restart.
        /// </summary>
        public void ChangeSFXVolume(float volume)
        {
            SFXVolume = volume;
            PlayerPrefs.SetFloat("SFXVolume", volume);

            _sfxBus.setVolume(volume);

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reapplies the music volume multiplied by AudioMutliplier, and the SFX bus is left as it
        /// is.
        /// </summary>
        public void ChangeVolumeMutliplier(bool activate)
        {
            if (activate)
            {
                AudioMutliplier = 1f;
            }
            else
            {
                AudioMutliplier = 1f;
            }
            _musicBus.setVolume(MusicVolume * AudioMutliplier);
        }

        /// <summary>
        /// Follows the same steps as ChangeSFXVolume for the music bus, and applies the value
        /// without AudioMutliplier.
        /// </summary>
        public void ChangeMusicVolume(float volume)
        {
            MusicVolume = volume;
            PlayerPrefs.SetFloat("MusicVolume", volume);

            _musicBus.setVolume(volume);

            PlayerPrefs.Save();
        }

        /// <summary>
        /// AudioEvent.None returns before any lookup; otherwise, for example, CollectHC resolves to
        /// "event:/SFX/sfx_collect_hc" and is fired as a one-shot.
        /// </summary>
        public void PlaySFX(AudioEvent audioEvent)
        {
            if (audioEvent == AudioEvent.None) { return; }

            string eventString = GetEventString(audioEvent);

            // A null path means the event had no entry, which GetEventString has already warned
            // about, so nothing is played.
            if(eventString != null)
            {
                Debug.LogFormat("Play Sound :{0}", eventString);
                FMODUnity.RuntimeManager.PlayOneShot(eventString);
            }
        }

        private string GetEventString(AudioEvent audioEvent)
        {
            if(audioEvent == AudioEvent.None) { return null; }

            // TryGetValue avoids a KeyNotFoundException for events that are absent from the
            // library.
            if(_audioLibrary.TryGetValue(audioEvent, out var eventString))
            {
                return eventString;
            }
            else
            {
                Debug.LogWarningFormat("Could not find audio for event: {0}", audioEvent.ToString());
                return null;
            }
        }
    }
}
