using Host.Content;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.SaveSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Build index 0: PreLoadScene and every persistent manager.
    /// </summary>
    public static class Boot
    {
        public static void Build()
        {
            // PreLoadScene first, so its Start runs before LevelManager's.
            Kit.Add<PreLoadScene>("PreLoad", new { tutorialLevel = Assets.TutorialLevel });
            Kit.Add<ActionsManager>("ActionsManager");
            Kit.Add<PointsManager>("PointsManager");
            Kit.Add<SaveGameManager>("SaveGameManager");
            Kit.Add<SaveCopy>("SaveGameManager");
            Kit.Add<ImageLibrary>("ImageLibrary");
            Kit.Add<AchievementManager>("AchievementManager");
            Kit.Add<ModManager>("ModManager");
            Kit.Add<SoundLibrary>("SoundManager", Assets.SoundLibraryData());
            var sound = Kit.Add<SoundManager>("SoundManager", new
            {
                MasterVolumeAudioMixerGroup = Assets.Mixer("Master"),
                MusicAudioMixerGroup = Assets.Mixer("Music"),
                SFXAudioMixerGroup = Assets.Mixer("SFX"),
            });
            // The scene's music and voice sources play through the groups the code gives the ones it makes.
            sound.MusicSource.outputAudioMixerGroup = Assets.Mixer("Music");
            sound.UnitVoiceSource.outputAudioMixerGroup = Assets.Mixer("SFX");
            Kit.Add<KeyBindings>("SettingsManager");
            Kit.Add<SettingsManager>("SettingsManager");
            // After the settings, so the language chosen at the first start reaches Settings.ini.
            Kit.Add<LocalizationManager>("LocalizationManager");
            Kit.Add<CursorManager>("CursorManager");
            Kit.Add<VisualEffectsManager>("VisualEffectsManager", new { Lib = Assets.EffectsLibrary });
            Kit.Add<DataManager>("DataManager", new { DamageTypes = Assets.DamageTypes });
            Kit.Add<ResourcesManager>("ResourcesManager", new
            {
                GameResource = Assets.Resources,
                goldResource = Assets.Gold,
                flagResource = Assets.Flag,
            });
            Kit.Add<LevelManager>("LevelManager");
            Kit.Add<BaseSaveManager>("BaseSaveManager");
            Kit.Add<CardsManager>("GameManagers/CardsManager", Assets.CardsManagerData());
            Kit.Add<NightmareModeManager>("GameManagers/NightmareModeManager");
            var chaos = Kit.Add<ChaosModeManager>("GameManagers/ChaosModeManager");
            // The chaos cards, listed as the inspector's "find all options" lists every loaded one.
            chaos.FindAllOptions();
            // Twitch sign-in and the chat commands the chaos mode listens to ("!vote N", "!join def|attack").
            Kit.Add<TwitchConnect.TwitchOAuth>("GameManagers/Twitch");
            Kit.Add<TwitchConnect.TwitchChat>("GameManagers/Twitch/Vote", new { Command = "vote" }).OnCommand.AddListener(chaos.ReceiveVoteMessage);
            Kit.Add<TwitchConnect.TwitchChat>("GameManagers/Twitch/Join", new { Command = "join" }).OnCommand.AddListener(chaos.ReceiveJoinBattleMessage);
            Kit.Add<GameplayManager>("GameManagers/GameplayManager", new
            {
                GameBuildings = Assets.Buildings,
                GameMaps = Assets.Maps,
            });
            Kit.Add<UnitsManager>("GameManagers/UnitsManager", new
            {
                GameUnitObjects = Assets.Units,
                BaseFlagAudio = Prefabs.FlagAudio,
            });
            Kit.Add<UpgradesManager>("GameManagers/UpgradesManager", new { GameUpgrades = Assets.Upgrades });
            Kit.Add<GlobalSkillsManager>("GameManagers/GlobalSkillsManager", new { GameGlobalSkills = Assets.GlobalSkills });
            Kit.Add<PromoCodesManager>("GameManagers/PromoCodesManager", new { promoCodes = Assets.PromoCodes() });
        }
    }
}
