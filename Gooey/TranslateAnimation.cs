using System.Drawing;

namespace Gooey
{
  /// <summary>
  /// An animation that moves the target element by the given translation
  /// </summary>
  class TranslateAnimation : Animation
  {
    private Point _startPoint;
    private long _elapse;
    
    public Point Translation;

    /// <summary>
    /// Default ctor
    /// </summary>
    public TranslateAnimation()
    {
      Running = false;
      _elapse = 0;
    }

    public override void Begin()
    {
      // Movement is relative to wherever the element is when Begin runs.
      _startPoint = TargetElement.Location;
      Running = true;
      base.Begin();
    }

    /// <summary>
    /// Provides elapse time to reflect the animation
    /// </summary>
    /// <param name="elapseMs"></param>
    public override void Tick(long elapseMs)
    {
      if(Running)
      {
        _elapse += elapseMs;
        if(_elapse < Duration)
        {
          float ratio = (float)_elapse / (float)Duration;
          // Linear interpolation, e.g. Translation (100,0), Duration 500 and 250 ms elapsed moves
          // X by 50.
          TargetElement.Location = new Point((int)(_startPoint.X + (Translation.X * ratio)), (int)(_startPoint.Y + (Translation.Y * ratio)));
        }
        else
        {
          Running = false;
          _elapse = 0;
          // Snaps to the exact end point so truncation during the run never leaves the element
          // short. _elapse was reset above, so calling Begin again replays the move.
          TargetElement.Location = new Point(_startPoint.X + Translation.X, _startPoint.Y + Translation.Y);
          FireAnimationComplete();
        }
      }
    }
  }
}
