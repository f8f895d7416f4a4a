/*
 * Serializable record pairing a decoration Id with a list of indices, which the constructor starts
 * with one index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens.Placables {
    [Serializable]
    public class DecorationData {
        [SerializeField] public int Id;
        [SerializeField] public List<int> Index = new();

        public DecorationData(int id, int index) {
            Id = id;
            Index.Add(index);
        }
    }
}
