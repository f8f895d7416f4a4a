/*
 * Builds template objects under one inactive holder that survives scene loads, so the templates
 * stay asleep and wake only in their clones. Make must run before Blank, because it sets the
 * holder that Blank parents to; it then fills the audio, pickup, range and floating-number
 * templates and ends with MakeBattle.
 */
using DamageNumbersPro;
using Host.Scenes;
using SoltaVex.Citizens;
using UnityEngine;

namespace Host.Content
{
    /// <summary>
    /// Prefabs: object trees kept under an inactive persistent holder, so they wake only as
    /// clones (Instantiate), as prefab assets do.
    /// </summary>
    public static partial class Prefabs
    {
        static Transform holder;
        public static GameObject FlagAudio, GoldBag, Range2D;
        public static DamageNumber DamageNumber, CallOut;

        public static void Make()
        {
            var go = new GameObject("Prefabs");
            // Deactivating the holder before any child exists keeps Awake and OnEnable from
            // running on the templates themselves.
            go.SetActive(false);
            Object.DontDestroyOnLoad(go);
            holder = go.transform;
            FlagAudio = Blank("FlagAudio");
            FlagAudio.AddComponent<AudioSource>();
            Kit.Fill(FlagAudio.AddComponent<FlagAudioFollower>());
            GoldBag = Blank("GoldBag");
            Kit.Fill(GoldBag.AddComponent<FlagPickupItem>());
            // A trigger on a kinematic body still reports overlaps while physics never moves it.
            GoldBag.AddComponent<SphereCollider>().isTrigger = true;
            GoldBag.AddComponent<Rigidbody>().isKinematic = true;
            Range2D = Blank("Range2D");
            New("Sprite", Range2D.transform).AddComponent<SpriteRenderer>();
            DamageNumber = Blank("DamageNumber").AddComponent<DamageNumber>();
            // A floating word over a squad ("Charge!", "Brace!").
            CallOut = Blank("CallOut").AddComponent<DamageNumber>();
            New("Text", CallOut.transform).AddComponent<TMPro.TextMeshProUGUI>();
            MakeBattle();
        }

        /// <summary>
        /// An empty prefab.
        /// </summary>
        public static GameObject Blank(string name)
        {
            return New(name, holder);
        }

        public static GameObject New(string name, Transform parent)
        {
            var go = new GameObject(name);
            // Passing false keeps the new object's local transform as set, instead of preserving
            // its world position.
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Partial method: if no part implements it, the compiler drops the call in Make.
        /// </summary>
        static partial void MakeBattle();
    }
}
