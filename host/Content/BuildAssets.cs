using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using SoltaVex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Content
{
    public static partial class Assets
    {
        /// <summary>
        /// The maps of mission selection: Map1 with the nightmare mode "Horde", and Map2, unlocked
        /// by completing Map1.
        /// </summary>
        static void MakeMaps()
        {
            var boost = Kit.Asset<Card_UnitBoost>("HordeHp_card", new { ID = "HordeHp_card", Name = "HordeHp_card_name", Description = "HordeHp_card_desc", Type = Card.CardType.PASSIVES, BoostType = Card.BoostTypes.HP, MultiplierBoost = 0.5f, Keywords = new List<string> { "KWord_GreenSkin" } });
            var horde = Kit.Asset<NightmareMode>("Mode_Horde", new { ID = "Horde", Name = "mode_horde_name", ModName = "mode_horde_name", Desc = "mode_horde_desc", Icon = Blank.Sprite, GoldPerMinuteMultiplier = 0.5f, Cards = new List<Card> { boost } });
            MapObject map1 = Kit.Asset<MapObject>("Map1", new { Scene = "Map1", Name = "map_name_1", Description = "map_descr_1", Image = Blank.Sprite, goldPerMinute = 100, Modes = new List<NightmareMode> { horde } });
            var unlock = new MapUnlockCondition { map = map1, mapCompleted = true, descriptionKey = "Condition_CompleteMap" };
            Maps = new List<MapObject>
            {
                map1,
                Kit.Asset<MapObject>("Map2", new { Scene = "Map2", Name = "map_name_2", Description = "map_descr_2", Image = Blank.Sprite, goldPerMinute = 150, unlockCondition = unlock }),
            };
            Prefabs.MissionDeck = Prefabs.MakeMissionDeck();
            Prefabs.MissionMap = Prefabs.MakeMissionMap(map1);
        }

        /// <summary>
        /// The buildings' own actions: repair, upgrade (the lumberjack has a second level), destroy
        /// with refund and recruiting at the barracks; the arrow tower's garrison, the gate (a
        /// building of its own, with its card), the town hall's add-on and market trade; and a
        /// card of supplies.
        /// </summary>
        static void MakeBuildingActions()
        {
            Building B(string id) => Buildings.First(b => b.ID == id);
            Building gate = Building("GateT1", 10000, Cost(Wood, 100, Stone, 100), 0);
            BuildingCard("GateT1");
            MakeCard<Card_Instant>("Supplies_card", Card.CardType.INSTANT, new { AddResources = true, Resources = Cost(Wood, 800, Stone, 600) });
            Units.First(u => u.ID == "Archers").CanGarrison = true;
            SecondLevel(B("LumberjackT1"), Cost(Wood, 100, Stone, 100), 8, 40);
            Buildings.ForEach(BuildingActions);
            var barrier = Prefabs.New("Barrier", gate.transform);
            var logic = Prefabs.Part<GateLogic>(gate.gameObject, new { Barrier = barrier });
            Action(gate, "OpenGate", 3, false, null, null, (logic, "OpenGate")).ShowConditions.Add(Condition(logic, "CurrentState", false));
            Action(gate, "CloseGate", 3, false, null, null, (logic, "CloseGate")).ShowConditions.Add(Condition(logic, "CurrentState", true));
            Garrison(B("ArrowTowerT1"));
            TownhallActions(B("Townhall"));
        }

        /// <summary>
        /// A building's actions: repair; but for the Townhall also upgrade (with a second level),
        /// destroy and recruiting (at a barracks).
        /// </summary>
        static void BuildingActions(Building b)
        {
            var heal = Prefabs.Part<BuildingHeal>(b.gameObject, new { _building = b });
            Action(b, "Repair", 1, true, heal, "GetCost", (heal, "StartHeal")).ClickConditions.Add(Condition(heal, "CanHeal"));
            if (b.ID == "Townhall")
            {
                return;
            }
            if (b.Levels.Count > 1)
            {
                Action(b, "Upgrade", 0, true, b, "GetCosts", (b, "Upgrade")).ShowConditions.Add(Condition(b, "HasExactLevel", 0));
            }
            Action(b, "Destroy", 2, true, null, null, (b, "GetResourcesAfterDestroy"), (b, "DestroyBuilding"));
            Recruitment recruitment = b.GetComponent<Recruitment>();
            if (recruitment != null)
            {
                ClickActions recruit = Action(b, "Recruit", 3, false, recruitment.Unit, "GetCosts");
                recruit.Name = recruitment.Unit.Name;
                recruit.Event.AddPersistentListener(recruitment, "Recruit", recruit);
                recruit.RightClickEvent.AddPersistentListener(recruitment, "CancelRecruit", recruit);
                recruit.ClickConditions.Add(Condition(recruitment.Unit, "HasCapacity"));
            }
        }

        /// <summary>
        /// A second level: its visual, upgrade costs and production.
        /// </summary>
        static void SecondLevel(Building building, List<ResourceAmount> costs, float seconds, int amount)
        {
            GameObject visual = Prefabs.New("Visual1", building.transform);
            visual.SetActive(false);
            building.Levels.Add(Kit.Fill(new BuildingLevel
            {
                Visuals = new List<Visual> { Kit.Fill(new Visual { GameObject = visual, BuildingTime = 1, DisableOnEnd = false }) },
                Costs = costs,
            }));
            UnitLevel first = building.UnitObject.Levels[0];
            building.UnitObject.Levels.Add(Kit.Fill(new UnitLevel { UnitName = first.UnitName, Health = first.Health * 1.5f, AttackCooldown = first.AttackCooldown }));
            var time = Kit.Set(Kit.Fill(new ProducedResource.ProductionTime()), new { _level = 1, _baseTime = seconds, _producedAmount = amount });
            var times = typeof(ProducedResource).GetField("_productionTimes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            ((List<ProducedResource.ProductionTime>)times.GetValue(building.GetComponent<ProducedResource>())).Add(time);
        }

        /// <summary>
        /// The arrow tower's garrison: its entrance (a trigger that takes in a squad sent there),
        /// the wall behind it with a position per soldier, and the action that takes the squad out.
        /// </summary>
        static void Garrison(Building tower)
        {
            GameObject go = Prefabs.New("Garrison", tower.transform);
            GameObject entrance = Prefabs.New("Entrance", go.transform);
            entrance.transform.localPosition = new Vector3(0, 0, -5);
            entrance.layer = Layers.NoClick;
            var box = entrance.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(3, 3, 3);
            entrance.AddComponent<Rigidbody>().isKinematic = true;
            GameObject top = Prefabs.New("Wall", go.transform);
            top.transform.localPosition = new Vector3(0, 3, 5);
            var places = Enumerable.Range(0, 12).Select(i =>
            {
                GameObject p = Prefabs.New("Place" + i, top.transform);
                p.transform.localPosition = new Vector3(i % 4 - 1.5f, 0, i / 4 - 1f);
                return p;
            }).ToList();
            GameObject remove = Prefabs.New("Ungarrison", go.transform);
            var action = Prefabs.Part<ClickActions>(remove, new { Description = "action_Ungarrison_desc", ButtonIndex = 4, CloseUIOnClick = true });
            var garrison = Prefabs.Part<Garrisonable>(go, new
            {
                OwnerBuilding = tower,
                _entrances = new List<Transform> { entrance.transform },
                _locations = new List<Transform> { top.transform },
                _spawnPositions = places,
                RemoveAction = action,
            });
            action.Event.AddPersistentListener(garrison, "RemoveFromGarrison");
            Prefabs.Part<GarrisonEntry>(entrance, new { GarrisonableParent = garrison });
        }

        /// <summary>
        /// The town hall's add-on (a watchtower raised on it) and its market: wood for gold.
        /// </summary>
        static void TownhallActions(Building townhall)
        {
            GameObject tower = Prefabs.New("Watchtower", townhall.transform);
            GameObject visual = Prefabs.New("Visual", tower.transform);
            visual.SetActive(false);
            var addOn = Prefabs.Part<ExternalBuildingUpgrade>(tower, new { Owner = townhall, Id = "Townhall_Watchtower", Costs = Cost(Wood, 100, Stone, 50), Activation = visual });
            Action(townhall, "Watchtower", 5, true, addOn, "GetCosts", (addOn, "TakeCosts"), (addOn, "Build")).ShowConditions.Add(Condition(townhall, "DoesNotHaveHasUpgrade", addOn));
            GameObject market = Prefabs.New("Market", townhall.transform);
            var costs = Prefabs.Part<CustomCosts>(market, new { Cost = Cost(Wood, 100) });
            var trade = Prefabs.Part<MarketTrade>(market, new { Resource = Gold, Amount = 50 });
            Action(townhall, "Trade", 6, false, costs, "GetCustomCost", (costs, "TakeCosts"), (trade, "AddResource"));
        }

        /// <summary>
        /// An action of a building prefab (a child under "Actions"): its costs and the calls its
        /// click makes, kept as data so that each built copy calls its own parts.
        /// </summary>
        static ClickActions Action(Building building, string name, int index, bool close, Object costs, string costMethod, params (Object target, string method)[] calls)
        {
            Transform actions = building.transform.Find("Actions") ?? Prefabs.New("Actions", building.transform).transform;
            var action = Prefabs.Part<ClickActions>(Prefabs.New(name, actions), new
            {
                Name = "action_" + name,
                Description = "action_" + name + "_desc",
                Icon = Blank.Sprite,
                ButtonIndex = index,
                CloseUIOnClick = close,
                GetCosts = new ClickActions.Costcondition { target = costs, methodName = costMethod },
            });
            foreach (var call in calls)
            {
                action.Event.AddPersistentListener(call.target, call.method);
            }
            building.Actions.Add(action);
            return action;
        }

        static ClickActions.Condition Condition(Object target, string method, params object[] args)
        {
            return new ClickActions.Condition { target = target, methodName = method, args = args };
        }
    }

    public static partial class Prefabs
    {
        public static GameObject MissionDeck, MissionMap;

        /// <summary>
        /// A deck row of mission selection: clicking it selects the deck.
        /// </summary>
        public static GameObject MakeMissionDeck()
        {
            GameObject row = New("MissionDeck", holder);
            row.AddComponent<RectTransform>();
            var deck = Kit.Fill(row.AddComponent<UI_Deck_Prefab>());
            row.AddComponent<Button>().onClick.AddPersistentListener(deck, "SelectDeck");
            row.transform.Find("selection").gameObject.SetActive(false);
            row.transform.Find("deleteDeckButton").gameObject.SetActive(false);
            return row;
        }

        /// <summary>
        /// A map row (UI_MapSelect) as mission selection lists it for a mod mission: the prefab
        /// names a built-in map until SetModMaps sets the mission.
        /// </summary>
        public static GameObject MakeMissionMap(MapObject map)
        {
            GameObject row = New("MissionMap", holder);
            row.AddComponent<RectTransform>();
            var select = row.AddComponent<UI_MapSelect>();
            Button button = row.AddComponent<Button>();
            button.onClick.AddPersistentListener(select, "Button_SelectMap");
            Kit.Fill(select, new { mapObject = map, button });
            row.transform.Find("selection").gameObject.SetActive(false);
            return row;
        }
    }
}
