/*
 * A map asset that holds the scene name, display text, loading-screen art, achievement keys, the
 * nightmare modes it offers and its unlock condition. GetGoldPerMinute scales the base gold rate
 * by the multiplier of the currently active nightmare mode.
 */
using SoltaVex.BattleGame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens
{
[CreateAssetMenu(fileName = "Map_", menuName = "SoltaVex/New Map", order = 9)]
public class MapObject : ScriptableObject
{
    [SerializeField] public string Scene;
    [SerializeField] public string Name;
    [SerializeField] public Sprite Image;
    [SerializeField] public string Description;

    [SerializeField] public string AchievForComplete;
    [SerializeField] public string AchievForSurviveChaosMode;

    /// <summary>
    /// FormerlySerializedAs makes Unity load values saved under the name "multiplierForPlayingTime"
    /// into this field, so existing map assets keep their number.
    /// </summary>
    [SerializeField, FormerlySerializedAs("multiplierForPlayingTime")] public int goldPerMinute = 100;
    public MapUnlockCondition unlockCondition = new MapUnlockCondition();

    public List<NightmareMode> Modes = new List<NightmareMode>();

    public Sprite LoadingScreen_BG;
    public bool AnimatedCharacter = true;
    public LoadingScreen_AnimatedImage LoadingScreen_Char;

    /// <summary>
    /// Returns the base rate unchanged when there is no NightmareModeManager or no active mode.
    /// </summary>
    public int GetGoldPerMinute()
    {
        if (NightmareModeManager.instance == null)
        {
            return goldPerMinute;
        }

        if (NightmareModeManager.instance.Mode == null)
        {
            return goldPerMinute;
        }
        // The multiplier adds on top of the base, and the int cast truncates the result. For
        // example, 100 with a 0.5 multiplier gives 150, and 100 with 0.333 gives 133.3, which
        // becomes 133.
        return (int)(goldPerMinute + (goldPerMinute * NightmareModeManager.instance.Mode.GoldPerMinuteMultiplier));
    }
}
}
