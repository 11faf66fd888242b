/*
 * Full-screen page that pairs a text box with an on-screen keyboard. Key presses edit the box, and
 * Enter or Cancel are forwarded to CommandPressed subscribers with the current text. Letters and
 * digits are appended and Backspace drops the last character. Space is ignored while the box is
 * empty, and other characters are discarded. Each text change re-enables or disables the
 * keyboard's Enter key depending on whether the box holds any text.
 */
using System;
using System.Collections.Generic;
using Imaging;
using System.Drawing;
using System.Windows.Forms;
using Gooey;
using Caxixi.Utility;

namespace Gooey
{
    public class TextInputDialog : Page
    {
        private Textbox _textBox;
        private Keyboard _keyBoard;

        public event KeyboardEventHandler CommandPressed;

        public TextInputDialog() : base("TextInputDialog")
        {
            Size = new Size(PuddleUI2.AppMetrics.ScreenWidth, PuddleUI2.AppMetrics.ScreenHeight);
            _textBox = new Textbox();
            AddChild(_textBox);
            Layout.CenterHorizontal(_textBox);
            Layout.DockBottom(_textBox, 169);
            _keyBoard = new Keyboard();
            _keyBoard.KeyPressed += new KeyEventHandler(_keyBoard_KeyPressed);
            AddChild(_keyBoard);
            Layout.DockBottom(_keyBoard, 0);
            _textBox.TextChanged += new EventHandler(_textBox_TextChanged);
        }
        void _textBox_TextChanged(object sender, EventArgs e)
        {
            _keyBoard.EnterKeyEnabled = _textBox.Text.Length > 0;
        }
        void _keyBoard_KeyPressed(Keys key, char character)
        {
            // This test comes first, so a letter or digit is appended whatever key code comes with
            // it.
            if (Char.IsLetterOrDigit(character))
            {
                _textBox.Text += character;
            }
            else if (key == Keys.Back)
            {
                if (_textBox.Text.Length > 0)
                {
                    _textBox.Text = _textBox.Text.Remove(_textBox.Text.Length - 1, 1);
                }
            }
            else if (key == Keys.Space)
            {
                // This blocks leading spaces: Space on an empty box does nothing, while on "ab" it
                // gives "ab ".
                if (_textBox.Text.Length > 0)
                {
                    _textBox.Text += character;
                }
            }
            else if (key == Keys.Enter || key == Keys.Cancel)
            {
                if (CommandPressed != null)
                {
                    // The dialog neither closes nor clears itself here; subscribers get the full
                    // text and whether Enter or Cancel was pressed.
                    CommandPressed(Text, key);
                }
            }
        }
        public string Text
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }
    }
}
