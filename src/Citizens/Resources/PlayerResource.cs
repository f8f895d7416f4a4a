/*
 * Holds a player's stock of one Resource together with a list of Modifier entries that can be
 * found or removed by their description. PredictedResource adds used and produced counts to the
 * same data. Both constructors copy Resource.Name into Name, so a null Resource throws there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Managers;
using UnityEngine;

namespace SoltaVex.Citizens.Resources
{
    [Serializable]
    public class PlayerResource
    {
        public PlayerResource(Resource resource, int amount)
        {
            Resource = resource;
            Amount = amount;
            Name = Resource.Name;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then keeps the caller's list itself rather than
        /// a copy. Adding through either reference shows in both until a RemoveModifier call swaps
        /// in a new list.
        /// </summary>
        public PlayerResource(Resource resource, int amount, List<Modifier> modifiers) : this(resource, amount)
        {
            Modifiers = modifiers;
            Name = Resource.Name;
        }

        [HideInInspector] public string Name;
        public Resource Resource;
        public int Amount;
        public List<Modifier> Modifiers = new();

        /// <summary>
        /// The copy shares Resource and Amount but starts with an empty Modifiers list, since only
        /// the two-argument constructor runs.
        /// </summary>
        public object Clone()
        {
            return new PlayerResource(Resource, Amount);
        }

        public void AddModifier(Modifier modifier)
        {
            Modifiers.Add(modifier);
        }

        public bool HasModifier(string description)
        {
            return Modifiers.Any(item => item.Description == description);
        }

        /// <summary>
        /// Matches the exact Description and returns null when nothing matches.
        /// </summary>
        public Modifier GetModifier(string description)
        {
            return Modifiers.FirstOrDefault(n => n.Description == description);
        }

        /// <summary>
        /// Builds a new list instead of editing in place. Because Except yields distinct items, any
        /// Modifier instance listed twice survives only once.
        /// </summary>
        public void RemoveModifier(string description)
        {
            var items = Modifiers.Where(item => item.Description == description).ToList();
            Modifiers = Modifiers.Except(items).ToList();
        }

        /// <summary>
        /// Matches by reference, because Modifier does not override equality.
        /// </summary>
        public void RemoveModifier(Modifier mod)
        {
            var items = Modifiers.Where(n=> n == mod).ToList();
            Modifiers = Modifiers.Except(items).ToList();
        }
    }

    [Serializable]
    public class Modifier
    {
        [SerializeField] public string UniqueId;

        [SerializeField] public double Amount;
        [SerializeField] public string Description;
        [SerializeField] public bool Stackable;
        [SerializeField] public bool IsNegative;
        [SerializeField] public bool IsPositive = true;

        public Modifier(double amount, string description)
        {
            Amount = amount;
            Description = description;
        }
    }

    [Serializable]
    public class PredictedResource : PlayerResource
    {
        public PredictedResource(Resource resource, int amount) : base(resource, amount)
        {
        }

        /// <summary>
        /// Sets only ProducedAmount, so UsedAmount stays 0.
        /// </summary>
        public PredictedResource(Resource resource, int amount, int producedAmount) : this(resource, amount)
        {
            ProducedAmount = producedAmount;
        }

        public PredictedResource(Resource resource, int amount, List<Modifier> modifiers) : base(resource, amount,
            modifiers)
        {
        }

        public int UsedAmount;
        public int ProducedAmount;
    }
}
