/*
 * A base for elements that hold children, drawing them and routing mouse input to them in
 * coordinates relative to the container. Render shifts the drawing origin by the container's
 * location so children can use local positions. The preview mouse methods shift the event point
 * the same way and then ask children from the last added to the first.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Gooey
{
    public abstract class UIContainer : UIElement
    {

        #region Ctors
        public UIContainer() : base()
        {
            Children = new List<UIElement>();
        }

        #endregion

        #region Public Methods
        public override void Render()
        {
            // Children are drawn in list order, so later ones paint over earlier ones. The
            // translation is undone afterwards so that siblings aren't shifted.
            Visuals.Translate(Location.X, Location.Y);
            foreach (UIElement element in Children)
            {
                if (element.Visible)
                    element.Render();
            }
            Visuals.Translate(-Location.X, -Location.Y);

            base.Render();
        }

        public virtual void AddChild(UIElement element)
        {
            element.Parent = this;
            Children.Add(element);
        }

        public virtual void RemoveChild(UIElement element)
        {
            element.Parent = null;
            Children.Remove(element);
        }

        public void ClearChildren()
        {
            // Unlike RemoveChild, this leaves each removed child's Parent as it was.
            Children.Clear();
        }
        #endregion

        #region Public Mouse Events

        public override UIElement PreviewMouseMove(object sender, MouseEventArgs e)
        {
            //Send translated relativeEventArgs
            MouseEventArgs childRelativeEventArgs = new MouseEventArgs(e.Button, 1, e.X - Location.X, e.Y - Location.Y, 0);

            // A hidden container returns null, so none of its children receive the event.
            if (!Visible) return null;
            // Walks backward so the topmost (last drawn) child under the point gets the event
            // first; the first non-null hit ends the search.
            for (int i = Children.Count - 1; i >= 0; --i)
            {
                UIElement hit = Children[i].PreviewMouseMove(this, childRelativeEventArgs);
                if (hit != null)
                    return hit;
            }
            // When no child is hit, the container tests itself with the untranslated point, since
            // its own bounds are in its parent's coordinates.
            return base.PreviewMouseMove(this, e);
        }

        public override UIElement PreviewMouseDown(object sender, MouseEventArgs e)
        {
            //Send translated relativeEventArgs
            MouseEventArgs childRelativeEventArgs = new MouseEventArgs(e.Button, 1, e.X - Location.X, e.Y - Location.Y, 0);

            if (!Visible) return null;
            for (int i = Children.Count - 1; i >= 0; --i)
            {
                UIElement hit = Children[i].PreviewMouseDown(this, childRelativeEventArgs);
                if (hit != null)
                    return hit;
            }
            return base.PreviewMouseDown(this, e);
        }

        public override UIElement PreviewMouseUp(object sender, MouseEventArgs e)
        {
            //Send translated relativeEventArgs
            MouseEventArgs childRelativeEventArgs = new MouseEventArgs(e.Button, 1, e.X - Location.X, e.Y - Location.Y, 0);

            if (!Visible) return null;
            for (int i = Children.Count - 1; i >= 0; --i)
            {
                UIElement hit = Children[i].PreviewMouseUp(this, childRelativeEventArgs);
                if (hit != null)
                    return hit;
            }
            return base.PreviewMouseUp(this, e);
        }
        #endregion

        #region Protected
        protected List<UIElement> Children;
        #endregion
    }
}
