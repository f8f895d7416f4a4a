/*
 * Asset describing a selectable mode with its name, icon, cards and options; NightmareModeManager
 * applies the Cards list once, ten seconds into a battle.
 */
using System.Collections.Generic;
using Databox.OdinSerializer;
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens;

[CreateAssetMenu(fileName = "Mode_", menuName = "SoltaVex/New Mode", order = 1)]
public class NightmareMode : SerializedScriptableObject
{
	public string ID;

	public string ModName;

	public string Desc;

	public string Name;

	public Sprite Icon;

	public string AchievForComplete;

	public bool IsEndless;

	public List<Card> EndlessBoostCards;

	public List<Card> Cards;

	public float GoldPerMinuteMultiplier;

	public MapUnlockCondition unlockCondition = new MapUnlockCondition();
}
