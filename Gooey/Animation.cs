using System.Runtime.CompilerServices;

namespace Gooey
{
  /// <summary>
  /// A base class for implementing animation objects
  /// </summary>
  public abstract class Animation
  {
    /// <summary>
    /// Every animation registers itself with Visuals when constructed and is ticked from then on,
    /// so Visuals.Initialize must already have run.
    /// </summary>
    public Animation()
    {
      AutoReverse = false;
      Visuals.AddAnimation(this);
    }

    // Called before the animation starts 
    public virtual void Begin()
    {
      Visuals.PlayAnimation(this);
    }

    // Called repeatedly to provide elapsed time
    public abstract void Tick(long elapseMs);

    public event AnimationEventHandler AnimationComplete;
    
    // The element that this animation will mutate
    public UIElement TargetElement
    {
      get;
      set;
    }

    // Duration of animation in milliseconds
    public long Duration
    {
      get;
      set;
    }

    public bool Running
    {
      get;
      set;
    }

    public bool Loop
    {
      get;
      set;
    }

    public bool AutoReverse
    {
      get;
      set;
    }

    protected void FireAnimationComplete()
    {
      // With no subscribers the event is null, so it is checked before raising.
      if (AnimationComplete != null)
      {
        AnimationComplete(this, TargetElement);
      }
    }
  }
}
