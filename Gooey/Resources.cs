/*
 * Builds the program's shared image and skin tables when the Resources class is first used, so
 * pages and controls can fetch them by string key. The static constructor creates three
 * dictionaries, fills Images, then fills Skins and ToggleSkins, with the arrow button skins
 * reusing entries already in Images. Any exception thrown while loading happens inside type
 * initialization, so that first access and every later one fails with TypeInitializationException.
 * All three tables are public static fields, so other code reads them directly.
 */
using System.Collections.Generic;
using Imaging;

namespace Gooey
{
    /// <summary>
    /// Loads every shared image and skin once, in the static constructor, into dictionaries keyed
    /// by name.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Relative folder prefixed to skin image paths. The icons and some other images are loaded
        /// without it.
        /// </summary>
        private const string SkinDir = "skins/";
        /// <summary>
        /// Holds 9 button skins keyed by name. DebugPage builds its buttons with "Default", and
        /// InstrumentCircle looks up whatever skin name it is given here.
        /// </summary>
        public static Dictionary<string, ButtonSkin> Skins;
        /// <summary>
        /// Holds 16 toggle skins. Each skin's Size is already filled in when it is added, because
        /// its Unchecked image is assigned in LoadButtonSkins.
        /// </summary>
        public static Dictionary<string, ToggleButtonSkin> ToggleSkins;
        /// <summary>
        /// Holds 21 images. The four arrow entries use short names, and the rest are keyed by their
        /// bare file name.
        /// </summary>
        public static Dictionary<string, IImage> Images;

        /// <summary>
        /// Lookups elsewhere index these dictionaries directly, so a missing name throws
        /// KeyNotFoundException rather than returning null.
        /// </summary>
        static Resources()
        {
            // The dictionaries must exist before either loader runs, because both loaders call Add
            // on them. A null field would throw NullReferenceException during type initialization.
            ToggleSkins = new Dictionary<string, ToggleButtonSkin>();
            Skins = new Dictionary<string, ButtonSkin>();
            Images = new Dictionary<string, IImage>();
            // LoadImages must run first, because the arrow skins read Images["LeftArrow"] and the
            // other arrow images. Swapping these calls would throw during type initialization.
            LoadImages();
            // Both button and toggle skins are built here, so after this call every table is
            // complete.
            LoadButtonSkins();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so every skin name below must be unique within
        /// its dictionary.
        /// </summary>
        private static void LoadButtonSkins()
        {
            // The standard push-button skin. It is the only button skin with separate files for
            // all three states.
            ButtonSkin skinDefault = new ButtonSkin();
            skinDefault.Normal = Visuals.LoadImage(SkinDir + "button_unpressed.png");
            skinDefault.Pressed = Visuals.LoadImage(SkinDir + "button_pressed.png");
            skinDefault.Disabled = Visuals.LoadImage(SkinDir + "button_disabled.png");
            // This key is looked up by DebugPage for its Load, Save and Export buttons.
            Skins.Add("Default", skinDefault);

            // Normal and Pressed use the same image, so this skin shows no visual change when
            // pressed.
            ButtonSkin skinSquare = new ButtonSkin();
            skinSquare.Normal = Visuals.LoadImage(SkinDir + "toggle_unpressed.png");
            skinSquare.Pressed = Visuals.LoadImage(SkinDir + "toggle_unpressed.png");
            skinSquare.Disabled = Visuals.LoadImage(SkinDir + "toggle_disabled.png");
            // The toggle images are reused here as a plain button, with no toggle behaviour
            // attached.
            Skins.Add("Square", skinSquare);
            
            // Arrow skins share image instances from Images rather than loading the files a second
            // time.
            ButtonSkin skinLeftArrow = new ButtonSkin();
            // The same LeftArrow entry fills both Normal and Pressed, so the arrow does not change
            // when pressed. Only Disabled switches to the gray variant.
            skinLeftArrow.Normal = Images["LeftArrow"];
            skinLeftArrow.Pressed = Images["LeftArrow"];
            skinLeftArrow.Disabled = Images["LeftArrowGray"];
            Skins.Add("LeftArrow", skinLeftArrow);

            // Mirrors the left arrow skin, using the RightArrow and RightArrowGray entries loaded
            // by LoadImages.
            ButtonSkin skinRightArrow = new ButtonSkin();
            skinRightArrow.Normal = Images["RightArrow"];
            skinRightArrow.Pressed = Images["RightArrow"];
            skinRightArrow.Disabled = Images["RightArrowGray"];
            Skins.Add("RightArrow", skinRightArrow);
            
            // Same files as the "ListItem" toggle skin, but loaded separately, so they are
            // distinct instances.
            ButtonSkin skinGrid = new ButtonSkin();
            skinGrid.Normal = Visuals.LoadImage(SkinDir + "list_item.png");
            skinGrid.Pressed = Visuals.LoadImage(SkinDir + "list_item_pressed.png");
            // Disabled uses list_item.png, not the list_item_disabled.png that the ListItem toggle
            // skin loads, so a disabled Grid button looks like an enabled, unpressed one.
            skinGrid.Disabled = Visuals.LoadImage(SkinDir + "list_item.png");
            Skins.Add("Grid", skinGrid);

            // Pod skins have no disabled artwork. Disabled reuses the normal image.
            ButtonSkin skinPod = new ButtonSkin();
            // Pod is one of the names InstrumentCircle can receive. All five of its pads are then
            // built from this one skin.
            skinPod.Normal = Visuals.LoadImage(SkinDir + "pod_unpressed.png");
            skinPod.Pressed = Visuals.LoadImage(SkinDir + "pod_pressed.png");
            skinPod.Disabled = Visuals.LoadImage(SkinDir + "pod_unpressed.png");
            Skins.Add("Pod", skinPod);

            ButtonSkin skinPodAssigned = new ButtonSkin();
            // Follows the same pattern as Pod: separate normal and pressed files, with Disabled
            // reloading the normal file.
            skinPodAssigned.Normal = Visuals.LoadImage(SkinDir + "pod_assigned_unpressed.png");
            skinPodAssigned.Pressed = Visuals.LoadImage(SkinDir + "pod_assigned_pressed.png");
            skinPodAssigned.Disabled = Visuals.LoadImage(SkinDir + "pod_assigned_unpressed.png");
            Skins.Add("PodAssigned", skinPodAssigned);

            // "PodEdit" is the name InstrumentCircle checks to choose its edit background.
            ButtonSkin skinPodEdit = new ButtonSkin();
            // Any skin name other than "PodEdit" makes InstrumentCircle use its normal background,
            // including PodEditAssigned below.
            skinPodEdit.Normal = Visuals.LoadImage(SkinDir + "pod_edit_normal.png");
            skinPodEdit.Pressed = Visuals.LoadImage(SkinDir + "pod_edit_pressed.png");
            skinPodEdit.Disabled = Visuals.LoadImage(SkinDir + "pod_edit_normal.png");
            Skins.Add("PodEdit", skinPodEdit);

            ButtonSkin skinPodEditAssigned = new ButtonSkin();
            // Both the assigned and edit variants keep the unpressed image for Disabled.
            skinPodEditAssigned.Normal = Visuals.LoadImage(SkinDir + "pod_edit_assigned_normal.png");
            skinPodEditAssigned.Pressed = Visuals.LoadImage(SkinDir + "pod_edit_assigned_pressed.png");
            skinPodEditAssigned.Disabled = Visuals.LoadImage(SkinDir + "pod_edit_assigned_normal.png");
            Skins.Add("PodEditAssigned", skinPodEditAssigned);

            // Each toggle skin takes its Size from the Unchecked image, which must be set before a
            // ToggleButton uses the skin.
            ToggleButtonSkin toggleCheckBox = new ToggleButtonSkin();
            toggleCheckBox.Checked = Visuals.LoadImage(SkinDir + "checkbox_check.png");
            // This Unchecked assignment is what sets the skin's Size. Checked and Disabled play no
            // part in it, so their images should have the same dimensions to draw without overlap.
            toggleCheckBox.Unchecked = Visuals.LoadImage(SkinDir + "checkbox_none.png");
            toggleCheckBox.Disabled = Visuals.LoadImage(SkinDir + "checkbox_disabled.png");
            ToggleSkins.Add("Checkbox", toggleCheckBox);

            ToggleButtonSkin toggleListItem = new ToggleButtonSkin();
            // Checked uses the pressed list image, so a checked list item looks like a held-down
            // Grid button.
            toggleListItem.Checked = Visuals.LoadImage(SkinDir + "list_item_pressed.png");
            toggleListItem.Unchecked = Visuals.LoadImage(SkinDir + "list_item.png");
            toggleListItem.Disabled = Visuals.LoadImage(SkinDir + "list_item_disabled.png");
            ToggleSkins.Add("ListItem", toggleListItem);

            ToggleButtonSkin toggleMetronome = new ToggleButtonSkin();
            // The studio transport toggles (Metronome, Play, Looper, Stop, Rec) each load a press,
            // normal and disabled file with the same prefix. Checked draws the press image.
            toggleMetronome.Checked = Visuals.LoadImage(SkinDir + "studio_metronome_press.png");
            toggleMetronome.Unchecked = Visuals.LoadImage(SkinDir + "studio_metronome_normal.png");
            toggleMetronome.Disabled = Visuals.LoadImage(SkinDir + "studio_metronome_disabled.png");
            ToggleSkins.Add("Metronome", toggleMetronome);

            ToggleButtonSkin togglePlay = new ToggleButtonSkin();
            togglePlay.Checked = Visuals.LoadImage(SkinDir + "studio_play_press.png");
            togglePlay.Unchecked = Visuals.LoadImage(SkinDir + "studio_play_normal.png");
            togglePlay.Disabled = Visuals.LoadImage(SkinDir + "studio_play_disabled.png");
            ToggleSkins.Add("Play", togglePlay);


            // The key is "Looper" but the files use the "studio_loop" prefix. Callers must use the
            // key, not the file prefix.
            ToggleButtonSkin toggleLooper = new ToggleButtonSkin();
            toggleLooper.Checked = Visuals.LoadImage(SkinDir + "studio_loop_press.png");
            toggleLooper.Unchecked = Visuals.LoadImage(SkinDir + "studio_loop_normal.png");
            toggleLooper.Disabled = Visuals.LoadImage(SkinDir + "studio_loop_disabled.png");
            ToggleSkins.Add("Looper", toggleLooper);

            ToggleButtonSkin toggleStop = new ToggleButtonSkin();
            toggleStop.Checked = Visuals.LoadImage(SkinDir + "studio_stop_press.png");
            toggleStop.Unchecked = Visuals.LoadImage(SkinDir + "studio_stop_normal.png");
            toggleStop.Disabled = Visuals.LoadImage(SkinDir + "studio_stop_disabled.png");
            ToggleSkins.Add("Stop", toggleStop);


            // Rec is the last of the five transport toggles, and it has its own disabled artwork
            // like the others.
            ToggleButtonSkin toggleRec = new ToggleButtonSkin();
            toggleRec.Checked = Visuals.LoadImage(SkinDir + "studio_rec_press.png");
            toggleRec.Unchecked = Visuals.LoadImage(SkinDir + "studio_rec_normal.png");
            toggleRec.Disabled = Visuals.LoadImage(SkinDir + "studio_rec_disabled.png");
            ToggleSkins.Add("Rec", toggleRec);

            // The Nav* names are looked up by NavigationBar. Their disabled state reuses the
            // unselected image.
            ToggleButtonSkin toggleHome = new ToggleButtonSkin();
            // Navigation images sit in a "navigation/" subfolder under SkinDir. Checked draws the
            // selected image, so the checked toggle marks the current section.
            toggleHome.Checked = Visuals.LoadImage(SkinDir + "navigation/toggle_home_selected.png");
            toggleHome.Unchecked = Visuals.LoadImage(SkinDir + "navigation/toggle_home_unselected.png");
            toggleHome.Disabled = Visuals.LoadImage(SkinDir + "navigation/toggle_home_unselected.png");
            ToggleSkins.Add("NavHome", toggleHome);

            ToggleButtonSkin toggleInstr = new ToggleButtonSkin();
            // Follows the same pattern as NavHome, so a disabled NavInstr looks like an unselected
            // one.
            toggleInstr.Checked = Visuals.LoadImage(SkinDir + "navigation/toggle_instr_selected.png");
            toggleInstr.Unchecked = Visuals.LoadImage(SkinDir + "navigation/toggle_instr_unselected.png");
            toggleInstr.Disabled = Visuals.LoadImage(SkinDir + "navigation/toggle_instr_unselected.png");
            ToggleSkins.Add("NavInstr", toggleInstr);

            ToggleButtonSkin toggleStudio = new ToggleButtonSkin();
            // The NavStudio skin is built the same way as the other Nav* skins.
            toggleStudio.Checked = Visuals.LoadImage(SkinDir + "navigation/toggle_studio_selected.png");
            toggleStudio.Unchecked = Visuals.LoadImage(SkinDir + "navigation/toggle_studio_unselected.png");
            toggleStudio.Disabled = Visuals.LoadImage(SkinDir + "navigation/toggle_studio_unselected.png");
            ToggleSkins.Add("NavStudio", toggleStudio);

            ToggleButtonSkin toggleSettings = new ToggleButtonSkin();
            // NavSettings is the last of the four navigation skins.
            toggleSettings.Checked = Visuals.LoadImage(SkinDir + "navigation/toggle_settings_selected.png");
            toggleSettings.Unchecked = Visuals.LoadImage(SkinDir + "navigation/toggle_settings_unselected.png");
            toggleSettings.Disabled = Visuals.LoadImage(SkinDir + "navigation/toggle_settings_unselected.png");
            ToggleSkins.Add("NavSettings", toggleSettings);

            // Keyboard key skins use one image for all three states, so they look the same whether
            // checked or not.
            ToggleButtonSkin toggleCharKey = new ToggleButtonSkin();
            // Here Size comes from key_char.png, because that file is also the Unchecked image.
            toggleCharKey.Checked = Visuals.LoadImage(SkinDir + "key_char.png");
            toggleCharKey.Unchecked = Visuals.LoadImage(SkinDir + "key_char.png");
            toggleCharKey.Disabled = Visuals.LoadImage(SkinDir + "key_char.png");
            ToggleSkins.Add("CharKey", toggleCharKey);

            ToggleButtonSkin toggleModifierKey = new ToggleButtonSkin();
            // Modifier keys follow the same single-image pattern as character keys.
            toggleModifierKey.Checked = Visuals.LoadImage(SkinDir + "key_modifier.png");
            toggleModifierKey.Unchecked = Visuals.LoadImage(SkinDir + "key_modifier.png");
            toggleModifierKey.Disabled = Visuals.LoadImage(SkinDir + "key_modifier.png");
            ToggleSkins.Add("ModifierKey", toggleModifierKey);

            ToggleButtonSkin toggleSpaceKey = new ToggleButtonSkin();
            // The space key has its own image. Its Size, taken from key_space.png, can therefore
            // differ from the character key's.
            toggleSpaceKey.Checked = Visuals.LoadImage(SkinDir + "key_space.png");
            toggleSpaceKey.Unchecked = Visuals.LoadImage(SkinDir + "key_space.png");
            toggleSpaceKey.Disabled = Visuals.LoadImage(SkinDir + "key_space.png");
            ToggleSkins.Add("SpaceKey", toggleSpaceKey);

            // The OK key is the only key skin with separate disabled artwork.
            ToggleButtonSkin toggleOkKey = new ToggleButtonSkin();
            toggleOkKey.Checked = Visuals.LoadImage(SkinDir + "key_cmd_ok.png");
            toggleOkKey.Unchecked = Visuals.LoadImage(SkinDir + "key_cmd_ok.png");
            toggleOkKey.Disabled = Visuals.LoadImage(SkinDir + "key_cmd_ok_disabled.png");
            ToggleSkins.Add("OkCmdKey", toggleOkKey);

            // Unlike OkCmdKey, the cancel key keeps the same image when disabled, so it shows no
            // disabled state.
            ToggleButtonSkin toggleCancelKey = new ToggleButtonSkin();
            toggleCancelKey.Checked = Visuals.LoadImage(SkinDir + "key_cmd_cancel.png");
            toggleCancelKey.Unchecked = Visuals.LoadImage(SkinDir + "key_cmd_cancel.png");
            toggleCancelKey.Disabled = Visuals.LoadImage(SkinDir + "key_cmd_cancel.png");
            ToggleSkins.Add("CancelCmdKey", toggleCancelKey);
        }
        /// <summary>
        /// Images are keyed either by a short name or by their file name. Lookups must use exactly
        /// the key given here.
        /// </summary>
        private static void LoadImages()
        {
            // A single local is reused for every load. Its initial null is always overwritten
            // before the first Add.
            IImage img = null;

            img = Visuals.LoadImage(SkinDir + "button_left.png");
            // Keys "LeftArrow", "RightArrow", "LeftArrowGray" and "RightArrowGray" must keep
            // exactly these spellings, because LoadButtonSkins indexes Images with them.
            Images.Add("LeftArrow", img);

            img = Visuals.LoadImage(SkinDir + "button_right.png");
            Images.Add("RightArrow", img);

            img = Visuals.LoadImage(SkinDir + "button_left_disabled.png");
            Images.Add("LeftArrowGray", img);

            img = Visuals.LoadImage(SkinDir + "button_right_disabled.png");
            Images.Add("RightArrowGray", img);

            img = Visuals.LoadImage(SkinDir + "keyboard.png");
            // The key is the file name without the folder. Callers write Images["keyboard.png"],
            // not "skins/keyboard.png".
            Images.Add("keyboard.png", img);

            img = Visuals.LoadImage(SkinDir + "textbox_background.png");
            Images.Add("textbox_background.png", img);

            img = Visuals.LoadImage(SkinDir + "menu_background.png");
            // DebugPage draws this image as its page background.
            Images.Add("menu_background.png", img);

            // Icons come from "icons/" rather than SkinDir.
            img = Visuals.LoadImage("icons/icon_metronome_off.png");
            // The key drops the "icons/" prefix, so icons are looked up by bare file name like
            // skin images are.
            Images.Add("icon_metronome_off.png", img);

            img = Visuals.LoadImage("icons/icon_metronome_on.png");
            Images.Add("icon_metronome_on.png", img);

            img = Visuals.LoadImage("icons/icon_vibrate_off.png");
            Images.Add("icon_vibrate_off.png", img);

            img = Visuals.LoadImage("icons/icon_vibrate_on.png");
            // On and off variants are stored as two separate entries, and callers choose between
            // them by key.
            Images.Add("icon_vibrate_on.png", img);

            img = Visuals.LoadImage("icons/icon_studio_file.png");
            Images.Add("icon_studio_file.png", img);

            img = Visuals.LoadImage(SkinDir + "trackbar.png");
            // Like most entries here, trackbar.png is loaded from SkinDir and keyed by its bare
            // file name.
            Images.Add("trackbar.png", img);

            // Loaded with no folder prefix, as is "dim_overlay.png".
            img = Visuals.LoadImage("studio_track_mute.png");
            Images.Add("studio_track_mute.png", img);

            img = Visuals.LoadImage(SkinDir + "selection_background.png");
            Images.Add("selection_background.png", img);

            img = Visuals.LoadImage(SkinDir + "help_background.png");
            // Every key in this dictionary is unique, since a repeated Add would throw and abort
            // the static constructor.
            Images.Add("help_background.png", img);

            img = Visuals.LoadImage("dim_overlay.png");
            Images.Add("dim_overlay.png", img);

            img = Visuals.LoadImage("icons/icon_play_on.png");
            // The play and recording icons come in on/off pairs, loaded from "icons/" like the
            // metronome and vibrate icons.
            Images.Add("icon_play_on.png", img);

            img = Visuals.LoadImage("icons/icon_play_off.png");
            Images.Add("icon_play_off.png", img);

            img = Visuals.LoadImage("icons/icon_recording_on.png");
            Images.Add("icon_recording_on.png", img);

            img = Visuals.LoadImage("icons/icon_recording_off.png");
            // To add an image, load it and Add it under a new unique key. Any skin that reads it
            // belongs in LoadButtonSkins, which runs after this method.
            Images.Add("icon_recording_off.png", img);
        }
    }
}
