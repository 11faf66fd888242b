/*
 * Builds a 240x176 on-screen keyboard of 31 toggle buttons in four rows over a background image,
 * and turns button presses into characters. Each button's Tag holds a Keys value that sets both
 * its caption and the character it produces. The shared MouseDown handler maps that value to a
 * character, tracks the caps-lock state and raises KeyPressed with the key and the character.
 * EnterKeyEnabled lets the owner enable or disable the Save key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Gooey
{
  public class Keyboard : Canvas
	{
    private Imaging.IImage _imgBackground;
    /// <summary>
    /// The hard-coded indices below, up to 30, assume exactly 31 keys.
    /// </summary>
    private int _keyCount = 31;
    private ToggleButton[] _keys;
    /// <summary>
    /// Starts false, so letter keys produce lower-case characters until Caps is pressed.
    /// </summary>
    private bool _capslock;

    public Keyboard()
    {
      _imgBackground = Resources.Images["keyboard.png"];
      this.Size = new Size(240, 176);

      StringFormat sf = new StringFormat();
      sf.Alignment = StringAlignment.Center;
      sf.LineAlignment = StringAlignment.Center;

      _keys = new ToggleButton[_keyCount];
      int x = 0;
      int y = 10;
      // Every slot first gets a CharKey button; slots 19, 27, 28, 29 and 30 are replaced further
      // down with buttons in other skins.
      for (int i = 0; i < _keyCount; i++)
      {
        _keys[i] = new ToggleButton(Gooey.Resources.ToggleSkins["CharKey"]);
        _keys[i].TextFormat = sf;
        _keys[i].MouseDown += new MouseEventHandler(Keyboard_MouseDown);
      }

      /** Add top row of keys in a loop */
      for (int i = 0; i < 10; i++)
      {
        _keys[i].Location = new Point(x, y);
        x += _keys[i].Size.Width;
      }

      /** Add 2nd row of keys in a loop */
      x = 11;
      // Rows sit 42 pixels apart, at y = 10, 52, 94 and 136. The second row starts 11 pixels in,
      // and x grows by each key's width so keys sit edge to edge.
      y += 42;
      for (int i = 10; i < 19; i++)
      {
        _keys[i].Location = new Point(x, y);
        x += _keys[i].Size.Width;
      }

      /** Add 3rd row of keys in a loop */
      x = 0;
      y += 42;
      _keys[19] = new ToggleButton(Gooey.Resources.ToggleSkins["ModifierKey"]);
      _keys[19].TextFormat = sf;
      _keys[19].MouseDown += new MouseEventHandler(Keyboard_MouseDown);
      _keys[19].Location = new Point(x, y);
      x += _keys[19].Size.Width;

      for (int i = 20; i < 27; i++)
      {
        _keys[i].Location = new Point(x, y);
        x += _keys[i].Size.Width;
      }
      _keys[27] = new ToggleButton(Gooey.Resources.ToggleSkins["ModifierKey"]);
      _keys[27].TextFormat = sf;
      _keys[27].MouseDown += new MouseEventHandler(Keyboard_MouseDown);
      _keys[27].Location = new Point(x, y);

      /** Add 4th row of keys */
      x = 0;
      y += 42;
      _keys[28] = new ToggleButton(Gooey.Resources.ToggleSkins["CancelCmdKey"]);
      _keys[28].TextFormat = sf;
      _keys[28].MouseDown += new MouseEventHandler(Keyboard_MouseDown);
      _keys[28].Location = new Point(x, y);
      x += _keys[28].Size.Width;

      _keys[29] = new ToggleButton(Gooey.Resources.ToggleSkins["SpaceKey"]);
      _keys[29].TextFormat = sf;
      _keys[29].MouseDown += new MouseEventHandler(Keyboard_MouseDown);
      _keys[29].Location = new Point(x, y);
      x += _keys[29].Size.Width;
      _keys[30] = new ToggleButton(Gooey.Resources.ToggleSkins["OkCmdKey"]);
      _keys[30].TextFormat = sf;
      _keys[30].MouseDown += new MouseEventHandler(Keyboard_MouseDown);
      _keys[30].Location = new Point(x, y);
      
      /** Add control properties */
      #region top row
      //top row
      _keys[0].Tag = Keys.Q;
      _keys[1].Tag = Keys.W;
      _keys[2].Tag = Keys.E;
      _keys[3].Tag = Keys.R;
      _keys[4].Tag = Keys.T;
      _keys[5].Tag = Keys.Y;
      _keys[6].Tag = Keys.U;
      _keys[7].Tag = Keys.I;
      _keys[8].Tag = Keys.O;
      _keys[9].Tag = Keys.P;
      #endregion
      #region 2nd row
      _keys[10].Tag = Keys.A;
      _keys[11].Tag = Keys.S;
      _keys[12].Tag = Keys.D;
      _keys[13].Tag = Keys.F;
      _keys[14].Tag = Keys.G;
      _keys[15].Tag = Keys.H;
      _keys[16].Tag = Keys.J;
      _keys[17].Tag = Keys.K;
      _keys[18].Tag = Keys.L;
      #endregion
      #region 3rd row
      _keys[19].Tag = Keys.Capital;
      _keys[20].Tag = Keys.Z;
      _keys[21].Tag = Keys.X;
      _keys[22].Tag = Keys.C;
      _keys[23].Tag = Keys.V;
      _keys[24].Tag = Keys.B;
      _keys[25].Tag = Keys.N;
      _keys[26].Tag = Keys.M;
      _keys[27].Tag = Keys.Back;
      #endregion
      #region 4th row
      _keys[28].Tag = Keys.Cancel;
      _keys[29].Tag = Keys.Space;
      _keys[30].Tag = Keys.Enter;
      #endregion

      /** Set the text of the keys as the string representation of the keys contained in the Tag field **/
      foreach (ToggleButton button in _keys)
      {
          // Captions come from the enum name, e.g. Keys.Q gives "Q"; the special keys get their
          // captions overwritten after this loop.
          button.Text = button.Tag.ToString();
          AddChild(button);
      }

      _keys[19].Text = "Caps";
      _keys[27].Text = "Back";
      _keys[29].Text = "_";
      _keys[30].Text = "Save";
		}

    private void Keyboard_MouseDown(object sender, MouseEventArgs e)
    {
		ToggleButton tb = sender as ToggleButton;
		Keys key = (Keys)tb.Tag;
		char charKey;
			// Enter and Cancel both produce '\n', so a KeyPressed listener must check the key to
			// tell them apart. Caps yields '\0', which suppresses the event.
			switch (key)
			{
				case Keys.Enter:
				case Keys.Cancel:
					charKey = '\n';
					break;
				case Keys.Capital:
					_capslock = !_capslock;
					charKey = '\0';
					break;
				case Keys.Back:
					charKey = '\b';
					break;
				case Keys.Space:
					charKey = '_';
					break;
				default:
					// Letter keys take the first character of the enum name, e.g. Keys.Q gives
					// 'Q'.
					charKey = tb.Tag.ToString()[0];
				break;
			}
			if (!_capslock)
			{
				// Without caps lock 'Q' becomes 'q'; lowering leaves '\n', '\b' and '_' unchanged.
				charKey = charKey.ToString().ToLower()[0];
			}
      if ( charKey != '\0' && KeyPressed != null)
        KeyPressed(key, charKey);
		}

		/// <summary>
		/// Write-only switch for the Save key at index 30, which carries Keys.Enter.
		/// </summary>
		public bool EnterKeyEnabled
		{
			set
			{
				_keys[30].Enabled = value;
			}
		}

    #region render
    /// <summary>
    /// <para>Called by a parent container to draw the contained by its Location and Size</para>
    /// </summary>
    public override void Render()
    {
      // The background is drawn first, so the keys rendered by base.Render appear on top of it.
      Visuals.DrawImage(_imgBackground, Location.X, Location.Y);
      base.Render();
    }
    #endregion

    /// <summary>
    /// A character key has been pressed on the On-Screen keyboard
    /// </summary>
    public event KeyEventHandler KeyPressed;
	}
}
