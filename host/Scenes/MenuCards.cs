/*
 * Builds the main menu's card screens in code, as the two partial parts DeckScreens and
 * ShopScreens that Menu.Build calls after it has made the main menu. Each screen builder makes its
 * objects by path through the local Ui and Add helpers, so every level of a path gets a
 * RectTransform except the shop's world roots. Kit.Add then fills each component with the named
 * field values and the serializer's defaults. Buttons get the screen's methods as click listeners.
 * Finally each panel is switched off, so it starts hidden until one of those listeners shows it.
 */
using System.Collections.Generic;
using System.Linq;
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.Citizens.UI;
using SoltaVex.UI;
using SoltaVex.Wikipedia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The card screens of the main menu: card library with deck editor and heroes, spell book,
    /// card shop, tech tree, promo codes and encyclopedia, each opened by a main-menu button.
    /// </summary>
    public static partial class Menu
    {
        const string Buttons = "Canvas/MainMenu/mainMenuButtons/";

        static partial void DeckScreens()
        {
            // The main menu view must already exist here; Menu.Build adds it before calling this
            // part, and the method groups taken from it below need a live instance.
            UI_MainMenu menu = Kit.Obj("Canvas/MainMenu").GetComponent<UI_MainMenu>();
            InfoPanel();
            UI_CardLibraryPanel library = Library();
            // The two listeners run in this order: the library opens first, then the main menu
            // hides.
            Button(Buttons + "Button_Library", library.ShowPanel, menu.HideMainMenu);
            SpellBook();
        }

        static partial void ShopScreens()
        {
            UI_MainMenu menu = Kit.Obj("Canvas/MainMenu").GetComponent<UI_MainMenu>();
            UI_CardShop shop = Shop(menu);
            Button(Buttons + "Button_Shop", shop.ShowShop);
            UI_TownHallUpgrades techTree = TechTree(menu);
            Button(Buttons + "Button_TechTree", techTree.ShowShop, menu.HideMainMenu);
            // Promo codes sit on their own canvas child, outside the main menu object.
            const string P = "Canvas/PromoCodes";
            var input = Add<TMP_InputField>(P + "/inputField");
            // The input's text component is set after Kit.Add has filled the field. It points at
            // the "Text" child made here.
            input.textComponent = Add<TextMeshProUGUI>(P + "/inputField/Text");
            // Each anonymous property must match a field name on the component or one of its
            // bases. Otherwise Kit.Set throws MissingFieldException.
            var promo = Add<UI_PromoCodes>(P, new { inputField = input, UI_MainMenu = menu });
            Button(P + "/Button_Confirm", promo.Button_Confirm);
            Wikipedia wiki = Wiki();
            Button(Buttons + "Button_Wiki", wiki.ShowPanel);
        }

        /// <summary>
        /// The hover panel the menu's cards, decks and heroes share.
        /// </summary>
        static void InfoPanel()
        {
            const string P = "Canvas/InfoPanel/panel";
            Add<UI_MenuInfoPanel>("Canvas/InfoPanel", new
            {
                panel = Ui(P),
                title = Add<TextMeshProUGUI>(P + "/title"),
                desc = Add<TextMeshProUGUI>(P + "/desc"),
            });
            // The panel is switched off only after its views are made. The views therefore exist
            // but start hidden.
            Kit.Obj(P).SetActive(false);
        }

        /// <summary>
        /// Library: filters, cards, the deck list; the deck editor with title, six starting slots,
        /// deck cards with drop places, heroes and the deck's global skills.
        /// </summary>
        static UI_CardLibraryPanel Library()
        {
            const string P = "Canvas/Library/panel", E = P + "/DeckEdit";
            // Makes six starting slots numbered 0 to 5. Each slot's rectTransform is the same
            // object's own RectTransform, since Ui returns the object that Add then fills.
            var slots = Enumerable.Range(0, 6).Select(i => Add<UI_DeckCard_Prefab>(E + "/Starting/Slot" + i, new
            {
                isStartingSlot = true,
                startingSlot = i,
                rectTransform = Ui(E + "/Starting/Slot" + i).GetComponent<RectTransform>(),
            })).ToList();
            var group = Add<ToggleGroup>(E + "/Heroes");
            // The index counts heroes only, because the units are filtered first. With units A
            // (hero), B and C (hero), the paths are Hero0 for A and Hero1 for C.
            var heroes = Assets.Units.Where(u => u.IsHero).Select((hero, i) =>
            {
                string h = E + "/Heroes/Hero" + i;
                var toggle = Add<Toggle>(h + "/toggle");
                toggle.group = group;
                var unlock = Add<Button>(h + "/unlockPanel/unlockButton");
                // The shorthand `toggle` becomes a property named toggle, which Kit.Set writes to
                // the field of that name.
                var select = Add<UI_HeroSelect>(h, new
                {
                    available = true,
                    heroObject = hero,
                    toggle,
                    unlockPanel = Ui(h + "/unlockPanel"),
                    unlockCostText = Add<TextMeshProUGUI>(h + "/unlockPanel/unlockCostText"),
                    unlockButton = unlock,
                });
                // Listeners are added after the hero view exists, since both need its instance.
                toggle.onValueChanged.AddListener(select.Selecthero);
                unlock.onClick.AddListener(select.UnlockHero);
                // The tile's event trigger: pointer enter shows the hero's description, exit hides it.
                var hover = Add<UnityEngine.EventSystems.EventTrigger>(h).triggers;
                // The listeners below are found by index, so enter must stay first and exit
                // second.
                hover.Add(new() { eventID = EventTriggerType.PointerEnter });
                hover.Add(new() { eventID = EventTriggerType.PointerExit });
                hover[0].callback.AddListener(_ => select.ShowHeroDescription());
                hover[1].callback.AddListener(_ => select.HideDescription());
                return select;
            }).ToList();
            // Drops made on this place don't insert at an index.
            var dropAnywhere = Add<UI_Deck_DropPlace>(E + "/DropAnywhere", new { addAtIndex = false });
            // The field names (including decksContainter and DeckEdit_CardPrafab) are used as the
            // component spells them; Kit.Set matches them exactly.
            var library = Add<UI_CardLibraryPanel>("Canvas/Library", new
            {
                panel = Ui(P),
                mainPanels = new List<GameObject> { Ui(P + "/Decks") },
                deckEditorPanels = new List<GameObject> { Ui(E) },
                CardsContainerAnimator = Add<Animator>(P + "/Cards"),
                decksContainter = Ui(P + "/Decks/List").transform,
                cardsContainter = Ui(P + "/Cards").transform,
                bigCardBG = Ui(P + "/BigCard"),
                bigCard = Add<UI_Card_Prefab>(P + "/BigCard/Card", new { showBigCard = false, obj = Ui(P + "/BigCard/Card") }),
                cardDragging = Dragging(P + "/Dragging"),
                deckTitle = Add<TMP_InputField>(E + "/deckTitle"),
                startingCardsTitle = Add<TextMeshProUGUI>(E + "/startingCardsTitle"),
                deckCardsTitle = Add<TextMeshProUGUI>(E + "/deckCardsTitle"),
                DeckEdit_DeckCardsContainter = Ui(E + "/DeckCards").transform,
                dropPlace = dropAnywhere.gameObject,
                dropPlace_Prefab = Assets.DropPlacePrefab,
                cardPrefab = Assets.LibraryCardPrefab,
                DeckEdit_CardPrafab = Assets.DeckCardPrefab,
                deckPrefab = Assets.DeckRowPrefab,
                DeckEdit_StartingSlots = slots,
                heroSelections = heroes,
                globalSkills = Enumerable.Range(0, 5).Select(i => Add<UI_GlobalSkill_DeckView>(E + "/Skills/Skill" + i)).ToList(),
            });
            // Kit.Add returns the existing component on a path, so this is the same deckTitle
            // input passed above. Its listener can only be added now that the library instance
            // exists.
            Kit.Obj(E + "/deckTitle").GetComponent<TMP_InputField>().onEndEdit.AddListener(library.SetDeckTitle);
            Add<TMP_InputField>(P + "/Filters/Search").onValueChanged.AddListener(library.SetSearchText);
            // Tier buttons pass their position in the list: Bronze 0, Silver 1, Gold 2.
            foreach (var (tier, i) in new[] { "Bronze", "Silver", "Gold" }.Select((t, i) => (t, i)))
            {
                Button(P + "/Filters/Tier_" + tier, () => library.SetTierFilter(i));
            }
            // Indexes are taken before "Hero" is filtered out, so Instant still passes 5 and index
            // 4 gets no button. Heroes get their own buttons below instead.
            foreach (var (type, i) in new[] { "All", "Buildings", "Passives", "Neutral", "Hero", "Instant" }.Select((t, i) => (t, i)).Where(t => t.t != "Hero"))
            {
                Button(P + "/Filters/Type_" + type, () => library.SetFiltrType(i));
            }
            foreach (UI_HeroSelect hero in heroes)
            {
                // Each loop iteration captures its own hero, so each button filters by the hero
                // named in its path.
                Button(P + "/Filters/Type_" + hero.heroObject.ID, () => library.SetFiltrTypeHero(hero.heroObject));
            }
            Button(P + "/Button_Back", library.HidePanels);
            Button(P + "/Decks/Button_NewDeck", library.CreateNewDeck);
            Button(E + "/Button_Back", library.ShowMainPanel);
            Button(E + "/Button_Sort", library.SortDeckCards);
            Button(P + "/BigCard/Button_Close", library.HideBigCard);
            // The drop place's image is hidden before the drop place itself.
            Kit.Obj(E + "/DropAnywhere/image").SetActive(false);
            // Children are switched off before their parents. Each keeps its own off state, so
            // showing the panel later leaves the deck editor, the big card and the drop place
            // hidden until they are shown themselves.
            foreach (string hidden in new[] { E + "/DropAnywhere", P + "/BigCard", E, P })
            {
                Kit.Obj(hidden).SetActive(false);
            }
            return library;
        }

        /// <summary>
        /// The image that follows the pointer while a card or a spell is dragged.
        /// </summary>
        static CardDragging Dragging(string path)
        {
            var dragging = Add<CardDragging>(path);
            // The dragged image, the "obj" child, is found or made here and starts hidden.
            Kit.Obj(path + "/obj").SetActive(false);
            return dragging;
        }

        /// <summary>
        /// Spell book: one entry per global skill (level and unlock button) and the five skill
        /// slots of the deck being edited.
        /// </summary>
        static void SpellBook()
        {
            const string P = "Canvas/SpellBook/panel";
            // The spell book's animator sits on the library's root object, not on the cards
            // container that the library animates.
            var book = Add<UI_SpellBookPanel>("Canvas/SpellBook", new
            {
                cardLibraryAnimator = Add<Animator>("Canvas/Library"),
                panel = Ui(P),
                skills = Enumerable.Range(0, 5).Select(i => Add<UI_GlobalSkill_Deck>(P + "/Deck/Slot" + i, new { index = i })).ToList(),
                SpellDragging = Dragging(P + "/Dragging"),
            });
            // Makes one book entry per global skill in asset order; an empty list makes none.
            for (int i = 0; i < Assets.GlobalSkills.Count; i++)
            {
                var entry = Add<UI_GlobalSkill_SpellBook>(P + "/Book/Skill" + i, new { globalSkill = Assets.GlobalSkills[i] });
                Button(P + "/Book/Skill" + i + "/Button_Unlock", entry.Btn_Unlock);
            }
            Button(P + "/Button_Close", book.HidePanel);
            // The library's deck editor already exists, switched off. Transform.Find also finds
            // inactive children, so this button lands inside the editor rather than in a new
            // object.
            Button("Canvas/Library/panel/DeckEdit/Button_SpellBook", book.ShowPanel);
            Kit.Obj(P).SetActive(false);
        }

        /// <summary>
        /// Card shop: a 3D stage (camera, scroll, three packs, chest) seen from the menu camera's
        /// place, with its own canvas for the price, the drawn cards and the way back.
        /// </summary>
        static UI_CardShop Shop(UI_MainMenu menu)
        {
            // "Shop" and "Shop/Enviro" stay plain world objects; the local Ui helper skips the
            // RectTransform for those two paths.
            const string E = "Shop/Enviro", P = E + "/UI/panel";
            Kit.Obj(E + "/Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
            // _scale is given because Kit.Fill only fills fields that are null, and value-type
            // fields such as a Vector3 stay at zero.
            PurchaseScroll scroll = Part<PurchaseScroll>(E + "/Scroll", new Vector3(0, 1.5f, 10), new { _scale = Vector3.one });
            // Places a pack's origin at y -12 and its target at y -1 on the same x, and starts the
            // pack at its origin. The three packs sit at x -2.5, 0 and 2.5.
            GameObject Pack(string name, float x)
            {
                Kit.Obj(E + "/Packs/" + name + "Origin").transform.position = new Vector3(x, -12, 10);
                Kit.Obj(E + "/Packs/" + name + "Target").transform.position = new Vector3(x, -1, 10);
                return Part<CardPack>(E + "/Packs/" + name, new Vector3(x, -12, 10)).gameObject;
            }
            var packs = Prefabs.Part<CardPacksVisuals>(Kit.Obj(E + "/Packs"), new
            {
                CardDisappearTime = 0.5f,
                ExplosionFx = Assets.ShopExplosion,
                PackOne = Pack("PackOne", -2.5f),
                PackTwo = Pack("PackTwo", 0),
                PackThree = Pack("PackThree", 2.5f),
                PackOneOriginalPos = Kit.Obj(E + "/Packs/PackOneOrigin"),
                PackTwoOriginalPos = Kit.Obj(E + "/Packs/PackTwoOrigin"),
                PackThreeOriginalPos = Kit.Obj(E + "/Packs/PackThreeOrigin"),
                PackOneTargetPos = Kit.Obj(E + "/Packs/PackOneTarget"),
                PackTwoTargetPos = Kit.Obj(E + "/Packs/PackTwoTarget"),
                PackThreeTargetPos = Kit.Obj(E + "/Packs/PackThreeTarget"),
            });
            Kit.Obj(E + "/Chest").transform.position = new Vector3(0, -3, 10);
            var chest = Prefabs.Part<ShopChest>(Kit.Obj(E + "/Chest"), new { Hinge = Kit.Obj(E + "/Chest/Hinge"), BagStartPosition = Kit.Obj(E + "/Chest/BagStart"), GoldBag = Kit.Obj(E + "/Chest/GoldBag") });
            Prefabs.Part<CardShopManager>(Kit.Obj("Shop"), new { Chest = chest, CardPackBehaviour = packs, PurchaseScroll = scroll });
            // E/UI becomes the shop's own canvas; here the local Ui gives it a RectTransform.
            Add<Canvas>(E + "/UI");
            // Three card views for the drawn cards, none opening a big card.
            var cards = Enumerable.Range(0, 3).Select(i => Add<UI_Card_Prefab>(P + "/Card" + i, new { showBigCard = false, obj = Ui(P + "/Card" + i) })).ToList();
            var shop = Kit.Add<UI_CardShop>("Shop", new
            {
                shopEnviro = Kit.Obj(E),
                mainCanvas = Kit.Obj("Canvas"),
                panel = Ui(P),
                canvasGroup = Add<CanvasGroup>(P),
                backToMenu = Ui(E + "/UI/Button_Back"),
                costText = Add<TextMeshProUGUI>(E + "/UI/costText"),
                ui_MainMenu = menu,
                showCardsDelay = 0.2f,
                ui_Cards = cards,
                allCardsObtained = Ui(E + "/UI/allCardsObtained"),
                demoLimitReached = Ui(E + "/UI/demoLimitReached"),
            });
            Button(E + "/UI/Button_Back", shop.HideShop);
            Button(P + "/Button_Confirm", shop.Button_ConfirmCards);
            // The whole environment is hidden last, its camera included, so the shop starts off.
            foreach (string hidden in new[] { E + "/UI/allCardsObtained", E + "/UI/demoLimitReached", P, E })
            {
                Kit.Obj(hidden).SetActive(false);
            }
            return shop;
        }

        /// <summary>
        /// A clickable shop object: box collider, renderer and its behaviour with plain materials.
        /// </summary>
        static T Part<T>(string path, Vector3 position, object values = null) where T : Component
        {
            GameObject go = Kit.Obj(path);
            go.transform.position = position;
            // The box collider's footprint is 1.5 by 1 by 0.2.
            go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1, 0.2f);
            var renderer = go.AddComponent<MeshRenderer>();
            // Renderer and both materials are set after the component is made. Kit.Set throws
            // MissingFieldException if T has no field with one of these names.
            return Kit.Set(Prefabs.Part<T>(go, values), new { Renderer = renderer, BaseMaterial = new Material((Shader)null), HighlightMaterial = new Material((Shader)null) });
        }

        /// <summary>
        /// Tech tree: one node per upgrade, the hover description and the endless-upgrade reset.
        /// </summary>
        static UI_TownHallUpgrades TechTree(UI_MainMenu menu)
        {
            const string P = "Canvas/TechTree/panel", D = P + "/Description";
            // Makes one node per upgrade, found under a path named by the upgrade's ID.
            var nodes = Assets.Upgrades.Select(upgrade =>
            {
                string n = P + "/Upgrades/" + upgrade.ID;
                var node = Add<UI_TownHallUpgradePrefab>(n, new { upgrade });
                Button(n + "/upgradeButton", node.Button_unlock);
                // Both frames start hidden.
                Kit.Obj(n + "/unlockedFrame").SetActive(false);
                Kit.Obj(n + "/lockedFrame").SetActive(false);
                return node;
            }).ToList();
            // The description panel is hidden at the end, so it stays off until a node is hovered.
            var techTree = Add<UI_TownHallUpgrades>("Canvas/TechTree", new
            {
                panel = Ui(P),
                activationScript = Add<Activation>("Canvas/TechTree/Activation"),
                ui_MainMenu = menu,
                ui_upgrades = nodes,
                descriptionPanel = Ui(D),
                descriptionNameText = Add<TextMeshProUGUI>(D + "/name"),
                descriptionDescrText = Add<TextMeshProUGUI>(D + "/descr"),
                descriptionCostText = Add<TextMeshProUGUI>(D + "/cost"),
            });
            Button(P + "/Button_Back", techTree.HidePanel);
            Button(P + "/Button_ResetEndless", techTree.ButtonResetEndlessUpgrades);
            Kit.Obj(D).SetActive(false);
            Kit.Obj(P).SetActive(false);
            return techTree;
        }

        /// <summary>
        /// Encyclopedia: category toggles, the object list (rows made from a prefab), the unit and
        /// building pages and three level toggles.
        /// </summary>
        static Wikipedia Wiki()
        {
            const string P = "Canvas/Wiki/panel", U = P + "/Unit", B = P + "/Building", L = P + "/Levels";
            var levelGroup = Add<ToggleGroup>(L);
            // Three level toggles share one group, each knowing its index 0 to 2.
            var levels = Enumerable.Range(0, 3).Select(i =>
            {
                var toggle = Add<Toggle>(L + "/Level" + i + "/toggle");
                toggle.group = levelGroup;
                var level = Add<UI_WikipediaObjectLevelPrefab>(L + "/Level" + i, new { index = i, toggle, gameObj = Ui(L + "/Level" + i) });
                toggle.onValueChanged.AddListener(level.SelectLevel);
                return level;
            }).ToList();
            // A shorthand that makes a TextMeshProUGUI at a path, typed as TMP_Text for the fields
            // below.
            TMP_Text T(string path) => Add<TextMeshProUGUI>(path);
            var wiki = Add<Wikipedia>("Canvas/Wiki", new
            {
                wikiObjects = Assets.WikiObjects,
                objectContainer = Ui(P + "/Model").transform,
                panel = Ui(P),
                objectUIPrefab = Assets.WikiRowPrefab,
                prefabsContainer = Ui(P + "/Objects").transform,
                toggleGroupForPrefabs = Add<ToggleGroup>(P + "/Objects"),
                obj_Title = T(P + "/obj_Title"),
                obj_KeyWords = T(P + "/obj_KeyWords"),
                unitInfoPanel = Ui(U),
                unit_Stat_HP = T(U + "/HP"),
                unit_Stat_Damage = T(U + "/Damage"),
                unit_Stat_Speed = T(U + "/Speed"),
                unit_Stat_Range = T(U + "/Range"),
                unit_Stat_MaxSoldiers = T(U + "/MaxSoldiers"),
                unit_RecruitCostsPanel = Ui(U + "/RecruitCosts"),
                unit_RecruitCosts = T(U + "/RecruitCosts/costs"),
                unit_AttackModsTitles = T(U + "/AttackModsTitles"),
                unit_AttackModsValues = T(U + "/AttackModsValues"),
                unit_DefenceModsTitles = T(U + "/DefenceModsTitles"),
                unit_DefenceModsValues = T(U + "/DefenceModsValues"),
                unit_AbilitiesTitle = Ui(U + "/AbilitiesTitle"),
                unit_Abilities = T(U + "/Abilities"),
                unit_Lore = T(U + "/Lore"),
                buildingInfoPanel = Ui(B),
                building_Stat_HP = T(B + "/HP"),
                building_Weapons = T(B + "/Weapons"),
                building_AttackModsTitles = T(B + "/AttackModsTitles"),
                building_AttackModsValues = T(B + "/AttackModsValues"),
                building_DefenceModsTitles = T(B + "/DefenceModsTitles"),
                building_DefenceModsValues = T(B + "/DefenceModsValues"),
                building_Lore = T(B + "/Lore"),
                levelModelsPanel = Ui(L),
                levelModelsPrefabs = levels,
            });
            var categories = Add<ToggleGroup>(P + "/Categories");
            // Makes one category per enum value. The path uses the value's name, and categoryIndex
            // uses its number.
            foreach (WikipediaObject.WikiCategoryType type in System.Enum.GetValues(typeof(WikipediaObject.WikiCategoryType)))
            {
                string c = P + "/Categories/" + type;
                // The encyclopedia opens on BUILDING (currentType's first value): its toggle starts on.
                var toggle = Add<Toggle>(c + "/toggle", new { m_IsOn = type == WikipediaObject.WikiCategoryType.BUILDING });
                toggle.group = categories;
                // Each toggle change calls its own category's ChangeCategory.
                toggle.onValueChanged.AddListener(Add<UI_WikipediaCategoryPrefab>(c, new { categoryIndex = (int)type, toggle }).ChangeCategory);
            }
            Button(P + "/Button_Back", wiki.HidePanel);
            Kit.Obj(P).SetActive(false);
            return wiki;
        }

        /// <summary>
        /// A UI object at a path, every part of the path with a RectTransform (but the shop's
        /// world objects).
        /// </summary>
        static GameObject Ui(string path)
        {
            // Walks every prefix of the path. "Canvas/Wiki/panel" makes Canvas, then Canvas/Wiki,
            // then Canvas/Wiki/panel, each with a RectTransform. For "Shop/Enviro/UI", only the
            // last level gets one.
            string[] parts = path.Split('/');
            GameObject go = null;
            for (int i = 1; i <= parts.Length; i++)
            {
                string part = string.Join("/", parts.Take(i));
                go = part == "Shop" || part == "Shop/Enviro" ? Kit.Obj(part) : Kit.Ui(part);
            }
            return go;
        }

        static T Add<T>(string path, object values = null) where T : Component
        {
            // The whole path is made UI before the component is added. Kit.Child then gives
            // RectTransforms to the child views that Kit.Fill makes for it.
            Ui(path);
            return Kit.Add<T>(path, values);
        }

        /// <summary>
        /// A button whose click runs the listeners in order, as a scene's button holds them.
        /// </summary>
        static Button Button(string path, params UnityAction[] actions)
        {
            Button button = Add<Button>(path);
            // With no actions given, the button has no listeners.
            foreach (UnityAction action in actions)
            {
                button.onClick.AddListener(action);
            }
            return button;
        }
    }
}
