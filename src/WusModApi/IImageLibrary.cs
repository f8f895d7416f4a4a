using UnityEngine;

namespace WusModApi
{
    /// <summary>
    /// Images loaded from mod files, looked up by reference name.
    /// </summary>
    public interface IImageLibrary
    {
        void LoadImage(string file, string reference);
        Sprite GetModSprite(string reference);
        Texture2D GetModTexture(string reference);
    }
}
