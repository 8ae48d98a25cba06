// Stand-in for Master Audio (DarkTonic.MasterAudio), an audio device: nothing is heard. It logs and
// keeps the sounds played, the playlist and the volumes.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static readonly List<string> played = new List<string>();
        private static float masterVolume = 1, playlistVolume = 1;
        private static readonly MasterAudio instance = new MasterAudio();

        public static bool IsWarming => false;
        public static MasterAudio SafeInstance => instance;

        public static float MasterVolumeLevel
        {
            get => masterVolume;
            set { masterVolume = value; Debug.Log("MasterAudio: master volume " + value); }
        }

        public static float PlaylistMasterVolume
        {
            get => playlistVolume;
            set { playlistVolume = value; Debug.Log("MasterAudio: playlist volume " + value); }
        }

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            if (played.Count == 0 || played[played.Count - 1] != sType) Debug.Log("MasterAudio: play " + sType);
            played.Add(sType);
        }

        public static void ChangePlaylistByName(string playlistControllerName, string playlistName) =>
            Debug.Log("MasterAudio: playlist " + playlistControllerName + " " + playlistName);

        /// <summary>
        /// Sets the volume at once and ignores fadeTime, where Master Audio fades the playlists
        /// over fadeTime.
        /// </summary>
        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) => playlistVolume = targetVolume;
    }

    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        public bool removeGroupsOnSceneChange = true;
    }
}
