/*
 * Drives the mod management screen: it lists the player's installed mods, lets them edit one field
 * at a time or build a new Workshop item, and shows an upload log. OpenPanel copies ModManager's
 * installed items into OwnedMods and then rebuilds one UI_ModListElement row per mod. Those rows
 * call back into EditMod, UploadLocalPanel and WorkshopSupport. Uploads and updates go through
 * WorkshopSupport, and its status and progress arrive through ActionsManager UI events that are
 * subscribed in Start and appended to the log. A second set of controls, built from ModInputPanel
 * fields, steps through OwnedMods with ViewNext and sends create or update requests chosen by
 * per-field toggles.
 */
using System.Collections.Generic;
using Steamworks;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Crosstales.FB;
using HeathenEngineering.SteamworksIntegration;

namespace SoltaVex.Citizens.MainMenu
{
    public class ModCreatePanel : MonoBehaviour
    {
        public ModInputPanel Title;
        public Mod CurrentMod;
        [SerializeField] GameObject modListPanel;
        [SerializeField] GameObject listElementPrefab;
        [SerializeField] Transform listElementContainer;
        [SerializeField] GameObject createPanel;

        /// <summary>
        /// Instantiated rows currently shown in the list; ShowModListPanel destroys and replaces
        /// all of them on every rebuild.
        /// </summary>
        [SerializeField] List<GameObject> modList = new List<GameObject>();

        /// <summary>
        /// Snapshot of ModManager's installed items taken by LoadMods; ViewNext walks this list, so
        /// it is only as fresh as the last OpenPanel or refresh.
        /// </summary>
        List<Mod> OwnedMods = new List<Mod>();

        public ModInputPanel Description;
        public ModInputPanel ContentFolderPath;
        public ModInputPanel PreviewImagePath;
        public WorkshopSupport WorkshopSupport;
        public TMP_Text Log;

        public TMP_InputField modTitle;
        public TMP_InputField modDescription;
        public TMP_Text modContentPath;
        public TMP_Text modImagePath;

        public Button saveButton_Title;
        public Button saveButton_Description;
        public Button saveButton_ContentPath;
        public Button saveButton_ImagePath;

        public Button createNewButton;

        public TMP_Text createTitle;
        public GameObject LogPanel;
        public TMP_Text LogText;

        public Button UploadButton;
        public Button UpdateButton;

        private void Start()
        {
            // OnDestroy removes these same three handlers; both lists must stay in step, or a
            // destroyed panel's handlers stay attached to the events.
            ActionsManager.instance.Ui.OnModUploadStatusChangedCallback += UpdateLog;
            ActionsManager.instance.Ui.OnModUnsubscribedCompleteCallback += RefreshModList;
            ActionsManager.instance.Ui.OnModUpdateProgressChangedCallback += OnModUpdateProgressChanged;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnModUploadStatusChangedCallback -= UpdateLog;
            ActionsManager.instance.Ui.OnModUnsubscribedCompleteCallback -= RefreshModList;
            ActionsManager.instance.Ui.OnModUpdateProgressChangedCallback -= OnModUpdateProgressChanged;
        }

        void LoadMods()
        {
            // ToList copies the sequence into a new list, so changes to the order of OwnedMods
            // leave ModManager's collection untouched.
            OwnedMods = ModManager.instance.InstalledItems.ToList();
            if (OwnedMods == null)
                OwnedMods = new List<Mod>();
        }

        public void OpenPanel()
        {
            LoadMods();

            gameObject.SetActive(true);
            modListPanel.SetActive(true);
            createPanel.SetActive(false);
            // The rows are rebuilt before their order buttons are refreshed, because each row
            // picks its up and down arrows from its sibling position in the container.
            ShowModListPanel();
            RefreshModOrders();
        }

        void ShowModListPanel()
        {
            // Old rows are destroyed first so that repeated opens do not stack duplicate rows for
            // the same mod.
            foreach (var item in modList)
            {
                Destroy(item);
            }
            modList.Clear();

            foreach (var item in OwnedMods)
            {
                GameObject _listElement = Instantiate(listElementPrefab, listElementContainer);
                UI_ModListElement _listElement_Script = _listElement.GetComponent<UI_ModListElement>();
                modList.Add(_listElement);
                // Each row is given this panel so that its Edit, Upload Local and Delete buttons
                // can call back into EditMod, UploadLocalPanel and WorkshopSupport.
                _listElement_Script.SetMod(item, this);
            }
        }

        /// <summary>
        /// Subscribed to the unsubscribe-complete event, which UI_ModListElement also raises after
        /// reordering, so both deletions and order changes lead to a full reload and rebuild.
        /// </summary>
        void RefreshModList(Mod mod)
        {
            LoadMods();
            ShowModListPanel();
            RefreshModOrders();
        }

        void RefreshModOrders()
        {
            foreach (var item in modList)
            {
                item.GetComponent<UI_ModListElement>().RefreshOrderButtons();
            }
        }

        /// <summary>
        /// Edit mode shows the per-field save buttons and hides Create. The image path starts
        /// empty, so the image save button stays disabled until a file is picked.
        /// </summary>
        public void EditMod(Mod mod)
        {
            modListPanel.SetActive(false);
            createPanel.SetActive(true);
            CurrentMod = mod;

            createTitle.text = "Update Mod";
            modTitle.text = mod.Title;
            modDescription.text = mod.Description;
            modContentPath.text = mod.Path;
            modImagePath.text = string.Empty;

            EnableSaveButtons(true);
            CheckSaveButtons();
        }

        /// <summary>
        /// true shows the four per-field save buttons for editing an existing mod; false shows only
        /// the Create button for a new one.
        /// </summary>
        void EnableSaveButtons(bool enable)
        {
            saveButton_Title.gameObject.SetActive(enable);
            saveButton_Description.gameObject.SetActive(enable);
            saveButton_ContentPath.gameObject.SetActive(enable);
            saveButton_ImagePath.gameObject.SetActive(enable);

            createNewButton.gameObject.SetActive(!enable);
        }

        /// <summary>
        /// Each save button needs only its own field to be non-empty, while Create needs all four.
        /// For example, a title, description and folder with no preview image leave Create
        /// disabled.
        /// </summary>
        public void CheckSaveButtons()
        {
            saveButton_Title.interactable = modTitle.text != string.Empty;
            saveButton_Description.interactable = modDescription.text != string.Empty;
            saveButton_ContentPath.interactable = modContentPath.text != string.Empty;
            saveButton_ImagePath.interactable = modImagePath.text != string.Empty;

            createNewButton.interactable = modTitle.text != string.Empty && modDescription.text != string.Empty
                && modContentPath.text != string.Empty && modImagePath.text != string.Empty;
        }

        public void ChangeContentPath()
        {
            string path = FileBrowser.Instance.OpenSingleFolder("Select Folder");
            // When the browser returns an empty string, the previously chosen folder is kept.
            if (path != string.Empty)
                modContentPath.text = path;

            CheckSaveButtons();
        }

        public void ChangeImagePath()
        {
            // Only these extensions are offered in the file dialog; an empty result leaves the
            // previous image path in place.
            string[] ext = { "jpg", "jpeg", "png" };
            string file = FileBrowser.Instance.OpenSingleFile("Select a JPG or PNG File", "", "", ext);
            if (file != string.Empty)
                modImagePath.text = file;

            CheckSaveButtons();
        }

        /// <summary>
        /// Each Save_ method sends a ModUpdate with exactly one Update flag set, and the new value
        /// is first written into the update's Mod.
        /// </summary>
        public void Save_Title()
        {
            ModUpdate mod = new ModUpdate();
            mod.Mod = CurrentMod;
            mod.UpdateTitle = true;
            mod.Mod.Title = modTitle.text;
            WorkshopSupport.UpdateMod(mod);
        }

        public void Save_Description()
        {
            ModUpdate mod = new ModUpdate();
            mod.Mod = CurrentMod;
            mod.UpdateDescription = true;
            mod.Mod.Description = modDescription.text;
            WorkshopSupport.UpdateMod(mod);
        }

        public void Save_ContentPath()
        {
            ModUpdate mod = new ModUpdate();
            mod.Mod = CurrentMod;
            mod.UpdateContentFolder = true;
            mod.Mod.Path = modContentPath.text;
            WorkshopSupport.UpdateMod(mod);
            // Content and image saves open the log panel, while title and description saves do
            // not, so that status and progress lines become visible.
            ShowLog();
        }

        public void Save_ImagePath()
        {
            ModUpdate mod = new ModUpdate();
            mod.Mod = CurrentMod;
            mod.UpdatePreviewImage = true;
            // The preview path is carried in UpdatedImagePath rather than on the Mod.
            mod.UpdatedImagePath = modImagePath.text;
            WorkshopSupport.UpdateMod(mod);
            ShowLog();
        }

        /// <summary>
        /// New-mod mode clears every field and shows only Create; CheckSaveButtons keeps it
        /// disabled until all four fields are filled.
        /// </summary>
        public void CreateNewPanel()
        {
            modListPanel.SetActive(false);
            createPanel.SetActive(true);

            createTitle.text = "Create New Mod";
            modTitle.text = string.Empty;
            modDescription.text = string.Empty;
            modContentPath.text = string.Empty;
            modImagePath.text = string.Empty;

            EnableSaveButtons(false);
            CheckSaveButtons();
        }

        /// <summary>
        /// Prefills the create form from a local mod so it can be published as a new Workshop item;
        /// a preview image still has to be chosen because the image path is cleared.
        /// </summary>
        public void UploadLocalPanel(Mod mod)
        {
            createTitle.text = "Create New Mod";
            modTitle.text = mod.Title;
            modDescription.text = mod.Description;
            modContentPath.text = mod.Path;
            modImagePath.text = string.Empty;

            modListPanel.SetActive(false);
            createPanel.SetActive(true);

            EnableSaveButtons(false);
        }

        public void CreateNewButton()
        {
            ModItem editor = new ModItem();
            editor.Title = modTitle.text;
            editor.Description = modDescription.text;
            editor.ContentFolder = modContentPath.text;
            editor.PreviewImageFile = modImagePath.text;
            // Tags and key-value tags are sent as empty lists.
            editor.Tags = new List<string>();
            editor.ValueTags = new List<WorkshopItemKeyValueTag>();

            WorkshopSupport.UploadMod(editor);

            // OpenPanel reactivates the list panel, so ShowLog must run after it to hide the list
            // and show the log instead.
            OpenPanel();
            ShowLog();
        }

        void ShowLog()
        {
            modListPanel.SetActive(false);
            LogPanel.SetActive(true);
            LogText.text = string.Empty;
            // Replaces any earlier log with a single line stamped with the local time as 24-hour
            // hours and minutes.
            LogText.text = "[" + DateTime.Now.ToString("HH:mm") + "] Start Uploading Mod";
        }

        void UpdateLog(string text)
        {
            // Appends instead of replacing, so status and progress lines build up under the
            // opening line written by ShowLog.
            LogText.text += System.Environment.NewLine + "[" + DateTime.Now.ToString("HH:mm") + "] " + text;
        }

        /// <summary>
        /// Last whole percent written to the log; it starts at 0, so a first report of 0% adds no
        /// line.
        /// </summary>
        int _lastPercent;
        void OnModUpdateProgressChanged(float percent, EItemUpdateStatus status)
        {
            // percent is treated as a 0–1 fraction, scaled and truncated, so 0.237 becomes 23.
            // Repeated reports within the same whole percent add no log line.
            int currentPercent = (int)(percent * 100);
            if (currentPercent != _lastPercent)
            {
                UpdateLog("Upload " + currentPercent.ToString() + "%");
                _lastPercent = currentPercent;
            }
        }

        /// <summary>
        /// Cycles CurrentMod through OwnedMods and then to null, which ModSwitch shows as a blank
        /// new-mod form.
        /// </summary>
        public void ViewNext()
        {
            Log.text = "...";
            if (CurrentMod == null)
            {
                // With an empty OwnedMods, FirstOrDefault gives null and the form stays blank.
                CurrentMod = OwnedMods.FirstOrDefault();
                ModSwitch();
            }
            else
            {
                // With three mods, stepping from the third asks for index 3, and the out-of-range
                // exception is caught and sets CurrentMod to null; the next call starts again at
                // the first. A mod not in the list gives index -1, so the step lands on index 0.
                int index = OwnedMods.FindIndex(n => n == CurrentMod);
                try
                {
                    CurrentMod = OwnedMods[index + 1];
                    ModSwitch();
                }
                catch (Exception)
                {
                    CurrentMod = null;
                    ModSwitch();
                }
            }
        }

        /// <summary>
        /// For null, placeholder text is shown and every toggle is forced on and locked, so an
        /// upload includes every field. For a real mod, its values are filled in and the toggles
        /// are unlocked and cleared, so an update flags only the fields the user ticks.
        /// </summary>
        void ModSwitch()
        {
            if (CurrentMod == null)
            {
                Title.InputField.text = "Mod Name...";
                Title.Toggle.interactable = false;
                Title.Toggle.isOn = true;

                Description.InputField.text = "Mod Description...";
                Description.Toggle.interactable = false;
                Description.Toggle.isOn = true;

                ContentFolderPath.InputField.text = "Full path";
                ContentFolderPath.Toggle.interactable = false;
                ContentFolderPath.Toggle.isOn = true;

                PreviewImagePath.InputField.text = "Full path and extension to file";
                PreviewImagePath.Toggle.interactable = false;
                PreviewImagePath.Toggle.isOn = true;

                UploadButton.interactable = true;
                UpdateButton.interactable = false;
            }
            else
            {
                Title.InputField.text = CurrentMod.Title;
                Title.Toggle.interactable = true;
                Title.Toggle.isOn = false;

                Description.InputField.text = CurrentMod.Description;
                Description.Toggle.interactable = true;
                Description.Toggle.isOn = false;

                ContentFolderPath.InputField.text = CurrentMod.Path;
                ContentFolderPath.Toggle.interactable = true;
                ContentFolderPath.Toggle.isOn = false;

                // No preview path is read from the mod; the field only shows a placeholder.
                PreviewImagePath.InputField.text = "...";
                PreviewImagePath.Toggle.interactable = true;
                PreviewImagePath.Toggle.isOn = false;

                UploadButton.interactable = false;
                UpdateButton.interactable = true;
            }
        }

        /// <summary>
        /// Builds a new Workshop item directly from whatever text the ModInputPanel fields hold and
        /// uploads it.
        /// </summary>
        public void CreateMod()
        {
            ModItem editor = new ModItem();
            editor.Title = Title.InputField.text;
            editor.Description = Description.InputField.text;
            editor.ContentFolder = ContentFolderPath.InputField.text;
            editor.PreviewImageFile = PreviewImagePath.InputField.text;
            editor.Tags = new List<string>();
            editor.ValueTags = new List<WorkshopItemKeyValueTag>();

            WorkshopSupport.UploadMod(editor);
        }

        /// <summary>
        /// Only toggled fields set their Update flag and write the field's text into the mod;
        /// unticked fields keep the mod's current values.
        /// </summary>
        public void UpdateMod()
        {
            ModUpdate update = new ModUpdate();
            update.Mod = CurrentMod;
            if (Title.Toggle.isOn)
            {
                update.UpdateTitle = true;
                update.Mod.Title = Title.InputField.text;
            }

            if (Description.Toggle.isOn)
            {
                update.UpdateDescription = true;
                update.Mod.Description = Description.InputField.text;
            }

            if (ContentFolderPath.Toggle.isOn)
            {
                update.UpdateContentFolder = true;
                update.Mod.Path = ContentFolderPath.InputField.text;
            }

            if (PreviewImagePath.Toggle.isOn)
            {
                update.UpdatePreviewImage = true;
                update.UpdatedImagePath = PreviewImagePath.InputField.text;
            }

            WorkshopSupport.UpdateMod(update);
        }

        public void Close()
        {
            // Only hides the panel; the rows and the log stay as they are until the next
            // OpenPanel.
            gameObject.SetActive(false);
        }
    }
}
