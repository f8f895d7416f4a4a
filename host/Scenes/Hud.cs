/*
 * Builds the battle HUD by creating UI objects at slash-separated paths, adding components with
 * field values through Kit, and wiring button listeners to methods of the views just created.
 * Build first deactivates each root. It then builds the sections in a fixed order and reactivates
 * the roots at the end, so every component wakes together. The local helpers layer on Kit: Ui
 * makes each ancestor of a path, Add puts a component on that path, Button adds a click listener,
 * and Hide closes named children. Sections depend on each other's objects: Endings looks up the
 * UI_PausePanel that Pause created, and BattleExtras.Hud decorates the help button that Helper
 * made.
 */
using System.Collections.Generic;
using System.Linq;
using Host.Content;
using SoltaVex.BattleGame;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.UI;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// "UI SCENE" (build index 1, additive): the battle HUD, with the views the
    /// panels bind and the listeners a scene holds on its buttons.
    /// </summary>
    public static class Hud
    {
        /// <summary>
        /// Build deactivates and later reactivates exactly these names, so a root left out of this
        /// list is not held inactive by its loops.
        /// </summary>
        static readonly string[] Roots = { "EventSystem", "InputManager", "RaycastManager", "GameLog", "Dialog", "ActionCanvas", "HUD" };

        /// <summary>
        /// Roots are made inactive and woken together at the end, as when a scene file loads.
        /// </summary>
        public static void Build()
        {
            // Deactivating first means the components added below stay dormant until the final
            // loop turns the roots back on.
            foreach (string name in Roots)
            {
                Kit.Obj(name).SetActive(false);
            }
            // These three go through Kit.Add directly, not the local Add, so no chain of UI
            // objects is made for their paths.
            Kit.Add<EventSystem>("EventSystem");
            Kit.Add<InputManager>("InputManager");
            Kit.Add<RaycastManager>("RaycastManager");
            Add<GameLog>("GameLog");
            // Hide looks up the child "panel" under the DialogManager's object, so that child must
            // exist by the time Hide runs.
            Hide(Add<DialogManager>("Dialog", null, "panel"), "panel");
            ActionCanvas();
            // The canvas sits on the HUD root, and every "HUD/..." view below renders under it.
            Ui("HUD").AddComponent<Canvas>();
            Units();
            Resources();
            Timer();
            Add<UI_Weather>("HUD/Weather");
            Skills();
            // Each sprite list gets three entries of the same blank sprite (see Three).
            Add<UI_FlagIcons>("HUD/FlagIcons", new
            {
                prefab = Prefabs.FlagIcon,
                slidersSprites = Three(),
                slidersBGSprites = Three(),
                bordersSprites = Three(),
            });
            Add<UI_FloatingBarsManager>("HUD/FloatingBars", new { floatingBarPrefab = Prefabs.FloatingBar });
            Hide(Add<UI_ActionInfoBox>("HUD/InfoBox", null, "panel"), "panel");
            Cards();
            Pause();
            // After the pause menu: its Escape closes an open helper first (Start order = key order).
            Helper();
            Endings();
            Chaos();
            BattleExtras.Hud();
            // Reactivation happens only after all sections are wired, so no view starts with
            // missing references or listeners.
            foreach (string name in Roots)
            {
                Kit.Obj(name).SetActive(true);
            }
        }

        /// <summary>
        /// A UI object at a path, every part of the path with a RectTransform.
        /// </summary>
        static GameObject Ui(string path)
        {
            // Walks the path prefix by prefix. For "HUD/Timer/Speed0", it calls Kit.Ui on "HUD",
            // then "HUD/Timer", then "HUD/Timer/Speed0", and returns the object from the last
            // call.
            string[] parts = path.Split('/');
            GameObject go = null;
            for (int i = 1; i <= parts.Length; i++)
            {
                go = Kit.Ui(string.Join("/", parts.Take(i)));
            }
            return go;
        }

        /// <summary>
        /// The Ui call makes the whole ancestor chain into UI objects before the component is
        /// added. The values and inside arguments are passed to Kit.Add unchanged.
        /// </summary>
        static T Add<T>(string path, object values = null, string inside = null) where T : Component
        {
            Ui(path);
            return Kit.Add<T>(path, values, inside);
        }

        /// <summary>
        /// Several paths were already given a Button through Add in a view's field values, such as
        /// the skill buttons, so this call works on such a path a second time.
        /// </summary>
        static Button Button(string path, UnityAction action)
        {
            Button button = Add<Button>(path);
            button.onClick.AddListener(action);
            return button;
        }

        /// <summary>
        /// Hides the views that start closed (children of the component named after fields).
        /// </summary>
        static T Hide<T>(T owner, params string[] children) where T : Component
        {
            foreach (string child in children)
            {
                // Transform.Find accepts nested names such as "panel/votesPanel" and returns null
                // when nothing matches, so a missing child throws at .gameObject.
                owner.transform.Find(child).gameObject.SetActive(false);
            }
            return owner;
        }

        /// <summary>
        /// A new list is built on each call, but every entry is the same Blank.Sprite reference.
        /// </summary>
        static List<Sprite> Three()
        {
            return new List<Sprite> { Blank.Sprite, Blank.Sprite, Blank.Sprite };
        }

        /// <summary>
        /// The world-space canvas over a clicked building or slot, with its action buttons.
        /// </summary>
        static void ActionCanvas()
        {
            Canvas canvas = Ui("ActionCanvas").AddComponent<Canvas>();
            var buttons = new List<UI_ActionButton>();
            // Eight slots, Action0 to Action7. Each slot's obj field is its own GameObject, which
            // Ui returns.
            for (int i = 0; i < 8; i++)
            {
                string path = "ActionCanvas/panel/Action" + i;
                buttons.Add(Add<UI_ActionButton>(path, new { obj = Ui(path) }));
            }
            // UI_ActionCanvas is added after its eight buttons, so the list it receives already
            // holds them all.
            Hide(Add<UI_ActionCanvas>("ActionCanvas", new { canvas, ui_ActionButtons = buttons, indexForBigBG = 4, bg_scale = new Vector3(1.5f, 1, 1) }, "panel"), "panel");
        }

        /// <summary>
        /// The unit panels: mini panel on hover, unit panel with skills and orders, selected
        /// units, formations and the hero.
        /// </summary>
        static void Units()
        {
            Hide(Add<UI_MiniUnitPanel>("HUD/MiniUnitPanel", null, "panel"), "panel");
            var skills = new List<UI_SkillButton>();
            // Four unit skills, numbered from 1. For i = 2, the binding field is "Skill_2" and the
            // inner paths start with "HUD/UnitPanel/panel/skillsPanel/Skill2/panel".
            for (int i = 1; i <= 4; i++)
            {
                string p = "HUD/UnitPanel/panel/skillsPanel/Skill" + i + "/panel";
                var skill = Add<UI_SkillButton>("HUD/UnitPanel/panel/skillsPanel/Skill" + i, new
                {
                    keyBindingsField = "Skill_" + i,
                    icon = Add<Image>(p + "/icon"),
                    button = Add<Button>(p + "/button"),
                    iconObj = Ui(p + "/iconObj"),
                    slider = Add<Image>(p + "/slider"),
                    shortcutText = Add<TextMeshProUGUI>(p + "/shortcutText"),
                });
                Button(p + "/button", skill.UseAbility);
                skills.Add(skill);
            }
            // The unit panel is added after its skill buttons exist, and it is given the filled
            // list.
            var unitPanel = Add<UI_UnitPanel>("HUD/UnitPanel", new { skillButtons = skills }, "panel");
            Button("HUD/UnitPanel/panel/recruitNewUnitButton", unitPanel.Button_RecruitNewUnit);
            Button("HUD/UnitPanel/panel/Button_UnitStop", unitPanel.Button_UnitStop);
            Button("HUD/UnitPanel/panel/Button_MoveAndAttack", unitPanel.Button_MoveAndAttack);
            Button("HUD/UnitPanel/panel/Button_ReturnToBarrack", unitPanel.Button_ReturnToBarrack);
            Button("HUD/UnitPanel/panel/Button_Stance", unitPanel.SetGuardStance);
            // The panel is hidden only after all of its order buttons have been wired.
            Hide(unitPanel, "panel");

            var selected = new List<UI_SelectedUnitPrefab>();
            // Twelve selection slots, Unit0 to Unit11, each starting with its own panel hidden.
            for (int i = 0; i < 12; i++)
            {
                string path = "HUD/SelectedUnits/Unit" + i;
                selected.Add(Hide(Add<UI_SelectedUnitPrefab>(path, null, "panel"), "panel"));
            }
            // The selected-units panel needs the finished slot list, and each slot needs the
            // panel. So the back-reference is set in a second pass through Kit.Set.
            var panel = Add<UI_SelectedUnitsPanel>("HUD/SelectedUnits", new { prefabs = selected });
            foreach (UI_SelectedUnitPrefab prefab in selected)
            {
                Kit.Set(prefab, new { uI_SelectedUnitsPanel = panel });
            }
            Hide(panel, "formationButtons");

            var formation = Add<UI_FormationButton>("HUD/Formation", new { formationSprites = Three() });
            Button("HUD/Formation/Button_Open", formation.OpenPanel);
            Button("HUD/Formation/backButton", formation.ClosePanel);
            // Copying i into index matters here. A for-loop variable is shared across iterations,
            // so without the copy all three lambdas would see 3 and call SetFormation(3).
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                Button("HUD/Formation/formationsPanel/Formation" + i, () => formation.SetFormation(index));
            }
            Hide(formation, "formationsPanel", "backButton");

            Hide(Add<UI_HeroPanel>("HUD/Hero", null, "panel"), "panel");
        }

        /// <summary>
        /// One resource view per shown resource; flags show their capacity.
        /// </summary>
        static void Resources()
        {
            // Six resources are shown, each at "HUD/Resources/" plus its Name. Only the flag
            // resource gets showCapacity true.
            foreach (var res in new[] { Assets.Gold, Assets.Wood, Assets.Stone, Assets.Iron, Assets.Mana, Assets.Flag })
            {
                Add<UI_Resource>("HUD/Resources/" + res.Name, new { resource = res, showCapacity = res == Assets.Flag });
            }
        }

        /// <summary>
        /// The clock with one toggle per game speed and the faster and slower buttons.
        /// </summary>
        static void Timer()
        {
            var group = Add<ToggleGroup>("HUD/Timer");
            var toggles = new List<ToggleScript>();
            // The toggle list is handed to UI_Timer while still empty, and the loop below fills
            // it.
            var timer = Add<UI_Timer>("HUD/Timer", new { toggleScripts = toggles });
            // Five speeds, Speed0 to Speed4, all in one ToggleGroup. A toggle change goes to its
            // ToggleScript, whose UnityEvent calls SetTimeSpeed with that toggle's index.
            for (int i = 0; i < 5; i++)
            {
                int index = i;
                string path = "HUD/Timer/Speed" + i;
                Toggle toggle = Add<Toggle>(path);
                toggle.group = group;
                var onSpeed = new UnityEvent();
                onSpeed.AddListener(() => timer.SetTimeSpeed(index));
                var script = Add<ToggleScript>(path, new { toggle, unityEvent = onSpeed });
                toggle.onValueChanged.AddListener(script.OnToggleValueChanged);
                toggles.Add(script);
            }
            // Toggles[2] is the Speed2 toggle. It is switched on through SetOnWithoutNotify rather
            // than by setting the toggle directly.
            toggles[2].SetOnWithoutNotify();
            Button("HUD/Timer/Button_Faster", timer.Button_IncreseGameSpeed);
            Button("HUD/Timer/Button_Slower", timer.Button_DecreseGameSpeed);
        }

        /// <summary>
        /// Global skill slots, keyed 1 to 4 with the global-skill modifier key.
        /// </summary>
        static void Skills()
        {
            var slots = new List<UI_GlobalSkill>();
            // Four global skill slots, numbered from 1. For i = 3, the binding field is
            // "GlobalSkill_3" and the inner paths are under "HUD/GlobalSkills/Skill3/panel".
            for (int i = 1; i <= 4; i++)
            {
                string p = "HUD/GlobalSkills/Skill" + i + "/panel";
                var slot = Add<UI_GlobalSkill>("HUD/GlobalSkills/Skill" + i, new
                {
                    keyBindingsField = "GlobalSkill_" + i,
                    button = Add<Button>(p + "/button"),
                    icon = Add<Image>(p + "/icon"),
                    cooldownImage = Add<Image>(p + "/cooldownImage"),
                    cooldownText = Add<TextMeshProUGUI>(p + "/cooldownText"),
                    selectedFrame = Ui(p + "/selectedFrame"),
                });
                Button(p + "/button", slot.SelectSkill);
                slots.Add(Hide(slot, "panel"));
            }
            // The container panel is added after the slots and receives all four of them.
            Add<UI_GlobalSkillsPanel>("HUD/GlobalSkills", new { prefabs = slots });
        }

        static void Helper()
        {
            const string P = "HUD/Helper/panel";
            var helper = Add<UI_HelperPanel>("HUD/Helper", new
            {
                tips = Assets.Tips,
                text_Name = Add<TextMeshProUGUI>(P + "/text_Name"),
                text_Description = Add<TextMeshProUGUI>(P + "/text_Description"),
                icon = Add<Image>(P + "/icon"),
            });
            // BattleExtras.Hud, which runs later in Build, adds a hover description to this same
            // Button_Help path.
            Button("HUD/Helper/Button_Help", helper.ShowPanel);
            Button("HUD/Helper/panel/Button_Next", helper.Button_NextTip);
            Button("HUD/Helper/panel/Button_Prev", helper.Button_PrevTip);
            Button("HUD/Helper/panel/Button_Close", helper.HidePanel);
            Hide(helper, "panel");
        }

        /// <summary>
        /// The active-cards panel and the fate draw with its cards, draw and reroll buttons.
        /// </summary>
        static void Cards()
        {
            var big = Add<UI_Card_Prefab>("HUD/Cards/bigCardObj/BigCard");
            // BigCard lives under bigCardObj, and the panel receives both the card component and
            // its parent object.
            var cards = Add<UI_CardPanel>("HUD/Cards", new { uiCardPrefab = Prefabs.UiCard, bigCard = big, bigCardObj = Ui("HUD/Cards/bigCardObj") });
            Button("HUD/Cards/Button_Cards", cards.ShowPanel);
            Button("HUD/Cards/panel/Button_Close", cards.HidePanel);
            // The card list and the enlarged card both start closed.
            Hide(cards, "panel", "bigCardObj");

            var drawn = new List<UI_Card_Prefab>();
            // Three drawn cards. Each card's own object is also its button, and a click goes to
            // that card's Click.
            for (int i = 0; i < 3; i++)
            {
                string path = "HUD/FateDraw/panel/Card" + i;
                var card = Add<UI_Card_Prefab>(path, new { obj = Ui(path) });
                Button(path, card.Click);
                drawn.Add(card);
            }
            const string R = "HUD/FateDraw/panel/rerollPanel";
            // The reroll button is referenced here and wired separately below through the same R
            // path.
            var fate = Add<UI_FateDrawPanel>("HUD/FateDraw", new
            {
                canvasGroup = Add<CanvasGroup>("HUD/FateDraw/panel"),
                ui_Cards = drawn,
                reRollButton = Add<Button>(R + "/reRollButton"),
                rerollPanel = Ui(R),
                reRollText = Add<TextMeshProUGUI>(R + "/reRollText"),
                reRollCostText = Add<TextMeshProUGUI>(R + "/reRollCostText"),
                cardAnimsSpeed_Show = 0.3f,
                cardAnimsSpeed_Hide = 0.3f,
                fateSphere = Ui("HUD/FateDraw/fateButton/fateSphere"),
            });
            Button("HUD/FateDraw/fateButton", fate.ShowPanel);
            Button(R + "/reRollButton", fate.Button_Reroll);
            // Both the draw panel and the fate button start hidden.
            Hide(fate, "panel", "fateButton");
        }

        /// <summary>
        /// The pause menu (continue, restart, settings, main menu, give up), its settings and
        /// key-binding panels, and the soft-pause banner.
        /// </summary>
        static void Pause()
        {
            // The settings panel comes from the menu scene's builder, with its main panel, raycast
            // blocker and key-binding panel closed.
            var settings = Hide(Menu.SettingsPanel("HUD/Pause/panel/Settings"), "mainPanel", "raycastBlocker", "kbPanel");
            var pause = Add<UI_PausePanel>("HUD/Pause", new
            {
                panel = Ui("HUD/Pause/panel"),
                pausePanel = Ui("HUD/Pause/panel/pausePanel"),
                keybiningsPanel = Ui("HUD/Pause/panel/KeyBindings"),
                settingsPanel = settings,
            });
            Button("HUD/Pause/panel/pausePanel/Button_Continue", pause.Button_Continue);
            Button("HUD/Pause/panel/pausePanel/Button_Restart", pause.Button_Restart);
            Button("HUD/Pause/panel/pausePanel/Button_Settings", pause.Button_Settings);
            Button("HUD/Pause/panel/pausePanel/Button_MainMenu", pause.Button_MainMenu);
            Button("HUD/Pause/panel/pausePanel/Button_GiveUp", pause.Button_GiveUp);
            Button("HUD/Pause/panel/Settings/mainPanel/Button_Close", pause.Button_CloseSettings);
            Hide(pause, "panel", "softPause");
            // The KeyBindings object is deactivated on its own, in addition to the Hide calls
            // above.
            Kit.Obj("HUD/Pause/panel/KeyBindings").SetActive(false);
        }

        /// <summary>
        /// Victory or defeat banner, the game-over statistics and the welcome panel.
        /// </summary>
        static void Endings()
        {
            // Endings reuses the pause panel's methods, so Pause must run first. Otherwise
            // GetComponent finds nothing and wiring the buttons below fails.
            var pause = Kit.Obj("HUD/Pause").GetComponent<UI_PausePanel>();
            var gameOver = Hide(Add<UI_GameOverPanel>("HUD/GameOver", null, "panel"), "panel");
            Button("HUD/GameOver/panel/Button_MainMenu", pause.Button_MainMenu);
            Button("HUD/GameOver/panel/Button_Restart", pause.Button_Restart);
            // The victory banner holds a reference to the game-over panel made just above.
            Hide(Add<UI_VictoryPanel>("HUD/Victory", new { gameOverPanel = gameOver }, "panel"), "panel");
            var welcome = Add<UI_WelcomePanel>("HUD/Welcome", new
            {
                text_title = Add<TextMeshProUGUI>("HUD/Welcome/panel/text_title"),
                text_description = Add<TextMeshProUGUI>("HUD/Welcome/panel/text_description"),
            });
            Button("HUD/Welcome/panel/Button_Close", welcome.ClosePanel);
            Hide(welcome, "panel");
        }

        /// <summary>
        /// Chaos cards (clicked or voted) and the active chaos effects.
        /// </summary>
        static void Chaos()
        {
            var cards = new List<UI_ChaosCard_Prefab>();
            for (int i = 0; i < 3; i++)
            {
                // Each chaos card has a panel path p and a vote sub-panel v inside it. For i = 1,
                // p is "HUD/Chaos/panel/Card1/panel".
                string p = "HUD/Chaos/panel/Card" + i + "/panel", v = p + "/VotePanel";
                var card = Add<UI_ChaosCard_Prefab>("HUD/Chaos/panel/Card" + i, new
                {
                    text_title = Add<TextMeshProUGUI>(p + "/text_title"),
                    text_descr = Add<TextMeshProUGUI>(p + "/text_descr"),
                    image = Add<Image>(p + "/image"),
                    button = Add<Button>(p + "/button"),
                    VotePanel = Ui(v),
                    VotesAmount = Add<TextMeshProUGUI>(v + "/VotesAmount"),
                    VotesAmountGO = Ui(v + "/VotesAmount"),
                });
                Button(p + "/button", card.Click);
                cards.Add(card);
            }
            // The nested name "panel/votesPanel" hides the votes panel inside panel, so both start
            // closed.
            Hide(Add<UI_ChaosCardsPanel>("HUD/Chaos", new
            {
                canvasGroup = Add<CanvasGroup>("HUD/Chaos/panel"),
                chaosCards = cards,
                votesPanel = Ui("HUD/Chaos/panel/votesPanel"),
                votesSlider = Add<Image>("HUD/Chaos/panel/votesPanel/votesSlider"),
            }), "panel", "panel/votesPanel");
            // The effects panel is not hidden. It only receives the prefab for its entries.
            Add<UI_ChaosEffectsPanel>("HUD/ChaosEffects", new { prefab = Prefabs.ChaosEffect });
        }
    }
}
