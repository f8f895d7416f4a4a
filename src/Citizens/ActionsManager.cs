/*
 * Provides one global event hub for the game: a persistent MonoBehaviour singleton holding one
 * object per area (buildings, resources, units, time, combat, cards, UI, deck building, game flow,
 * weather and global skills). Each of these objects is a set of public delegate fields paired with
 * Call methods that invoke them. Game code raises an event with instance.Group.CallX(...), and
 * interested code attaches handlers by adding to the matching delegate field; when no handler is
 * attached, the call does nothing. Some combat and time events are also forwarded to the WusModApi
 * game events before local handlers run, and Start initialises that modding API. The static
 * instance and every group object stay null until Awake has run.
 */
using System;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using Steamworks;
using UnityEngine;
using WusModApi;
using Building = SoltaVex.Citizens.Buildings.Building;
using Location = SoltaVex.Citizens.Location;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Only the first manager to wake keeps itself. It lives across scene loads, so delegates
    /// attached to its groups, and the objects those delegates reference, persist between scenes
    /// until the handlers are removed with -=, since nothing here ever clears them.
    /// </summary>
    public class ActionsManager : MonoBehaviour
    {
        /// <summary>
        /// Static handle set by the first Awake and null before that. It is a public writable
        /// field, and nothing here guards later assignments to it.
        /// </summary>
        public static ActionsManager instance;
        //add more Action Classes in here to seperate concerns
        //each method in the classes are meant to be called when the correct action takes place using instance.X.Y
        //each method should only call Y.OnThingCallBack?.Invoke(); other methods should attach the actions to OnThingCallBack that they're meant to to handle;
        //Dont use any of this logic in combat prediction

        public BuildingActions Buildings;
        /// <summary>
        /// Within this class the names Resources and Time refer to these fields, hiding
        /// UnityEngine.Resources and UnityEngine.Time, so code added inside ActionsManager must
        /// write those Unity classes with their full names.
        /// </summary>
        public ResourceActions Resources;
        public UnitActions Units;
        /// <summary>
        /// GameTime only relays pause and tick notifications; it keeps no clock or counter of its
        /// own.
        /// </summary>
        public GameTime Time;
        public CombatActions Combat;
        public CardActions Cards;
        public UiActions Ui;
        public DeckBuildingActions DeckBuilding;
        public GameActions Game;
        public WeatherEvents  Weather;
        public GlobalSkillActions GlobalSkills;

        /// <summary>
        /// Relays a weather switch with both the outgoing and the incoming profile, so a handler
        /// can compare the two in one call; the profile type is written with its full namespace.
        /// </summary>
        public class WeatherEvents
        {
            public delegate void OnWeatherChanged(BelroTor.Cozy.Data.WeatherProfile currentProfile, BelroTor.Cozy.Data.WeatherProfile newProfile);
            public OnWeatherChanged OnWeatherChangedCallback;
            public void CallOnWeatherChanged(BelroTor.Cozy.Data.WeatherProfile currentProfile, BelroTor.Cozy.Data.WeatherProfile newProfile)
            {
                OnWeatherChangedCallback?.Invoke(currentProfile, newProfile);
            }
        }
        /// <summary>
        /// Level flow, wave, save, selection-drag and settings notifications. Every Call method
        /// here is a plain relay, except victory and defeat, which chain into the finish event.
        /// </summary>
        public class GameActions
        {
            public delegate void OnEventTriggerEntered(Flag flag, string id);
            public delegate void OnWaveSpawned(bool bossWave);
            public delegate void OnPlayerModifiedAdded(UnitAbilityModifier modifier, BattlePlayer player);
            public delegate void OnPlayerModifiedRemoved(UnitAbilityModifier modifier, BattlePlayer player);
            public delegate void OnLevelStarted();
            public delegate void OnUnitSelectionDrag(bool start);
            public delegate void OnSaveLoaded();
            public delegate void OnLevelVictory();
            public delegate void OnLevelDefeat();
            public delegate void OnLevelFinish();
            public delegate void OnResolutionSettingsChange();
            public delegate void OnProfileChange();

            /// <summary>
            /// These are plain delegate fields, not events, so outside code can invoke them
            /// directly or replace every handler at once with =, while += keeps the others.
            /// Handlers run in the order they were added, and an exception thrown by one stops the
            /// remaining handlers and reaches the Call method's caller.
            /// </summary>
            public OnEventTriggerEntered OnEventTriggerEnteredCallback;
            public OnWaveSpawned OnWaveSpawnedCallback;
            public OnPlayerModifiedAdded OnPlayerModifiedAddedCallback;
            public OnPlayerModifiedRemoved OnPlayerModifiedRemovedCallback;
            public OnLevelStarted OnLevelStartedCallback;
            public OnUnitSelectionDrag OnUnitSelectionDragCallback;
            public OnSaveLoaded OnSaveLoadedCallback;
            public OnLevelVictory OnLevelVictoryCallback;
            public OnLevelDefeat OnLevelDefeatCallback;
            public OnLevelFinish OnLevelFinishCallback;
            public OnResolutionSettingsChange OnResolutionSettingsChangeCallback;
            public OnProfileChange OnProfileChangeCallback;


            public void CallOnEventTriggerEntered(Flag flag, string id)
            {
                // With no handlers attached the field is null, and the null-conditional invoke
                // turns the call into a no-op instead of throwing.
                OnEventTriggerEnteredCallback?.Invoke(flag, id);
            }

            public void CallOnWaveSpawned(bool bossWave)
            {
                OnWaveSpawnedCallback?.Invoke(bossWave);
            }

            public void CallOnPlayerModifiedAdded(UnitAbilityModifier modifier, BattlePlayer player)
            {
                OnPlayerModifiedAddedCallback?.Invoke(modifier, player);
            }
            public void CallOnPlayerModifiedRemoved(UnitAbilityModifier modifier, BattlePlayer player)
            {
                OnPlayerModifiedRemovedCallback?.Invoke(modifier, player);
            }
            public void CallOnLevelStarted()
            {
                OnLevelStartedCallback?.Invoke();
            }
            public void CallOnUnitSelectionDrag(bool start)
            {
                OnUnitSelectionDragCallback?.Invoke(start);
            }
            public void CallOnSaveLoaded()
            {
                OnSaveLoadedCallback?.Invoke();
            }
            /// <summary>
            /// Victory handlers run first, then the finish handlers, so code that must react to
            /// either outcome can listen to finish alone. If a victory handler throws, the finish
            /// event is not raised.
            /// </summary>
            public void CallOnLevelVictory()
            {
                OnLevelVictoryCallback?.Invoke();
                CallOnLevelFinish();
            }
            /// <summary>
            /// Same ordering as victory: defeat handlers, then finish handlers, each raised once
            /// per call.
            /// </summary>
            public void CallOnLevelDefeat()
            {
                OnLevelDefeatCallback?.Invoke();
                CallOnLevelFinish();
            }
            /// <summary>
            /// Called directly, this raises only the finish event; victory and defeat handlers are
            /// not told.
            /// </summary>
            public void CallOnLevelFinish()
            {
                OnLevelFinishCallback?.Invoke();
            }
            public void CallOnResolutionSettingsChange()
            {
                OnResolutionSettingsChangeCallback?.Invoke();
            }
            public void CallOnOnProfileChange()
            {
                OnProfileChangeCallback?.Invoke();
            }
        }

        /// <summary>
        /// Deck editing notifications. Each event carries the affected Deck instance, and adding or
        /// removing a card from the starting hand uses separate events from adding or removing it
        /// from the deck itself.
        /// </summary>
        public class DeckBuildingActions
        {
            public delegate void OnDeckNameChanged(Deck deck);
			public delegate void OnHeroAddedToDeck(Deck deck, string heroId);
			public delegate void OnDeckCreated(Deck deck);
            public delegate void OnDeckDestroyed(Deck deck);
            public delegate void OnCardAddedToDeck(Deck deck, Card card);
            public delegate void OnCardRemovedFromDeck(Deck deck, Card card);
            public delegate void OnCardAddedToDeckStartingHand(Deck deck, Card card);
            public delegate void OnCardRemovedFromDeckStartingHand(Deck deck, Card card);
            public delegate void OnGlobalSkillChangedInDeck(Deck deck);

            public OnDeckNameChanged OnDeckNameChangedCallback;
			public OnHeroAddedToDeck OnHeroAddedToDeckCallback;
			public OnDeckCreated OnDeckCreatedCallback;
            public OnDeckDestroyed OnDeckDestroyedCallback;
            public OnCardAddedToDeck OnCardAddedToDeckCallback;
            public OnCardRemovedFromDeck OnCardRemovedFromDeckCallback;
            public OnCardAddedToDeckStartingHand OnCardAddedToDeckStartingHandCallback;
            public OnCardRemovedFromDeckStartingHand OnCardRemovedFromDeckStartingHandCallback;
            public OnGlobalSkillChangedInDeck OnGlobalSkillChangedInDeckCallback;

            public void CallOnDeckNameChanged(Deck deck)
            {
                OnDeckNameChangedCallback?.Invoke(deck);
            }
			/// <summary>
			/// The hero arrives as a string id rather than an object, so handlers must resolve it
			/// themselves.
			/// </summary>
			public void CallHeroAddedToDeck(Deck deck, string heroId)
			{
				OnHeroAddedToDeckCallback?.Invoke(deck, heroId);
			}
			public void CallOnDeckCreated(Deck deck)
            {
                OnDeckCreatedCallback?.Invoke(deck);
            }
            public void CallOnDeckDestroyed(Deck deck)
            {
                OnDeckDestroyedCallback?.Invoke(deck);
            }
            public void CallOnCardAddedToDeck(Deck deck, Card card)
            {
                OnCardAddedToDeckCallback?.Invoke(deck, card);
            }
            public void CallOnCardRemovedFromDeck(Deck deck, Card card)
            {
                OnCardRemovedFromDeckCallback?.Invoke(deck, card);
            }
            public void CallOnCardAddedToDeckStartingHand(Deck deck, Card card)
            {
                OnCardAddedToDeckStartingHandCallback?.Invoke(deck, card);
            }
            public void CallOnCardRemovedFromDeckStartingHand(Deck deck, Card card)
            {
                OnCardRemovedFromDeckStartingHandCallback?.Invoke(deck, card);
            }
            public void CallOnGlobalSkillChangedInDeck(Deck deck)
            {
                OnGlobalSkillChangedInDeckCallback?.Invoke(deck);
            }
        }

        /// <summary>
        /// Three of these Call methods first notify WusModApi.ModdingApi.GameEvents and only then
        /// the local handlers, so mod listeners see flag deaths, sub-unit deaths and damage before
        /// game code does. Global skill use is not forwarded.
        /// </summary>
        public class CombatActions
        {
            public delegate void onFlagDie(Flag dyingFlag, Flag killer);
            public delegate void onSubUnitDie(SubUnit subUnit, Flag killer);
            public delegate void onUnitTakeDamage(Flag damaged, Flag attacker, float amount, DamageType damageType);
            public delegate void onGlobalSkillUsed(GlobalSkill globalSkill);

            public onFlagDie OnFlagDieCallback;
            public onSubUnitDie onSubUnitDieCallback;
            public onUnitTakeDamage onUnitTakeDamageCallback;
            public onGlobalSkillUsed onGlobalSkillUsedCallback;


            public void CallOnFlagDie(Flag dyingFlag, Flag killer)
            {
                // Mod listeners are notified first; if that call throws, the local handlers never
                // run.
                WusModApi.ModdingApi.GameEvents.CallOnFlagDie(dyingFlag, killer);
                OnFlagDieCallback?.Invoke(dyingFlag, killer);
            }
            public void CallonSubUnitDie(SubUnit subUnit, Flag killer)
            {
                // Mod listeners receive the sub-unit's ParentFlag, while local handlers get the
                // sub-unit itself. A null subUnit throws here, before any listener runs.
                WusModApi.ModdingApi.GameEvents.CallonSubUnitDie(subUnit.ParentFlag, killer);
                onSubUnitDieCallback?.Invoke(subUnit, killer);
            }
            public void CallUnitTakeDamage(Flag damaged, Flag attacker, float amount, DamageType damageType)
            {
                // The damage type is not passed to the mod API. Example: a hit of 12.5 reaches
                // mods as (damaged, attacker, 12.5) and local handlers as (damaged, attacker,
                // 12.5, damageType).
                WusModApi.ModdingApi.GameEvents.CallUnitTakeDamage(damaged, attacker, amount);
                onUnitTakeDamageCallback?.Invoke(damaged, attacker, amount, damageType);
            }

            /// <summary>
            /// Relayed to local handlers only; mods are not told about global skill use.
            /// </summary>
            public void CallOnGloablSkillUsed(GlobalSkill globalSkill)
            {
                onGlobalSkillUsedCallback?.Invoke(globalSkill);
            }

        }

        /// <summary>
        /// Hard pause and soft pause share the onGamePaused signature but are separate fields, so a
        /// handler on one is not called for the other.
        /// </summary>
        public class GameTime
        {
            public delegate void onGamePaused(bool paused);
            public delegate void onSecondTick(int currentSecond);
            public delegate void onMinuteTick(int currentMinute);

            public onGamePaused OnGamePausedCallback;
            public onGamePaused OnGameSoftPausedCallback;
            public onSecondTick OnSecondTickCallback;
            public onMinuteTick OnMinuteTickCallback;


            public void CallOnGamePaused(bool paused)
            {
                OnGamePausedCallback?.Invoke(paused);
            }

            public void CallOnGameSoftPaused(bool paused)
            {
                OnGameSoftPausedCallback?.Invoke(paused);
            }

            public void CallOnSecondTick(int currentSecond)
            {
                // Each second tick goes to mod listeners before local handlers. Minute ticks,
                // below, are not forwarded to mods.
                WusModApi.ModdingApi.GameEvents.CallOnSecondTick(currentSecond);
                OnSecondTickCallback?.Invoke(currentSecond);
            }

            public void CallOnMinuteTick(int currentMinute)
            {
                OnMinuteTickCallback?.Invoke(currentMinute);
            }

        }


        /// <summary>
        /// Unlock carries the skill and its level. Cancel carries nothing that identifies which
        /// skill was cancelled, so handlers must rely on their own state.
        /// </summary>
        public class GlobalSkillActions
        {

            public delegate void onGlobalSkillUnlocked(GlobalSkill skill, int level);
            public delegate void onGlobalSkillCancelled();
            public onGlobalSkillUnlocked OnGlobalSkillUnlockedCallBack;
            public onGlobalSkillCancelled OnGlobalSkillCancelledCallback;

            public void CallGlobalSkillUnlocked(GlobalSkill skill, int level)
            {
                OnGlobalSkillUnlockedCallBack?.Invoke(skill, level);
            }

            public void CallGlobalSkillCancelled()
        {
            OnGlobalSkillCancelledCallback?.Invoke();
        }
    }

        /// <summary>
        /// Building interaction and lifecycle notifications, each carrying the building or slot
        /// involved. The pre-built and built events are separate fields, and nothing here links
        /// them; callers decide when each is raised.
        /// </summary>
        public class BuildingActions
        {
            public delegate void onBuildingSlotClicked(BuildingSlot buildingslot);
            public delegate void onBuildingStartHeal(Building building);
            public delegate void onBuildingEndHeal(Building building);
            public delegate void onBuildingHealTick(Building building);
            public delegate void onBuildingClicked(Building building);
            public delegate void onBuildingUnclicked(Building building);
            public delegate void onDestroyBuilding(Building building);
            public delegate void onBuiltBuilding(Building building);
            public delegate void onUpgradedBuilding(Building building);
            public delegate void onPreBuildingBuilt(Building building);

            public onBuildingSlotClicked OnBuildingSlotClickedCallback;
            public onBuildingStartHeal OnBuildingStartHealCallback;
            public onBuildingEndHeal OnBuildingEndHealCallback;
            public onBuildingHealTick OnBuildingHealTickCallback;
            public onBuildingClicked OnBuildingClickedCallback;
            public onBuildingUnclicked OnBuildingUnclickedCallback;
            public onDestroyBuilding OnDestroyBuildingCallback;
            public onBuiltBuilding OnBuiltBuildingCallback;
            public onUpgradedBuilding OnUpgradedBuildingCallback;
            public onPreBuildingBuilt OnPreBuildingBuiltCallback;

            public void CallBuildingSlotClicked(BuildingSlot buildingslot)
            {
                OnBuildingSlotClickedCallback?.Invoke(buildingslot);
            }

            public void CallBuildingStartHeal(Building building)
            {
                OnBuildingStartHealCallback?.Invoke(building);
            }
            public void CallBuildingEndHeal(Building building)
            {
                OnBuildingEndHealCallback?.Invoke(building);
            }


            /// <summary>
            /// Heal start, each heal tick and heal end are independent relays. This class keeps no
            /// heal state and does not check that a start came before a tick.
            /// </summary>
            public void CallBuildingHealTick(Building building)
            {
                OnBuildingHealTickCallback?.Invoke(building);
            }

            public void CallBuildingClicked(Building building)
            {
                OnBuildingClickedCallback?.Invoke(building);
            }
            public void CallBuildingUnclicked(Building building)
            {
                OnBuildingUnclickedCallback?.Invoke(building);
            }
            public void CallDestroyBuilding(Building building)
            {
                OnDestroyBuildingCallback?.Invoke(building);
            }
            public void CallBuiltBuilding(Building building)
            {
                OnBuiltBuildingCallback?.Invoke(building);
            }
            public void CallUpgradedBuilding(Building building)
            {
                OnUpgradedBuildingCallback?.Invoke(building);
            }
            public void CallPreBuildingBuilt(Building building)
            {
                OnPreBuildingBuiltCallback?.Invoke(building);
            }
        }

        /// <summary>
        /// Unit notifications for Flag units: recruitment, naming, resource hand-ins, experience,
        /// locations, garrisons, selection and the ability lifecycle. Each Call method is a
        /// one-line relay with no checks, so a null flag reaches handlers as null.
        /// </summary>
        public class UnitActions
        {
            public delegate void onUnitRecruited(Flag flag);
            public delegate void onUnitBurrow(Flag flag);
            public delegate void onFlagGivenName(Flag flag);
            /// <summary>
            /// Each resource list is handed to handlers by reference, so a handler that changes it
            /// changes what later handlers and the caller see.
            /// </summary>
            public delegate void onFlagGaveResource(Flag flag, System.Collections.Generic.List<ResourceAmount> resources);
            public delegate void onCaravanGaveResource(Flag flag, System.Collections.Generic.List<ResourceAmount> resources);
            public delegate void onPickedUpLoot(Flag flag, System.Collections.Generic.List<ResourceAmount> resources);
            public delegate void onUnitOrderGiven(Flag flag);
            public delegate void onAddedAbilityToFlag(Flag flag, AbilityBase ability);
            public delegate void onRemovedAbilityFromFlag(Flag flag, AbilityBase ability);
            public delegate void onFlagAddHp(Flag flag, float hpAdded);
            public delegate void onUnitExpGained(Flag flag, float newExp);
            public delegate void onUnitLevelUp(Flag flag);
            public delegate void onFlagEnterLocation(Location location, Flag flag);
            public delegate void onFlagLeaveLocation(Location location, Flag flag);
            public delegate void onGarrisonableEntranceFlagEnter(Garrisonable garrisonable, Flag flag);
            public delegate void onGarrisonableClicked(Garrisonable garrisonable, Flag flag);
            /// <summary>
            /// The default forcePosition of false applies when the delegate is invoked without that
            /// argument; CallRemoveFromGarrison always passes its own value explicitly.
            /// </summary>
            public delegate void onRemoveFromGarrison(Flag flag, bool forcePosition = false);
            public delegate void onFlagSelected(Flag flag);
            public delegate void OnSelectUnitsOfType(UnitObject unit);

            public delegate void onFlagUnselected(Flag flag);

            /// <summary>
            /// The four ability stages (cast, started, ended and cast end) each have their own
            /// event, and nothing here enforces their order.
            /// </summary>
            public delegate void onFlagAbilityCast(Flag caster, AbilityBase ability);
            public delegate void onFlagAbilityStarted(Flag caster, AbilityBase ability);
            public delegate void onFlagAbilityEnded(Flag caster, AbilityBase ability);
            public delegate void onFlagAbilityCastEnd(Flag caster, AbilityBase ability);
            public delegate void onFlagInitialised(Flag flag);

            public onUnitRecruited OnUnitRecruitedCallback;
            public onUnitBurrow onUnitBurrowCallback;
            public onFlagGivenName onFlagGivenNameCallback;
            public onFlagGaveResource OnFlagGaveResourceCallback;
            public onCaravanGaveResource OnCaravanGaveResourceCallback;
            public onPickedUpLoot OnPickedUpLootCallback;
            public onUnitOrderGiven OnUnitOrderGivenCallback;
            public onAddedAbilityToFlag OnAddedAbilityToFlagCallback;
            /// <summary>
            /// Unlike its neighbours, this field name has no Callback suffix, so subscribers must
            /// attach to it by exactly this name.
            /// </summary>
            public onRemovedAbilityFromFlag OnRemovedAbilityFromFlag;
            public onFlagAddHp OnFlagAddHpCallback;
            public onUnitExpGained OnUnitExpGainedCallback;
            public onUnitLevelUp OnUnitLevelUpCallback;
            public onFlagEnterLocation OnFlagEnterLocationCallback;
            public onFlagLeaveLocation OnFlagLeaveLocationCallback;
            public onGarrisonableEntranceFlagEnter OnGarrisonableEntranceFlagEnterCallback;
            public onGarrisonableClicked OnGarrisonableClickedCallback;
            public onRemoveFromGarrison OnRemoveFromGarrisonCallback;
            public onFlagSelected OnFlagSelectedCallback;
            public OnSelectUnitsOfType OnSelectUnitsOfTypeCallback;
            public onFlagUnselected OnFlagUnselectedCallback;
            public onFlagAbilityCast OnFlagAbilityCastCallback;
            public onFlagAbilityStarted OnFlagAbilityStartedCallback;
            public onFlagAbilityEnded OnFlagAbilityEndedCallback;
            public onFlagAbilityCastEnd OnFlagAbilityCastEndCallback;
            public onFlagInitialised OnFlagInitialisedCallback;
            public void CallOnUnitRecruitedCallback(Flag flag)
            {
                OnUnitRecruitedCallback?.Invoke(flag);
            }

            public void CallonUnitBurrow(Flag flag)
            {
                onUnitBurrowCallback?.Invoke(flag);
            }

            public void CallOnFlagGivenName(Flag flag)
            {
                onFlagGivenNameCallback?.Invoke(flag);
            }

            public void CallOnFlagGaveResourceCallback(Flag flag, System.Collections.Generic.List<ResourceAmount> resources)
            {
                OnFlagGaveResourceCallback?.Invoke(flag, resources);
            }

            public void CallOnCaravanGaveResourceCallback(Flag flag, System.Collections.Generic.List<ResourceAmount> resources)
            {
                OnCaravanGaveResourceCallback?.Invoke(flag, resources);
            }

            public void CallOnPickedUpLootCallback(Flag flag, System.Collections.Generic.List<ResourceAmount> resources)
            {
                OnPickedUpLootCallback?.Invoke(flag, resources);
            }

            public void CallOnUnitOrderGivenCallback(Flag flag)
            {
                OnUnitOrderGivenCallback?.Invoke(flag);
            }

            public void CallOnAddedAbilityToFlagCallback(Flag flag, AbilityBase ability)
            {
                OnAddedAbilityToFlagCallback?.Invoke(flag, ability);
            }
            public void CallOnRemovedAbilityFromFlag(Flag flag, AbilityBase ability)
            {
                OnRemovedAbilityFromFlag?.Invoke(flag, ability);
            }

            /// <summary>
            /// hpAdded is relayed unchanged; this class neither clamps it nor rejects zero or
            /// negative values.
            /// </summary>
            public void CallOnFlagAddHp(Flag flag, float hpAdded)
            {
                OnFlagAddHpCallback?.Invoke(flag, hpAdded);
            }

            /// <summary>
            /// newExp is passed on as given, so whether it is a total or a gain is decided by the
            /// caller.
            /// </summary>
            public void CallOnUnitExpGainedCallback(Flag flag, float newExp)
            {
                OnUnitExpGainedCallback?.Invoke(flag, newExp);
            }

            public void CallOnUnitLevelUpCallback(Flag flag)
            {
                OnUnitLevelUpCallback?.Invoke(flag);
            }

            public void CallOnFlagEnterLocation(Location location, Flag flag)
            {
                OnFlagEnterLocationCallback?.Invoke(location, flag);
            }

            public void CallOnFlagLeaveLocation(Location location, Flag flag)
            {
                OnFlagLeaveLocationCallback?.Invoke(location, flag);
            }
            public void CallGarrisonableEntranceFlagEnter(Garrisonable garrisonable, Flag flag)
            {
                OnGarrisonableEntranceFlagEnterCallback?.Invoke(garrisonable, flag);
            }

            public void CallGarrisonableClicked(Garrisonable garrisonable, Flag flag)
            {
                OnGarrisonableClickedCallback?.Invoke(garrisonable, flag);
            }
            /// <summary>
            /// forcePosition defaults to false for callers that omit it and is always passed on to
            /// handlers explicitly.
            /// </summary>
            public void CallRemoveFromGarrison(Flag flag, bool forcePosition = false)
            {
                OnRemoveFromGarrisonCallback?.Invoke(flag, forcePosition);
            }

            public void CallFlagSelected(Flag flag)
            {
                OnFlagSelectedCallback?.Invoke(flag);
            }

            public void CallOnSelectUnitsOfType(UnitObject unit)
            {
                OnSelectUnitsOfTypeCallback?.Invoke(unit);
            }
            public void CallFlagUnselected(Flag flag)
            {
                OnFlagUnselectedCallback?.Invoke(flag);
            }

            public void CallFlagAbilityCast(Flag caster, AbilityBase ability)
            {
                OnFlagAbilityCastCallback?.Invoke(caster, ability);
            }
            public void CallFlagAbilityStarted(Flag caster, AbilityBase ability)
            {
                OnFlagAbilityStartedCallback?.Invoke(caster, ability);
            }
            public void CallFlagAbilityEnded(Flag caster, AbilityBase ability)
            {
                OnFlagAbilityEndedCallback?.Invoke(caster, ability);
            }
            public void CallFlagAbilityCastEnd(Flag caster, AbilityBase ability)
            {
                OnFlagAbilityCastEndCallback?.Invoke(caster, ability);
            }
            public void CallOnFlagInitialised(Flag flag)
            {
                OnFlagInitialisedCallback?.Invoke(flag);
            }
        }

        /// <summary>
        /// Resource and fate notifications. Three fields share the parameterless OnFatePointsChange
        /// delegate type, so handlers for fate points, fate level and global gold changes receive
        /// no values and must read the current state themselves.
        /// </summary>
        public class ResourceActions
        {
            public delegate void OnBuildingProducedResource(Building building, Resource resource, int amount);
            public delegate void OnResourceChange(PlayerResource playerResource, int amount);
            public delegate void OnFatePointsChange();

            public OnBuildingProducedResource OnBuildingProducedResourceCallBack;
            public OnResourceChange OnResourceChangeCallBack;
            public OnFatePointsChange OnFatePointsChangeCallBack;
            public OnFatePointsChange OnFateLevelChangeCallBack;
            public OnFatePointsChange OnGlobalGoldChangeCallBack;

            public void CallBuildingProducedResource(Building building, Resource resource, int amount)
            {
                OnBuildingProducedResourceCallBack?.Invoke(building, resource, amount);
            }
            public void CallResourceChange(PlayerResource playerResource, int amount)
            {
                // This is the only relay in this file that checks its argument: a null
                // PlayerResource is dropped and no handler runs, so handlers may assume it is
                // non-null. The amount is not checked, so zero or negative values still reach
                // handlers.
                if (playerResource == null)
                {
                    return;
                }
                OnResourceChangeCallBack?.Invoke(playerResource, amount);
            }
            public void CallFatePointsChange()
            {
                OnFatePointsChangeCallBack?.Invoke();
            }
            public void CallFateLevelChange()
            {
                OnFateLevelChangeCallBack?.Invoke();
            }
            public void CallGlobalGoldChange()
            {
                OnGlobalGoldChangeCallBack?.Invoke();
            }
        }

        /// <summary>
        /// Card use, ability grants to units, and chaos vote events. The vote events only relay
        /// values; the vote state itself, such as who voted and the time left, is held by the
        /// callers.
        /// </summary>
        public class CardActions
        {

            public delegate void OnAddAbilityToUnit(ScriptableAbility ability, UnitObject unit);
            public delegate void OnRemoveAbilityFromUnit(ScriptableAbility ability, UnitObject unit);
            public delegate void OnCardUse(Card card);
            /// <summary>
            /// The options list is passed by reference, so every handler sees the same list
            /// instance, including any changes made by earlier handlers.
            /// </summary>
            public delegate void OnChaosCardDrop(System.Collections.Generic.List<ChaosOption> options);
            public delegate void OnChaosVoteFinished();
            /// <summary>
            /// user and vote are plain ints, and no mapping to players or options is kept here. An
            /// unvote carries the vote being withdrawn, so a handler can reduce that option's
            /// count.
            /// </summary>
            public delegate void OnChaosVoteUserVoted(int user, int vote);
            public delegate void OnChaosVoteUserUnvoted(int user, int oldVote);
            public delegate void OnChaosVoteStarted();
            /// <summary>
            /// secondsLeft is relayed once per tick; nothing here counts down or detects when it
            /// reaches zero.
            /// </summary>
            public delegate void OnChaosVoteTick(int secondsLeft);

            public OnAddAbilityToUnit OnAddAbilityToUnitCallback;
            public OnRemoveAbilityFromUnit OnRemoveAbilityFromUnitCallback;
            public OnCardUse OnCardUseCallback;
            public OnChaosCardDrop OnChaosCardDropCallback;
            public OnChaosVoteFinished OnChaosVoteFinishedCallback;
            public OnChaosVoteUserVoted OnChaosVoteUserVotedCallback;
            public OnChaosVoteUserUnvoted OnChaosVoteUserUnvotedCallback;
            public OnChaosVoteStarted OnChaosVoteStartedCallback;
            public OnChaosVoteTick OnChaosVoteTickCallback;

            public void CallOnAddAbilityToUnit(ScriptableAbility ability, UnitObject unit)
            {
                OnAddAbilityToUnitCallback?.Invoke(ability, unit);
            }
            public void CallOnRemoveAbilityFromUnit(ScriptableAbility ability, UnitObject unit)
            {
                OnRemoveAbilityFromUnitCallback?.Invoke(ability, unit);
            }

            public void CallOnCardUse(Card card)
            {
                OnCardUseCallback?.Invoke(card);
            }

            public void CallOnChaosCardDrop(System.Collections.Generic.List<ChaosOption> options)
            {
                OnChaosCardDropCallback?.Invoke(options);
            }

            public void CallOnChaosVoteFinished()
            {
                OnChaosVoteFinishedCallback?.Invoke();
            }

            public void CallOnChaosVoteUserVoted(int user, int vote)
            {
                OnChaosVoteUserVotedCallback?.Invoke(user, vote);
            }

            public void CallOnChaosVoteUserUnvoted(int user, int oldVote)
            {
                OnChaosVoteUserUnvotedCallback?.Invoke(user, oldVote);
            }

            public void CallOnChaosVoteStarted()
            {
                OnChaosVoteStartedCallback?.Invoke();
            }

            public void CallOnChaosVoteTick(int secondsLeft)
            {
                OnChaosVoteTickCallback?.Invoke(secondsLeft);
            }

        }

        /// <summary>
        /// UI-side notifications: mod upload, subscribe and update progress reported with
        /// Steamworks types, user messages, unit command clicks, key input, and settings changes.
        /// </summary>
        public class UiActions
        {
            public delegate void OnModUploadStatusChanged(string message);
            public delegate void OnUnitUiStarted(UnitUI unitUI);
            /// <summary>
            /// percent and the Steamworks EItemUpdateStatus are forwarded as reported, with no
            /// range check on percent.
            /// </summary>
            public delegate void OnModUpdateProgressChanged(float percent, EItemUpdateStatus status);
            public delegate void OnModUnsubscribedComplete(Mod mod);
            /// <summary>
            /// The Steamworks subscribe result and the bool are forwarded untouched; this class
            /// gives them no meaning of its own.
            /// </summary>
            public delegate void OnModSubscribedComplete(RemoteStorageSubscribePublishedFileResult_t arg1, bool arg2);
            public delegate void OnModUploadFinished(bool success);
            public delegate void OnCallUserMessage(string title, string message);
            public delegate void OnClickHealUnit(Flag flag);
            public delegate void OnClickUnitStop(Flag flag);
            public delegate void OnClickUnitMoveAndAttack(BattlePlayer player);
            public delegate void OnUIRefreshDemand();
            public delegate void OnKeyBindingsChange(string fieldName);
            /// <summary>
            /// KeyCode is Unity's key enum, and each call relays a single key.
            /// </summary>
            public delegate void OnInputKeyDown(KeyCode key);
            public delegate void OnCorpsePersistenceChange(int value);
            public delegate void OnDialogEnd(string dialogText);


            public OnModUploadStatusChanged OnModUploadStatusChangedCallback;
            public OnUnitUiStarted OnUnitUiStartedCallback;
            public OnModUpdateProgressChanged OnModUpdateProgressChangedCallback;
            public OnModUnsubscribedComplete OnModUnsubscribedCompleteCallback;
            public OnModSubscribedComplete OnModSubscribedCompleteCallback;
            public OnModUploadFinished OnModUploadFinishedCallback;
            public OnCallUserMessage OnCallUserMessageCallback;
            public OnClickHealUnit OnClickHealUnitCallback;
            public OnClickUnitStop OnClickUnitStopCallback;
            public OnClickUnitMoveAndAttack OnClickUnitMoveAndAttackCallback;
            public OnUIRefreshDemand OnUIRefreshDemandCallback;
            public OnKeyBindingsChange OnKeyBindingsChangeCallback;
            public OnInputKeyDown OnInputKeyDownCallback;
            public OnCorpsePersistenceChange OnCorpsePersistenceChangeCallback;
            public OnDialogEnd OnDialogEndCallback;

            public void CallOnModUploadStatusChanged(string message)
            {
                OnModUploadStatusChangedCallback?.Invoke(message);
            }

            public void CallOnUnitUiStarted(UnitUI unitUI)
            {
                OnUnitUiStartedCallback?.Invoke(unitUI);
            }

            public void CallOnModUpdateProgressChanged(float percent, EItemUpdateStatus status)
            {
                OnModUpdateProgressChangedCallback?.Invoke(percent, status);
            }
            public void CallOnModUnsubscribeComplete(Mod mod)
            {
                OnModUnsubscribedCompleteCallback?.Invoke(mod);
            }
            public void CallOnModSubscribedComplete(RemoteStorageSubscribePublishedFileResult_t arg1, bool arg2)
            {
                OnModSubscribedCompleteCallback?.Invoke(arg1, arg2);
            }
            public void CallOnModUploadFinished(bool success)
            {
                OnModUploadFinishedCallback?.Invoke(success);
            }
            public void CallOnCallUserMessage(string title, string message)
            {
                OnCallUserMessageCallback?.Invoke(title, message);
            }

            public void CallOnClickHealUnit(Flag flag)
            {
                OnClickHealUnitCallback?.Invoke(flag);
            }

            public void CallOnClickUnitStop(Flag flag)
            {
                OnClickUnitStopCallback?.Invoke(flag);
            }
            public void CallOnClickUnitMoveAndAttack(BattlePlayer player)
            {
                OnClickUnitMoveAndAttackCallback?.Invoke(player);
            }

            public void CallOnUIRefreshDemand()
            {
                OnUIRefreshDemandCallback?.Invoke();
            }

            public void CallOnKeyBindingsChange(string fieldName)
            {
                OnKeyBindingsChangeCallback?.Invoke(fieldName);
            }

            public void CallOnInputKeyDown(KeyCode key)
            {
                OnInputKeyDownCallback?.Invoke(key);
            }

            public void CallOnCorpsePersistenceChange(int value)
            {
                OnCorpsePersistenceChangeCallback?.Invoke(value);
            }

            /// <summary>
            /// The parameter is named value here, but it reaches handlers as the dialogText
            /// argument.
            /// </summary>
            public void CallOnDialogEnd(string value)
            {
                OnDialogEndCallback?.Invoke(value);
            }

        }

        /// <summary>
        /// Singleton set-up. The first manager creates every group object and claims instance, and
        /// any later copy takes the destroy path. New group objects are made only for the first
        /// copy, so handlers attached to them are kept when a scene reload brings in another
        /// manager.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                Buildings = new BuildingActions();
                Resources = new ResourceActions();
                Units = new UnitActions();
                Time = new GameTime();
                Combat = new CombatActions();
                // Once instance is set inside this branch, later Awakes see it as non-null and
                // take the destroy path.
                instance = this;
                Cards = new CardActions();
                Ui = new UiActions();
                DeckBuilding = new DeckBuildingActions();
                instance = this;
                Game = new GameActions();
                Weather = new WeatherEvents();
                GlobalSkills = new GlobalSkillActions();
            }
            else
            {
                // Destroy removes the whole GameObject, not only this component, so any other
                // components on the same object go with it. The return skips DontDestroyOnLoad for
                // the duplicate.
                Destroy(gameObject);
                return;
            }

            // Keeps this object, with all its groups and attached handlers, alive across scene
            // loads; Unity applies this only to root GameObjects.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Unity calls Start after Awake, so the groups exist when the modding API starts.
        /// SoundManager.Instance and ImageLibrary.Instance are read at this moment and handed to
        /// ModdingApi.InitApi, so they must already be set when Start runs.
        /// </summary>
        void Start()
        {
            ModdingApi.InitApi(SoltaVex.Citizens.Managers.SoundManager.SoundManager.Instance, ImageLibrary.Instance); 
        }
    }
}
