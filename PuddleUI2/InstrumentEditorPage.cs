/*
 * Page for editing the sound assigned to each pod of an instrument circle, with Load, Save and
 * Random buttons across the top. Load and Save navigate to the preset pages. Touching a pod
 * navigates to sound selection for that pulse type, and Random assigns random sounds through the
 * engine. Whenever the page is shown or randomized, SetInstrumentIcons reads the engine's current
 * assignments back into the pod icons and skins.
 */
using System;
using Caxixi;
using Gooey;
using static PuddleUI2.CaxixiCore;

namespace PuddleUI2
{
  public class InstrumentEditorPage : Page
  {
    private InstrumentCircle _uiInstrCircle;
    private Button _btnLoadPreset;
    private Button _btnSavePreset;
    private Button _btnRandom;
    private Imaging.IImage _imgBackground;

    public InstrumentEditorPage() : base("InstrumentEditor")
    {
      _imgBackground = Resources.Images["menu_background.png"];
      #region global controls
      _uiInstrCircle = new InstrumentCircle("PodEdit");
      // Centers the circle on the page, then moves it down 15 pixels.
      _uiInstrCircle.Location = new System.Drawing.Point((Size.Width - _uiInstrCircle.Size.Width) / 2, (Size.Height - _uiInstrCircle.Size.Height) / 2 + 15);
      _uiInstrCircle.PodTouched += new PodEventHandler(_uiInstrCircle_PodTouched);

      int x = 11;
      int y = 3;
      // All three buttons share the Default skin, so each next button sits one skin width plus a
      // 4-pixel gap to the right, starting at x = 11.
      int buttonSpacing = Resources.Skins["Default"].Size.Width + 4;

      _btnLoadPreset = new Button(Resources.Skins["Default"]);
      _btnLoadPreset.Text = "Load";
      _btnLoadPreset.Location = new System.Drawing.Point(x, y);
      _btnLoadPreset.Clicked += new EventHandler(load_Clicked);
      x += buttonSpacing;

      _btnSavePreset = new Button(Resources.Skins["Default"]);
      _btnSavePreset.Text = "Save";
      _btnSavePreset.Location = new System.Drawing.Point(x, y);
      _btnSavePreset.Clicked += new EventHandler(save_Clicked);
      x += buttonSpacing;

      _btnRandom = new Button(Resources.Skins["Default"]);
      _btnRandom.Text = "Random";
      _btnRandom.Location = new System.Drawing.Point(x, y);
      _btnRandom.Clicked += new EventHandler(_btnRandom_Clicked);
      #endregion

      AddChild(_uiInstrCircle);
      AddChild(_btnLoadPreset);
      AddChild(_btnSavePreset);
      AddChild(_btnRandom);

      Shown += new EventHandler(InstrumentEditorPage_Shown);
    }

    private void _btnRandom_Clicked(object sender, EventArgs e)
    {
      RandomSet();
    }

    private void _uiInstrCircle_PodTouched(Caxixi.Motion.PulseType pulseType)
    {
      // The touched pod's pulse type is passed as the navigation argument for the
      // InstrumentSoundSelection page.
      Visuals.Root.NavigateTo("InstrumentSoundSelection", pulseType);
    }

    public override void Render()
    {
      Gooey.Visuals.DrawImage(_imgBackground, Location.X, Location.Y); 
      base.Render();
    }

    private void InstrumentEditorPage_Shown(object sender, EventArgs e)
    {
      SetInstrumentIcons();
    }

    private void load_Clicked(object sender, EventArgs e)
    {
      Visuals.Root.NavigateTo("LoadPreset");
    }

    private void save_Clicked(object sender, EventArgs e)
    {
      Visuals.Root.NavigateTo("SavePreset");
    }

    #region UI update functions
    private void RandomSet()
    {
      Random rand = new Random();
      // Random.Next excludes its upper bound, so each slot gets a sound index from 0 to 48.
      int numSounds = 49;
      Engine.SetInstrumentTop(rand.Next(0, numSounds));
      Engine.SetInstrumentBottom(rand.Next(0, numSounds));
      Engine.SetInstrumentLeft(rand.Next(0, numSounds));
      Engine.SetInstrumentRight(rand.Next(0, numSounds));
      Engine.SetInstrumentDown(rand.Next(0, numSounds));
      SetInstrumentIcons();
    }

    private void SetInstrumentIcons()
		{
			// Indices 0 to 4 are cast to PulseType, both to query the engine and to pick the
			// matching circle button.
			for (int i = 0; i < 5; i++) 
			{
				int sound = Engine.GetInstrument((Caxixi.Motion.PulseType)i);
        _uiInstrCircle.Buttons[i].Icon = "icons/Instruments/" + ImageFile.GetValue((InstrumentSound)sound);

          // Sound 0 keeps the plain PodEdit skin; any other sound shows the PodEditAssigned skin.
          if (sound != 0)
          {
            _uiInstrCircle.Buttons[i].Skin = Resources.Skins["PodEditAssigned"];
          }
          else
          {
            _uiInstrCircle.Buttons[i].Skin = Resources.Skins["PodEdit"];
          }
			}

      // Invalidate so the changed icons and skins are redrawn.
      Invalidate();
		} 
		#endregion
  }
}
