/*
 * Describes one side in a match: whether the player controls it, plus its banners, music, sounds
 * and building prefabs. On Start an auto-setup civilisation registers with the gameplay manager
 * and fires its setup callback. Each civilisation also listens for built buildings so it can play
 * build sounds for its own. Components such as Army hook OnCivilistationSetupCallback to create
 * their state when setup fires.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace SoltaVex.Citizens.Cultures
{
    public class Civilisation : MonoBehaviour
    {
        public string Id;
        public bool IsPlayer;
        public bool IsAi => !IsPlayer;
        public bool TakesTerrain = true;
        [SerializeField] public Relations PlayerRelations;
        [SerializeField] public GameObject Angel;
        [SerializeField] public Banner ArmyBanner;
        [SerializeField] public UnitObject ArmyPeasant;
        [SerializeField] public GameObject FlagPrefab;
        [SerializeField] public List<Building> BuildingObjects = new List<Building>();
        [SerializeField] public List<AudioClip> BattleMusic = new List<AudioClip>();
        public List<AudioClip> GameMusic = new List<AudioClip>();
        public bool AutoSetup;

        [Serializable]
        public class Banner
        {
            [SerializeField] public GameObject BannerCarrier;
            [SerializeField] public Material BannerMaterial;
        }

        /// <summary>
        /// Chooses the battlefield's player side or AI side according to IsPlayer.
        /// </summary>
        public BattlePlayer GetBattlePlayer()
        {
            if (IsPlayer)
            {
                return NewBattlefield.Instance.GetPlayerBattlePlayer();
            }
            return NewBattlefield.Instance.GetAiBattlePlayer();
        }

        public SoundsLibrary Sounds = new SoundsLibrary();

        void Start()
        {
            if (AutoSetup)
            {
                GameplayManager_Old.instance.CurrentCivs.Add(this);
                SetupCivilisation(false);
            }

            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += PlayBuildSounds;
        }

        [Serializable]
        public class SoundsLibrary
        {
            public List<AudioClip> AnnouncerBuildSounds;
        }

        void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= PlayBuildSounds;
        }

        /// <summary>
        /// Only buildings whose CivilisationId equals Id make a sound here. Without custom sounds,
        /// a random build sound plays unless the building was pre-built. With custom sounds, its
        /// BuildSound plays. SuppressSound silences both cases.
        /// </summary>
        public void PlayBuildSounds(Building building)
        {
            if(building.SuppressSound) return;
            if (building.CivilisationId == Id && !building.BuildOnStart && !building.HasCustomSounds)
            {
                SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.BuildSounds);
            }
            else if (building.CivilisationId == Id && building.HasCustomSounds)
            {
                SoundManager.Instance.Play(building.BuildSound);
            }
        }

        public delegate void OnCivilisationSetup();

        public OnCivilisationSetup OnCivilistationSetupCallback;



        /// <summary>
        /// Invokes the delegate directly, so at least one subscriber must be attached before this
        /// is called.
        /// </summary>
        public void SetupCivilisation(bool setOccupied)
        {
            OnCivilistationSetupCallback();
        }

        /// <summary>
        /// Tag used for this side's units: AiUnit for AI sides and PlayerUnit for the player.
        /// </summary>
        public string GetTag()
        {
            if (IsAi)
            {
                return "AiUnit";
            }

            return "PlayerUnit";
        }
    }
}
