/*
 * Page for saving the current instrument sounds into a custom preset slot chosen from a list.
 * Picking one of the custom slots opens the on-screen keyboard prefilled with that slot's name.
 * Confirming with Enter stores the sounds under the typed name, and closing the page returns to
 * the instrument editor.
 */
using System;
using System.Collections.Generic;
using Gooey;
using System.Windows.Forms;
using static PuddleUI2.CaxixiCore;
using Caxixi;
using PulseType = Caxixi.Motion.PulseType;

namespace PuddleUI2
{
  public class SavePresetPage : SelectionPage
  {
    private KeyboardEventHandler _keyboardCmdHandler;

		public SavePresetPage(List<ListItem> presetList) : base("SavePreset")
		{
      Text = "Save";
			ListView.BoundData = presetList;

      ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
			Shown += new EventHandler(SavePresetPage_Shown);
      Closed += new PageResultHandler(SavePresetPage_Closed);
      // Created once, so the same delegate instance is handed to ShowKeyboard on every selection.
      _keyboardCmdHandler = new KeyboardEventHandler(KeyboardCommandHandler);
		}

    void SavePresetPage_Closed(Page sender, PageResult result)
    {
      Visuals.Root.NavigateTo("InstrumentEditor");
    }

		private void SavePresetPage_Shown(object sender, System.EventArgs e)
		{
      // The highlight stays hidden until a custom slot is picked.
      ListView.ShowSelection = false;
		}

    private void _textInputDialog_Closed(object sender, EventArgs e)
    {
    }

    private void ListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      int selectedPresetIndex = ListView.SelectedIndex;
      // Entries at index NumCustom or beyond are ignored: no highlight and no keyboard.
      if (selectedPresetIndex < Engine.NumCustom)
      {
        ListView.ShowSelection = true;
        Visuals.Root.ShowKeyboard(Engine.GetCustomInstrumentName(ListView.SelectedIndex), _keyboardCmdHandler);
      }
    }

    private void KeyboardCommandHandler(string text, Keys key)
    {
      // Enter saves; any other key only drops the highlight. Either way the keyboard is hidden
      // afterwards.
      if (key == Keys.Enter)
      {
        // Set the currnet sounds to this preset
        Instrument inst = new Instrument();
        inst.Name = text;
        inst.InstrumentBottomSound = (InstrumentSound)Engine.GetInstrument(PulseType.ePulseBottom);
        inst.InstrumentTopSound = (InstrumentSound)Engine.GetInstrument(PulseType.ePulseTop);
        inst.InstrumentLeftSound = (InstrumentSound)Engine.GetInstrument(PulseType.ePulseLeft);
        inst.InstrumentRightSound = (InstrumentSound)Engine.GetInstrument(PulseType.ePulseRight);
        inst.InstrumentUpSound = (InstrumentSound)Engine.GetInstrument(PulseType.ePulseUp);
        inst.InstrumentDownSound = (InstrumentSound)Engine.GetInstrument(PulseType.ePulseDown);

        // The preset is stored at the selected list index, and the list caption changes to the new
        // name right away.
        Engine.SetCustomInstrument(ListView.SelectedIndex, inst);
        ListView.SetItemText(ListView.SelectedIndex, inst.Name);
      }
      else
      {
        ListView.ShowSelection = false;
      }
      Visuals.Root.HideKeyboard();
    }
	}
}
