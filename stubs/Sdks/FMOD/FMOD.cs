// Stand-in for FMOD Studio (FMOD.Studio.Bus/Bank, FMODUnity.RuntimeManager): buses hold their volume, no sound is played.
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct Bank
    {
    }

    public struct Bus
    {
        private readonly string _path;

        internal Bus(string path)
        {
            _path = path;
        }

        public void setVolume(float volume)
        {
            FMODUnity.RuntimeManager.BusVolumes[_path] = volume;
        }
    }

    public struct System
    {
        public void getBank(string path, out Bank bank)
        {
            bank = new Bank();
        }
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        internal static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        public static FMOD.Studio.System StudioSystem
        {
            get { return new FMOD.Studio.System(); }
        }

        /// <summary>
        /// Any path gives a bus here, while FMOD's RuntimeManager throws BusNotFoundException when
        /// the path names no bus.
        /// </summary>
        public static FMOD.Studio.Bus GetBus(string path)
        {
            return new FMOD.Studio.Bus(path);
        }

        public static void PlayOneShot(string path)
        {
        }
    }
}
