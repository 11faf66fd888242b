/*
 * Builds a settings page whose controls take their starting state from the shared
 * CaxixiCore.Engine and write each change straight back to it. Three combo boxes map a step of 1
 * to 10 onto an axis threshold through ThresholdToValue and ValueToThreshold. A two-item combo box
 * holds the hand preference, and two toggle buttons flip engine flags. Rows are stacked by a
 * running y coordinate, and the About button navigates to the page named "About".
 */
using System;
using Gooey;
using Stock = Gooey.Stock;
using Caxixi;
using System.Drawing;

namespace PuddleUI2
{
    internal class SettingsPage : Page
    {
        /// <summary>
        /// Steps run from _MinValue to _MaxValue; ValueToThreshold maps step 1 to _Floor + 1.0 =
        /// 1.5 and step 10 to _Floor + 0.1 = 0.6, so a higher step gives a lower threshold.
        /// </summary>
        private const int _MinValue = 1;
        private const int _MaxValue = 10;
        private const double _Floor = 0.5;
        private const double _Delta = 0.1;
        private const double _Ceiling = 1.5;

        GridLayout _gridLayout;
        ComboBox _cbHandedness;
        ToggleButton _btnVibration;
        ToggleButton _btnAutoTrim;
        ComboBox _cbYSensitivity;
        ComboBox _cbXSensitivity;
        ComboBox _cbZSensitivity;
        Label _lblHandedness;
        Label _lblSensitivity;
        Label _lblYAxis;
        Label _lblXAxis;
        Label _lblZAxis;
        Label _labelVibration;
        Label _lblAutoTrim;
        Button _btnAbout;

        public SettingsPage()
            : base("Settings")
        {
            // Both starting coordinates reuse _MaxValue, so the first row sits 10 pixels in from
            // the left and top; fieldOffset is the x where every input column starts.
            int x, y;
            Size labelSize = new Size(100, 32);
            Size textBoxSize = new Size(110, 35);
            x = _MaxValue;
            y = _MaxValue;
            int fieldOffset = 115;
            int indent = 16;

            //  Sensitivity
            //------------------
            _lblSensitivity = new Label();
            _lblSensitivity.Location = new Point(x, y);
            _lblSensitivity.Size = labelSize;
            _lblSensitivity.Text = "Sensitivity";
            _lblSensitivity.Font = Stock.Fonts.ArialBold;
            AddChild(_lblSensitivity);

            // Each row moves y down by the label height of 32, plus 2 between axis rows, so the X,
            // Y and Z rows sit at y = 42, 76 and 110.
            y += labelSize.Height;
            //  X-axis
            _lblXAxis = new Label();
            _lblXAxis.Location = new Point(x+indent, y);
            _lblXAxis.Size = labelSize;
            _lblXAxis.Text = "X-axis";
            AddChild(_lblXAxis);

            _cbXSensitivity = new ComboBox();
            _cbXSensitivity.Location = new Point(fieldOffset, y);
            _cbXSensitivity.Size = textBoxSize;
            _cbXSensitivity.Text = CaxixiCore.Engine.ThresholdY.ToString();
            _cbXSensitivity.SelectedIndexChanged += new EventHandler(_leftRightSensitivity_SelectedIndexChanged);
            AddChild(_cbXSensitivity);

            y += labelSize.Height + 2;
            //  Y-axis
            _lblYAxis = new Label();
            _lblYAxis.Location = new Point(x+indent, y);
            _lblYAxis.Size = labelSize;
            _lblYAxis.Text = "Y-axis";
            AddChild(_lblYAxis);

            _cbYSensitivity = new ComboBox();
            _cbYSensitivity.Location = new Point(fieldOffset, y);
            _cbYSensitivity.Size = textBoxSize;
            _cbYSensitivity.Text = CaxixiCore.Engine.ThresholdX.ToString();
            _cbYSensitivity.SelectedIndexChanged += new EventHandler(_topBottomSensitivity_SelectedIndexChanged);
            AddChild(_cbYSensitivity);

            y += labelSize.Height + 2;
            //  Z-axis
            _lblZAxis = new Label();
            _lblZAxis.Location = new Point(x+indent, y);
            _lblZAxis.Size = labelSize;
            _lblZAxis.Text = "Z-axis";
            AddChild(_lblZAxis);

            _cbZSensitivity = new ComboBox();
            _cbZSensitivity.Location = new Point(fieldOffset, y);
            _cbZSensitivity.Size = textBoxSize;
            _cbZSensitivity.Text = CaxixiCore.Engine.ThresholdZ.ToString();
            _cbZSensitivity.SelectedIndexChanged += new EventHandler(_upDownSensitivity_SelectedIndexChanged);
            AddChild(_cbZSensitivity);

            y += labelSize.Height + 2;

            // Items are the ints 1 to 10, so combo index i shows step i + 1, which is why each
            // sensitivity handler adds 1 back.
            for (int i = _MinValue; i <= _MaxValue; i++)
            {
                _cbYSensitivity.AddItem(i);
                _cbXSensitivity.AddItem(i);
                _cbZSensitivity.AddItem(i);
            }
            // The SelectedIndexChanged handlers are already attached, so these assignments fire
            // them and write the threshold back to the engine: a threshold of 1.1 gives index 4,
            // step 5, and ValueToThreshold(5) = 1.1 again. The ComboBox setter clamps any result
            // outside 0 to 9.
            _cbXSensitivity.SelectedIndex = ThresholdToValue(CaxixiCore.Engine.ThresholdX);
            _cbYSensitivity.SelectedIndex = ThresholdToValue(CaxixiCore.Engine.ThresholdY);
            _cbZSensitivity.SelectedIndex = ThresholdToValue(CaxixiCore.Engine.ThresholdZ);

            //  Handedness
            //------------------
            y += 15;
            _lblHandedness = new Label();
            _lblHandedness.Location = new Point(x, y);
            _lblHandedness.Size = labelSize;
            _lblHandedness.Text = "Handedness";
            AddChild(_lblHandedness);
            _cbHandedness = new ComboBox();
            _cbHandedness.Size = textBoxSize;
            _cbHandedness.Location = new Point(fieldOffset, y);
            _cbHandedness.AddItem("Left");
            _cbHandedness.AddItem("Right");
            // The index is set before the handler is attached, so this first assignment does not
            // write back to the engine; the ComboBox setter clamps an out-of-range value to 0 or
            // 1.
            _cbHandedness.SelectedIndex = (int)CaxixiCore.Engine.HandPreference;
            _cbHandedness.SelectedIndexChanged += new EventHandler(_handed_SelectedIndexChanged);
            AddChild(_cbHandedness);

            //  Other Settings
            //---------------------------
            y += labelSize.Height + 6;
            _labelVibration = new Label();
            _labelVibration.Text = "Vibration";
            _labelVibration.Location = new Point(x, y);
            _labelVibration.Size = labelSize;
            AddChild(_labelVibration);
            _btnVibration = new ToggleButton(Resources.ToggleSkins["Checkbox"]);
            _btnVibration.Location = new Point(fieldOffset + 4, y + 2);
            _btnVibration.Checked = CaxixiCore.Engine.Vibration;
            _btnVibration.MouseDown += new System.Windows.Forms.MouseEventHandler(_vibration_MouseDown);
            AddChild(_btnVibration);

            y += labelSize.Height + 2;

            _lblAutoTrim = new Label();
            _lblAutoTrim.Text = "Auto-Trim";
            _lblAutoTrim.Location = new Point(x, y);
            _lblAutoTrim.Size = labelSize;
            AddChild(_lblAutoTrim);
            _btnAutoTrim = new ToggleButton(Resources.ToggleSkins["Checkbox"]);
            _btnAutoTrim.Location = new Point(fieldOffset + 4, y + 2);
            _btnAutoTrim.Checked = CaxixiCore.Engine.RecorderAutoTrimFlag;
            _btnAutoTrim.MouseDown += new System.Windows.Forms.MouseEventHandler(_autoTrim_MouseDown);
            AddChild(_btnAutoTrim);

            y += labelSize.Height + 2;
            _btnAbout = new Button(Resources.Skins["Default"]);
            _btnAbout.Text = "About";
            _btnAbout.Location = new Point(fieldOffset + 5, y);
            AddChild(_btnAbout);
            // AddChild must come first because CenterHorizontal and DockBottom read the parent's
            // size; together they replace the location set above, centering the button 5 pixels
            // above the page bottom.
            Layout.CenterHorizontal(_btnAbout);
            Layout.DockBottom(_btnAbout, 5);
            _btnAbout.MouseDown += new System.Windows.Forms.MouseEventHandler(_btnAbout_MouseDown);
        }


        private void _btnAbout_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Visuals.Root.NavigateTo("About");
        }

        private void _autoTrim_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The engine flag is flipped first and the checkbox is then copied from it, so the
            // checkbox shows the engine's value.
            CaxixiCore.Engine.RecorderAutoTrimFlag = !CaxixiCore.Engine.RecorderAutoTrimFlag;
            _btnAutoTrim.Checked = CaxixiCore.Engine.RecorderAutoTrimFlag;
        }

        private void _vibration_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            CaxixiCore.Engine.Vibration = !CaxixiCore.Engine.Vibration;
            _btnVibration.Checked = CaxixiCore.Engine.Vibration;
        }

        private void _handed_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 ("Left") and 1 ("Right") are cast straight to Handedness, so the item order
            // has to match the enum's values.
            CaxixiCore.Engine.HandPreference =
                    (Handedness)_cbHandedness.SelectedIndex;
        }

        private void _topBottomSensitivity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is 0-based while the items start at 1, so adding 1 gives the step; for
            // index 4 the label shows "5" and the threshold becomes 1.1.
            int index = _cbYSensitivity.SelectedIndex + 1;
            CaxixiCore.Engine.ThresholdY = ValueToThreshold(index);
            _cbYSensitivity.Text = index.ToString();
        }

        private void _leftRightSensitivity_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = _cbXSensitivity.SelectedIndex + 1;
            CaxixiCore.Engine.ThresholdX = ValueToThreshold(index);
            _cbXSensitivity.Text = index.ToString();
        }

        private void _upDownSensitivity_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = _cbZSensitivity.SelectedIndex + 1;
            CaxixiCore.Engine.ThresholdZ = ValueToThreshold(index);
            _cbZSensitivity.Text = index.ToString();
        }

        /// <summary>
        /// Example: threshold 1.1 gives 10 - (0.6 * 10) = 4, which is index 4 (step 5). The cast
        /// truncates, after rounding off the floating-point error of the subtraction.
        /// </summary>
        private int ThresholdToValue(double iThreshold)
        {
            double delta = iThreshold - _Floor;
            return (int)Math.Round(_MaxValue - (delta * _MaxValue), 6);
        }

        /// <summary>
        /// Example: step 5 gives 0.5 + (10 - 5 + 1) / 10.0 = 1.1; the double cast keeps the
        /// division from truncating to 0 for steps 2 to 10.
        /// </summary>
        private double ValueToThreshold(int iValue)
        {
            return _Floor + ((_MaxValue - iValue + 1) / (double)_MaxValue);
        }
    }
}
