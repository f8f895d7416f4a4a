/*
 * Defines a resource kind as a ScriptableObject asset, created in the editor through the
 * SoltaVex/New Resource menu with file names starting Res_. It also defines Capacity, which pairs
 * an amount with the ResourceStorage it accepts.
 */
using System;
using UnityEngine;

namespace SoltaVex.Citizens.Resources
{
    [Serializable]
    [CreateAssetMenu(fileName = "Res_", menuName = "SoltaVex/New Resource", order = 1)]
    public class Resource : ScriptableObject
    {
        public string Name;
        public string Descr;
        public string SpriteName;
        public Sprite Sprite;
        public ResourceStorage Storage;
        public bool HideResource;

        /// <summary>
        /// If true, resource can be locked
        /// </summary>
        public bool CanLock;
        public double Price;

        public bool IsSpecialResource;

        public Resource(string name, Sprite sprite)
        {
            Name = name;
            Sprite = sprite;
        }
    }

    [Serializable]
    public class Capacity
    {
        public int Amount;
        public ResourceStorage AcceptedResources;
    }
}
