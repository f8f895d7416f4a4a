using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host.Scenes;
using Pathfinding;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Troops;
using SoltaVex.UI;
using UnityEngine;

namespace Host.Content
{
    /// <summary>
    /// The battle prefabs: the flag, soldiers, the order flag, missiles and the pooled objects of
    /// the map's ObjectFactory, and the HUD's cloned views.
    /// </summary>
    public static partial class Prefabs
    {
        public static GameObject Flag, OrderFlag, Soldier, BuildingCore, Banner, Arrow;
        public static GameObject UnitUi, FloatingBar, SelectionCube, LoudSound, Impact, Fire;
        public static GameObject UiCard, FlagIcon, ChaosEffect;

        static partial void MakeBattle()
        {
            Flag = MakeFlag();
            OrderFlag = MakeOrderFlag();
            Soldier = MakeSoldier("Soldier", true);
            BuildingCore = MakeSoldier("BuildingCore", false);
            Banner = MakeSoldier("Banner", true);
            Banner.GetComponent<SubUnit>().BannerCarrier = true;
            Arrow = Blank("Arrow");
            Part<Missile>(Arrow);
            UnitUi = Blank("UnitUi");
            UnitUi.AddComponent<RectTransform>();
            // The unit bar is clickable: one click selects its flag, a double click all of its type.
            UnitUi.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(Kit.Fill(UnitUi.AddComponent<UnitUI>()), "Click");
            FloatingBar = Ui("FloatingBar");
            Kit.Fill(FloatingBar.AddComponent<UI_FloatingBar>());
            SelectionCube = Blank("SelectionCube");
            SelectionCube.layer = Layers.NoClick;
            LoudSound = Blank("LoudSound");
            LoudSound.AddComponent<AudioSource>();
            Impact = Blank("Impact");
            Fire = Blank("Fire");
            UiCard = Ui("UiCard");
            Kit.Fill(UiCard.AddComponent<UI_Card_Prefab>(), new { obj = UiCard });
            FlagIcon = Ui("FlagIcon");
            Kit.Fill(FlagIcon.AddComponent<UI_FlagIcon_Prefab>(), new { obj = FlagIcon, trans = FlagIcon.transform });
            ChaosEffect = Ui("ChaosEffect");
            Kit.Fill(ChaosEffect.AddComponent<UI_ChaosEffect>());
        }

        /// <summary>
        /// The flag: formations with anchors for every formation name (kept inactive: only their
        /// places are read), the range checkers, the path-finding parts and a hidden BuildingUI
        /// that building flags show.
        /// </summary>
        static GameObject MakeFlag()
        {
            GameObject go = Blank("Flag");
            go.AddComponent<SphereCollider>().radius = 3f;
            var audio = go.AddComponent<AudioSource>();
            go.AddComponent<FollowerEntity>();
            go.AddComponent<AIDestinationSetter>();
            var formations = new List<UnitFormation>();
            foreach (string name in Enum.GetNames(typeof(UnitFormationName)))
            {
                Transform f = New("Formation_" + name, go.transform).transform;
                var anchors = new List<Transform>();
                for (int i = 0; i < 16; i++)
                {
                    Transform a = New("Anchor" + i, f).transform;
                    a.localPosition = new Vector3((i % 4 - 1.5f) * 1.5f, 0, -(i / 4) * 1.5f);
                    anchors.Add(a);
                }
                Transform banner = New("BannerAnchor", f).transform;
                banner.localPosition = new Vector3(0, 0, 1.5f);
                formations.Add(new UnitFormation { Name = name, BannerAnchor = banner, Anchors = anchors });
                f.gameObject.SetActive(false);
            }
            Flag flag = Part<Flag>(go, new { Formations = formations, AudioSource = audio });
            flag.AggroRange = Part<AggroRange>(New("AggroRange", go.transform), new { Parent = flag });
            flag.MeleeRange = Part<MeleeRange>(New("MeleeRange", go.transform), new { Parent = flag });
            GameObject ui = New("BuildingUI", go.transform);
            ui.AddComponent<RectTransform>();
            Kit.Fill(ui.AddComponent<BuildingUI>(), new { flag });
            ui.transform.Find("productionBar").gameObject.SetActive(false);
            ui.SetActive(false);
            return go;
        }

        /// <summary>
        /// The order marker shown at a selected flag's target: one visual per kind of order.
        /// </summary>
        static GameObject MakeOrderFlag()
        {
            GameObject go = Blank("OrderFlag");
            go.layer = Layers.NoClick;
            var kinds = new[]
            {
                new[] { "MoveToPosition", "ReturnToPreAggroPosition" },
                new[] { "MoveAndAttack", "AggroAttack" },
                new[] { "AttackEnemy" },
                new[] { "GoToGarrison" },
            };
            var flags = kinds.Select(orders => new OrderFlagType
            {
                Orders = orders.ToList(),
                Visual = New(orders[0], go.transform),
            }).ToList();
            Part<OrderFlag>(go, new { Flags = flags });
            return go;
        }

        /// <summary>
        /// A soldier: SubUnit with its animation, an Animator and (for clickable ones) a collider.
        /// </summary>
        static GameObject MakeSoldier(string name, bool collider)
        {
            GameObject go = Blank(name);
            var audio = go.AddComponent<AudioSource>();
            go.AddComponent<Animator>();
            if (collider)
            {
                go.AddComponent<CapsuleCollider>();
            }
            var anim = Part<SoldierAnimation>(go);
            Part<SubUnit>(go, new { AudioSource = audio, SoldierAnimation = anim });
            return go;
        }

        /// <summary>
        /// A UI prefab: an object under the holder with a RectTransform.
        /// </summary>
        static GameObject Ui(string name)
        {
            GameObject go = Blank(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>
        /// Adds a component as a prefab or scene file holds it: the serializer's data defaults
        /// (lists, strings, [Serializable] classes) and the given values; references to objects
        /// stay as given (no child views are made).
        /// </summary>
        public static T Part<T>(GameObject go, object values = null) where T : Component
        {
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Kit.Set(c, values);
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                    {
                        f.SetValue(c, "");
                    }
                    else if (ft.IsArray)
                    {
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                    }
                    else if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsClass
                        && ft.IsDefined(typeof(SerializableAttribute)) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        f.SetValue(c, Kit.Fill(Activator.CreateInstance(ft)));
                    }
                }
            }
            return c;
        }
    }
}
