/*
 * Keeps mod images loaded from disk as textures with matching sprites, keyed by a reference
 * string. ModManager feeds files in through LoadImage, and other code looks images up by reference
 * through the IImageLibrary methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using WusModApi;
using System.IO;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class ReferencedImage
    {
        public Sprite Sprite;
        public Texture2D Texture;
        public string Reference;
    }

    public class ImageLibrary : MonoBehaviour, IImageLibrary
    {
        public static ImageLibrary Instance;
        public List<ReferencedImage> Images;

        /// <summary>
        /// Only the first instance creates the Images list, which replaces any entries set in the
        /// Inspector; later copies destroy themselves.
        /// </summary>
        void Awake()
        {
            //if instance is null - make this instance
            if (Instance == null)
            {
                Images = new List<ReferencedImage>();
                Instance = this;
            }
            //if instance is not null/already have an instance - destroy this instance
            else
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// The 2x2 texture is a placeholder that LoadImage resizes to the decoded image, and the
        /// sprite covers the whole texture with a centred pivot. There is no duplicate check here;
        /// ModManager.LoadImageLibrary does that.
        /// </summary>
        public void LoadImage(string file, string reference)
        {
            Texture2D Tex2D = new Texture2D(2,2);
            byte[] imgBytes = File.ReadAllBytes(file);
            _ = Tex2D.LoadImage(imgBytes);

            Rect rect = new Rect(0, 0, Tex2D.width, Tex2D.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            Sprite sprite = Sprite.Create(Tex2D, rect, pivot);

            Images.Add(new ReferencedImage() { Sprite = sprite, Texture = Tex2D, Reference = reference});
        }

        /// <summary>
        /// Returns the first entry with that reference, or null when none matches.
        /// </summary>
        public Sprite GetModSprite(string reference)
        {
            ReferencedImage image = Images.Find(i => i.Reference == reference);
            return image?.Sprite;
        }

        public Texture2D GetModTexture(string reference)
        {
            ReferencedImage image = Images.Find(i => i.Reference == reference);
            return image?.Texture;
        }
    }
}
