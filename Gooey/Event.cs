namespace Gooey
{
    /// <summary>
    /// Receives the typed text and the key that ended input. Handlers check text for null.
    /// </summary>
    public delegate void KeyboardEventHandler(string text, System.Windows.Forms.Keys key);

    public delegate void KeyEventHandler(System.Windows.Forms.Keys key, char character);

    /// delegate to identify any key or pen event handler
    public delegate void UiEventHandler(UIElement sender, object data);

    /// delegate to identify animation event handler
    public delegate void AnimationEventHandler(Animation animation, UIElement target);

    /// <summary>
    /// check is the button's new checked state.
    /// </summary>
    public delegate void ToggleEventHandler(ToggleButton sender, bool check);

    public delegate void PropertyEventHandler(object sender, PropertyEventArgs e);

    /// <summary>
    /// Top is 0, the default value.
    /// </summary>
    public enum Docking
    {
        Top = 0,
        Bottom,
        Left,
        Right,
        Center,
    }
}
