/*
 * Weather asset pairing a weather profile with its id, description, icon, Vector2 duration and
 * transition values, and the cards tied to it.
 */
using System.Collections.Generic;
using BelroTor.Cozy.Data;
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(menuName = "SoltaVex/Weather/Weather Profile", order = 1)]
    [System.Serializable]
    public class GameWeatherProfile : ScriptableObject
    {
        public string Id;
        public string Description;
        public Sprite Icon;
        public WeatherProfile Profile;
        public Vector2 Duration;
        public Vector2 TransitionTime;
        public List<Card> Cards = new List<Card>();
    }
}
