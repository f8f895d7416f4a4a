using UnityEngine;

namespace WusModApi
{
    /// <summary>
    /// Queues dialogue lines, by speaker id or with an explicit avatar.
    /// </summary>
    public interface IDialogue
    {
        void ShowDialogue(string id, string overrideName, string text, bool avatarLeft = true, bool translateText = false, float delay = 0, string audioName = "");
        void ShowDialogue(Sprite avatar, string name, string dialogText, float delay, bool avatarOnLeft, string audioName, float extraDisplayTime);
    }
}
