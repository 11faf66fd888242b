/*
 * Carries one arbitrary object as event data, fixed when the event arguments are constructed.
 */
using System;
using System.Windows.Forms;

namespace Gooey
{
    public class PropertyEventArgs : EventArgs
    {
        private object _value;
        public object Value { get { return _value; } }

        public PropertyEventArgs(object value)
        {
            _value = value;
        }
    }
}
