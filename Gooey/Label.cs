/*
 * A text element that draws its text in TextBrush, which defaults to stock white, or in stock gray
 * when disabled, and then lets the base class render over it.
 */
using System.Drawing;

namespace Gooey
{
    class Label : UIElement
    {
        public Brush TextBrush;

        public Label()
            : base()
        {
            this.TextBrush = Gooey.Stock.Brushes.White;
        }

        public override void Render()
        {
            if (this.Enabled == false)
                Visuals.DrawText(this.Text, this.Font, Stock.Brushes.Gray, this.Bounds, this.TextFormat);
            else
                Visuals.DrawText(this.Text, this.Font, this.TextBrush, this.Bounds, this.TextFormat);

            base.Render();
        }
    }
}
