/*
 * Queues dialogue lines and shows them one at a time in a panel with a typewriter effect while the
 * game is paused. Both ShowDialogue overloads build a DialogClass and append it to the shared
 * dialogs list. They start the ShowDialogs coroutine only if it is not already running, so one
 * coroutine drains the whole queue. Typing speed follows the length of an optional voice clip. A
 * Space or Return press routed through OnInputKeyDown sets a flag, and the coroutine reads it
 * through SkipDialog to cut the current line short. When the queue runs out, the list is cleared
 * and the pause, shortcut and speed locks are released.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Troops;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WusModApi;
using System.Collections;
using System;

namespace SoltaVex.Citizens.Managers
{
    public class DialogManager : MonoBehaviour, IDialogue
    {
        /// <summary>
        /// Single live instance; Awake destroys any later copy.
        /// </summary>
        public static DialogManager instance;

        /// <summary>
        /// Pending lines. ShowDialogs reads this by index and clears it only after the last line,
        /// so entries added while it runs are still shown in the same pass.
        /// </summary>
        [SerializeField] private List<DialogClass> dialogs = new();
        /// <summary>
        /// Seconds per character when a line has no playable voice clip.
        /// </summary>
        [SerializeField] private float timeBtwChars = 0.03f;

        /// <summary>
        /// True while the ShowDialogs coroutine runs. It keeps ShowDialogue from starting a second
        /// coroutine, and it makes OnInputKeyDown ignore keys outside dialogue.
        /// </summary>
        bool dialogStarted = false;

        [Header("UI")]
        [SerializeField] private GameObject panel;
        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private TMP_Text text_Dialog;
        [SerializeField] private TMP_Text text_Name_Left;
        [SerializeField] private TMP_Text text_Name_Right;
        [SerializeField] private Image avatar_Left;
        [SerializeField] private Image avatar_Right;
        [SerializeField] private GameObject avatarPanel_Left;
        [SerializeField] private GameObject avatarPanel_Right;

        /// <summary>
        /// Set by OnInputKeyDown and consumed (reset) by SkipDialog.
        /// </summary>
        bool skipDialog;

        void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
        }
        void Start()
        {
            // Registers this manager as the modding API's dialogue handler and listens for UI key
            // presses; OnDestroy removes the key listener again.
            ModdingApi.Dialogue = this;

            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        public void ShowDialogue(string id, string overrideName, string text, bool avatarLeft = true, bool translateText = false, float delay = 0, string audioName = "")
        {
            // Speaker lookup and optional translation happen in the DialogClass constructor, at
            // enqueue time rather than when the line is shown.
            DialogClass dialog = new(id, overrideName, text, delay, avatarLeft, translateText, audioName);

            dialogs.Add(dialog);
            if (!dialogStarted)
            {
                StartCoroutine(ShowDialogs());
            }
        }

        public void ShowDialogue(Sprite avatar, string name, string dialogText, float delay, bool avatarOnLeft, string audioName, float extraDisplayTime)
        {
            DialogClass dialog = new(avatar, name, dialogText, delay, avatarOnLeft, audioName, extraDisplayTime);

            dialogs.Add(dialog);
            if (!dialogStarted)
            {
                StartCoroutine(ShowDialogs());
            }
        }

        /// <summary>
        /// Runs once per queue and pauses the game. For each line it waits the line's delay, fades
        /// the panel in, types the text, waits for voice playback and a hold time, then fades out
        /// and raises the dialog-end event with the line's key.
        /// </summary>
        private IEnumerator ShowDialogs()
        {
            dialogStarted = true;
            panel.SetActive(true);
            canvasGroup.alpha = 0;

            // Shortcuts, speed changes and game time are locked for the whole queue, not per line;
            // all are released together after the loop.
            GameStateManager.Instance.BlockShortcuts = true;
            Clock.BlockGameSpeedChange = true;
            GameStateManager.Instance.Pause();

            // Count is re-read on every pass, so lines appended during playback extend this loop.
            for (int i = 0; i < dialogs.Count; i++)
            {
                DialogClass dialog = dialogs[i];

                yield return new WaitForSeconds(dialog.Delay);

                LeanTween.cancel(panel);
                LeanTween.alphaCanvas(canvasGroup, 1f, 0.5f);

                text_Name_Left.text = dialog.NpcName;
                text_Name_Right.text = dialog.NpcName;

                avatar_Left.sprite = dialog.Avatar;
                avatar_Right.sprite = dialog.Avatar;

                // Only one avatar panel shows; both sides already carry the same name and sprite.
                avatarPanel_Right.SetActive(!dialog.AvatarOnLeft);
                avatarPanel_Left.SetActive(dialog.AvatarOnLeft);

                text_Dialog.text = string.Empty;

                float audioLength = PlayAudioClip(dialog.AudioName);
                // With a clip, the whole line is typed over its adjusted length. For example, a 5
                // s clip becomes 4.2 s in PlayAudioClip, which for an 84-character line gives 0.05
                // s per character.
                float _timeBetweenChars = audioLength == -1f ? timeBtwChars : audioLength / dialog.DialogText.Length;
                // The speaker is told how long typing will take: the per-character time times the
                // character count.
                Speakers.instance.ActiveSpeaker(dialog.NpcId, _timeBetweenChars * dialog.DialogText.Length);

                // Clears any key press left over from the previous line so it cannot skip this one
                // at once.
                skipDialog = false;
                bool skipped = false;
                foreach (char letter in dialog.DialogText)
                {
                    if (text_Dialog.text.Length > 0)
                    {
                        text_Dialog.text = text_Dialog.text.Substring(0, text_Dialog.text.Length);
                    }
                    text_Dialog.text += letter.ToString();

                    // Checked after each character is appended, so a skip leaves the text typed so
                    // far, and SkipDialog stops the voice clip.
                    if (SkipDialog())
                    {
                        skipped = true;
                        break;
                    }

                    yield return new WaitForSeconds(_timeBetweenChars);
                }

                // After typing, the line stays up until the voice clip ends, and a skip is still
                // accepted.
                while (!skipped && SoundManager.SoundManager.Instance.UnitVoiceSource.isPlaying)
                {
                    if (SkipDialog())
                    {
                        skipped = true;
                        break;
                    }
                    yield return null;
                }

                // A skipped line goes straight to fade-out with no hold time.
                if (!skipped)
                {
                    // The default hold is 0.5 s; a non-zero ExtraDisplayTime, e.g. 2, replaces it
                    // rather than adding to it.
                    float displayTime = 0.5f;
                    // If extra time (if not 0)
                    if (dialog.ExtraDisplayTime != 0)
                    {
                        displayTime = dialog.ExtraDisplayTime;
                    }
                    yield return new WaitForSeconds(displayTime);
                }


                LeanTween.cancel(panel);
                LeanTween.alphaCanvas(canvasGroup, 0f, 0.2f);
                // Waits out the 0.2 s fade before the next line's content is swapped in.
                yield return new WaitForSeconds(0.2f);
                Speakers.instance.DeactiveSpeaker();
                // DialogKey holds the untranslated text, so listeners get the same key whatever
                // the language.
                ActionsManager.instance.Ui.CallOnDialogEnd(dialog.DialogKey);
            }

            dialogStarted = false;
            // Clearing happens only here, after the loop, because the loop indexes into the list.
            dialogs.Clear();
            Clock.BlockGameSpeedChange = false;

            GameStateManager.Instance.Unpause();
            GameStateManager.Instance.BlockShortcuts = false;

            // The panel is deactivated only after the final fade completes.
            LeanTween.alphaCanvas(canvasGroup, 0f, 0.5f).setOnComplete(() => { panel.SetActive(false); });
        }

        /// <summary>
        /// Consumes the skip flag: it returns true at most once per key press and stops the voice
        /// source when it does.
        /// </summary>
        bool SkipDialog()
        {
            if (skipDialog)
            {
                skipDialog = false;
                SoundManager.SoundManager.Instance.UnitVoiceSource.Stop();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plays the named voice clip and returns the time to type over. It returns -1 when no name
        /// is given or no clip is found, which makes the caller fall back to timeBtwChars. Clips
        /// longer than 3 s are shortened by 0.8 s, so typing ends before the audio: a 4 s clip
        /// gives 3.2 s, while a 2.5 s clip is used as is.
        /// </summary>
        float PlayAudioClip(string audioName)
        {
            if (audioName == string.Empty)
            {
                return -1f;
            }

            AudioClip clip = SoundManager.SoundManager.Instance.GetLibraryClip(audioName);
            SoundManager.SoundManager.Instance.PlayVoiceLine(clip, false);

            if (clip == null)
            {
                return -1f;
            }
            float length = clip.length;
            if (length > 3f)
            {
                length -= 0.8f;
            }

            return length;
        }

        /// <summary>
        /// Only Space and Return count, and only while a queue is running.
        /// </summary>
        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (keyCode != KeyCode.Space && keyCode != KeyCode.Return)
            {
                return;
            }
            if (!dialogStarted)
            {
                return;
            }

            skipDialog = true;
        }
    }

    /// <summary>
    /// One queued line: speaker id and display name, avatar and side, the text to show and its
    /// original key, voice clip name, a delay before showing, and an optional hold time.
    /// </summary>
    [Serializable]
    public class DialogClass
    {
        [SerializeField] public float Delay;
        [SerializeField] public string NpcId;
        [SerializeField] public string NpcName;
        [SerializeField] public string DialogText;
        [SerializeField] public string DialogKey;
        [SerializeField] public string AudioName;
        [SerializeField] public Sprite Avatar;

        /// <summary>
        /// Seconds to hold a finished line; 0 means the default of 0.5 s.
        /// </summary>
        [SerializeField] public float ExtraDisplayTime;
        [SerializeField] public bool AvatarOnLeft = true;
        /// <summary>
        /// Builds a line from a speaker id. When a unit with that ID exists, its localized name and
        /// avatar are used; otherwise the id itself becomes the name and no avatar is set. A
        /// non-empty overrideName replaces the name, and translate applies to both that name and
        /// the text.
        /// </summary>
        public DialogClass(string npcID, string overrideName, string dialogText, float delay, bool avatarOnLeft, bool translate, string audioName)
        {
            AvatarOnLeft = avatarOnLeft;
            Delay = delay;
            NpcId = npcID;
            UnitObject unit = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == npcID);

            if (unit != null)
            {
                NpcName = LocalizationManager.instance.GetText(unit.Name);
                Avatar = unit.Avatar;
            }
            else
            {
                NpcName = npcID;
            }

            if (overrideName != string.Empty)
            {
                NpcName = translate ? LocalizationManager.instance.GetText(overrideName) : overrideName;
            }
            DialogText = translate ? LocalizationManager.instance.GetText(dialogText) : dialogText;
            // The key stays the raw text even when DialogText is translated.
            DialogKey = dialogText;
            AudioName = audioName;
        }

        public DialogClass(Sprite avatar, string name, string dialogText, float delay, bool avatarOnLeft, string audioName, float extraDisplayTime)
        {
            AvatarOnLeft = avatarOnLeft;
            Delay = delay;
            // This constructor always translates the name but never the text; it has no speaker.
            NpcId = string.Empty;
            NpcName = LocalizationManager.instance.GetText(name);
            Avatar = avatar;
            DialogText = dialogText;
            DialogKey = dialogText;
            AudioName = audioName;
            ExtraDisplayTime = extraDisplayTime;
        }
    }
}
