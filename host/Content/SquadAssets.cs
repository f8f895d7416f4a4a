using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Enums;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace Host.Content
{
    /// <summary>
    /// Squad content: the hero's abilities (one per kind of target, a lifesteal; a ticking one that a
    /// hero card can add, as the hero has room for one more skill), shieldbearers that parry and
    /// strike back, with a second level, and charging knights, each recruited at its own barracks;
    /// brigands that drop loot and come with Map1's second wave, soldiers without an animator for
    /// missile units, the arrow tower's weapon and the cast objects of the fire rain and lightning
    /// global skills.
    /// </summary>
    public static partial class Assets
    {
        public static List<ScriptableAbility> Abilities;
        static Building KnightHall, Guardhouse;
        static readonly string[] TroopSlots = { "Barracks", "Tower", "TowerTwo" };

        static void MakeSquads()
        {
            UnitObject U(string id) => Units.First(u => u.ID == id);
            var summon = Ability("Skill_Summon", true, new AbilityProperties
            {
                IsTargetable = true, PrimaryTargetCast = CastTarget.Position, CastRange = 40, CastRangeEffect = 4, CooldownSeconds = 30,
                SummonDatas = { new SummonData { SummonItems = { new SummonItem { UnitToSummon = U("Swordsmen"), Id = "guard", KillOnOwnerDeath = true } } } },
            });
            var heal = Ability("Skill_Heal", true, new AbilityProperties
            {
                IsTargetable = true, PrimaryTargetCast = CastTarget.AllyFlag, CastRange = 40, CooldownSeconds = 20,
                AreaHealDatas = { new AreaHealthData { _affectCaster = true, _affectFriends = true, _range = 20, _healType = DataType.FlatValue, _healValue = 150 } },
            });
            var bash = Ability("Skill_Bash", true, new AbilityProperties
            {
                IsTargetable = true, PrimaryTargetCast = CastTarget.EnemyFlag, CastRange = 40, CooldownSeconds = 20,
                StatusDatas = { new StatusData { TargetCast = Target.CastOnTargetFlag, AffectTarget = true, Status = "Stunned", OverrideDuration = true, Duration = 3 } },
                DpsDatas = { new DpsData { TargetCast = Target.CastOnTargetFlag, DamagePerSecond = 20, Duration = 3, DamageType = "Fire", EffectId = "Fire" } },
            });
            var warCry = Ability("Skill_WarCry", true, new AbilityProperties
            {
                IsTickAbility = true, TickRateInSeconds = 2, CooldownSeconds = 30, CastDuration = 5,
                ModDatas = { new ModData { AffectSelf = true, AffectFriends = true, Range = 20, Modifiers = { new UnitAbilityModifier { Id = "WarCry", Name = "mod_WarCry", ModType = ModifierType.DamageAmplification, Percentage = 50, AppliesToUnitWithKeyword = "ANY", DamageDealerKeyword = "ANY" } } } },
                RewardDatas = { new RewardData { Rewards = { new ResourceAmount { Resource = Gold, Amount = 10, Chance = 100 } } } },
            });
            var lifesteal = Ability("Passive_Lifesteal", false, new AbilityProperties
            {
                Type = AbilityType.Passive, CastOnAttack = true,
                LifestealDatas = { new LifestealData { DamageType = DataType.Percentile, Value = 10 } },
            });
            var parry = Ability("Passive_Parry", false, new AbilityProperties
            {
                Type = AbilityType.Passive, CastOnAdd = true,
                StatusDatas = { new StatusData { AffectCaster = true, Status = "Parry", Values = { 101 }, IsPermanent = true } },
            });
            // The melee blows taken are answered with 30 damage.
            var counter = Ability("Passive_CounterAttack", false, new AbilityProperties
            {
                Type = AbilityType.Passive, CastOnAdd = true,
                StatusDatas = { new StatusData { AffectCaster = true, Status = "CounterAttack", Values = { 30, 100 }, IsPermanent = true } },
            });
            U("Tank_Hero").Levels[0].Abilities.AddRange(new[] { summon, heal, bash, lifesteal });

            GameObject bare = BareSoldier();
            U("Archers").SubUnitPrefab = bare;
            U("Goblin_Archer_enemy").SubUnitPrefab = bare;
            var shields = Unit("Shieldbearers", UnitFormationName.HumanDefault, 8, 60, 10, 2, 16, new { KeyWords = new List<string> { "KWord_Human" }, Costs = Cost(Gold, 50), RecruitmentTime = 5f });
            shields.Levels[0].Abilities.AddRange(new[] { parry, counter });
            shields.Levels.Add(Kit.Fill(new UnitLevel { UnitName = "unit_Shieldbearers", RequiredExp = 5, Health = 70, Damage = 12, MovementSpeed = 4, AttackRange = 2, AggroRange = 16, AttackCooldown = 1.5f, Abilities = { parry, counter } }));
            var knights = Unit("Knights", UnitFormationName.HumanDefault, 6, 80, 12, 2, 30, new { KeyWords = new List<string> { "KWord_Human", "KWord_Charge" }, Costs = Cost(Gold, 60), RecruitmentTime = 5f });
            knights.SubUnitPrefab = bare;
            Kit.Set(knights.Levels[0], new { ChargeDistance = 25f, ChargeSpeedBonus = 50f, MovementSpeed = 6f });
            GameObject loot = Prefabs.Blank("Loot");
            Prefabs.Part<FlagPickupItem>(loot);
            loot.AddComponent<SphereCollider>().isTrigger = true;
            loot.AddComponent<Rigidbody>().isKinematic = true;
            var brigand = Unit("Brigand_enemy", UnitFormationName.OrcDefault, 8, 60, 6, 2, 14, new
            {
                KeyWords = new List<string> { "KWord_Small" },
                PointsPerUnit = 5,
                MinSquadSize = 4,
                MaxSquadSize = 8,
                PickupItemVisual = loot,
                PossibleRewards = new List<CaravanReward> { new CaravanReward { Probability = 1, Reward = Cost(Gold, 40) } },
            });
            brigand.SubUnitPrefab = bare;
            brigand.Levels[0].DefenceModifiers.AddRange(new[] { new DamageOutputModifier { Keyword = "KWord_Human", Percentage = 50 }, new DamageOutputModifier { Keyword = "Fire", Percentage = 50 } });
            Abilities = new List<ScriptableAbility> { summon, heal, bash, warCry, lifesteal, parry, counter };
            Waves[1].Definitions.Add(new EnemyWave.Definition { Enemy = brigand });
            KnightHall = Hall("KnightsBarracksT1", "Knights");
            Guardhouse = Hall("ShieldbearersBarracksT1", "Shieldbearers");

            Building tower = Buildings.First(b => b.ID == "ArrowTowerT1");
            GameObject top = Prefabs.New("Weapon", tower.transform);
            top.transform.localPosition = new Vector3(0, 6, 0);
            tower.BuildingWeapons.Add(Prefabs.Part<BuildingWeapon>(top, new
            {
                Missile = Prefabs.Arrow.GetComponent<Missile>(), MissileReleasePosition = top.transform, Damage = 25f, Cooldown = 2f,
                MinimumDistance = 0f, MaximumDistance = 25f, AttackClosest = true, AttackRandom = false,
            }));
            CastObjects();
        }

        /// <summary>
        /// A barracks of one squad unit with its actions, and its card, which a new profile owns.
        /// </summary>
        static Building Hall(string id, string unit)
        {
            Building hall = Building(id, 6000, Cost(Wood, 200, Stone, 100), 2);
            Barracks(hall, unit);
            BuildingActions(hall);
            OwnedCards.Add(BuildingCard(id));
            return hall;
        }

        /// <summary>
        /// The buildings a slot offers, one for each of the action canvas's eight buttons: the
        /// barracks and tower slots offer the knight hall and the guardhouse on the buttons where the
        /// others offer the lumberjack and the stonecutter.
        /// </summary>
        public static IEnumerable<Building> SlotBuildings(string slot)
        {
            bool troops = TroopSlots.Contains(slot);
            return Buildings.Where(b => b.ID != "Townhall" && b != KnightHall && b != Guardhouse)
                .Select(b => !troops ? b : b.ID == "LumberjackT1" ? KnightHall : b.ID == "StonecutterT1" ? Guardhouse : b);
        }

        /// <summary>
        /// A ScriptableAbility; its properties get the serializer's defaults for what is not given.
        /// </summary>
        static ScriptableAbility Ability(string id, bool showInUi, AbilityProperties properties)
        {
            return Kit.Asset<ScriptableAbility>(id, new { Id = id, ShowInUi = showInUi, Description = id + "_desc", Icon = Blank.Sprite, Properties = Kit.Fill(properties) });
        }

        /// <summary>
        /// A soldier without an animator: attacks end at once and missiles leave at once, as the
        /// code does when no clip raises the animation events.
        /// </summary>
        static GameObject BareSoldier()
        {
            GameObject go = Prefabs.Blank("BareSoldier");
            go.AddComponent<CapsuleCollider>();
            var audio = go.AddComponent<AudioSource>();
            Prefabs.Part<SubUnit>(go, new { AudioSource = audio, SoldierAnimation = Prefabs.Part<SoldierAnimation>(go) });
            return go;
        }

        /// <summary>
        /// The cast objects of two global skills (when no one set them): the fire rain's burning
        /// area and the lightning pylon whose trigger strikes enemy flags inside.
        /// </summary>
        static void CastObjects()
        {
            GlobalSkill fire = GlobalSkills.First(s => s.Name == "GlobalSkill_FireRain");
            GameObject rain = Prefabs.Blank("FireRain");
            Area(rain, 8);
            Prefabs.Part<FireRain>(rain, new { Fire = Prefabs.New("Fire", rain.transform), FireTwo = Prefabs.New("FireTwo", rain.transform) });
            rain.transform.Find("Fire").gameObject.SetActive(false);
            rain.transform.Find("FireTwo").gameObject.SetActive(false);
            fire.OnCastGameObject ??= rain;
            fire.OnClickGameObject ??= Prefabs.Blank("FireRainPreview");

            GlobalSkill lightning = GlobalSkills.First(s => s.Name == "GlobalSkill_Lightning");
            GameObject pylon = Prefabs.Blank("Pylon");
            var levels = new[] { "LevelOne", "LevelTwo", "LevelThree" }.Select(n => Prefabs.New(n, pylon.transform)).ToList();
            levels.ForEach(l => l.SetActive(false));
            Prefabs.Part<Pylon>(pylon, new { LevelOne = levels[0], LevelTwo = levels[1], LevelThree = levels[2] });
            GameObject strike = Prefabs.New("Strike", pylon.transform);
            Area(strike, 10);
            Prefabs.Part<DamagePylon>(strike, new { Unit = Units.First(u => u.ID == "Archers"), Cooldown = 1f, MaxHitFlags = 2, DamageType = "StandardPlayer", VisualDamagePrefab = Prefabs.Blank("LightningHit") });
            lightning.OnCastGameObject ??= pylon;
            lightning.OnClickGameObject ??= Prefabs.Blank("LightningPreview");
        }

        /// <summary>
        /// A trigger sphere that notices flags entering it (kinematic body, not clickable).
        /// </summary>
        static void Area(GameObject go, float radius)
        {
            go.layer = Layers.NoClick;
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
            go.AddComponent<Rigidbody>().isKinematic = true;
        }
    }
}
