using UnityEngine;

namespace WusModApi
{
    /// <summary>
    /// Sounds loaded from mods, looked up by name, and playback of a clip.
    /// </summary>
    public interface ISoundLibrary
    {
        AudioClip GetModSound(string name);
        void PlaySound(AudioClip clip);
    }
}
