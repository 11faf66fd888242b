/*
 * Steps a Sprite's Frame through its frames in proportion to elapsed time, fed by repeated Tick
 * calls after Begin. On reaching Duration it rewinds to frame 0, raises AnimationComplete, and
 * then either restarts (Loop) or stops.
 */
namespace Gooey
{
  class FrameAnimation : Animation
  {
    public Sprite _targetSprite;
    private long _elapse;

    /// <summary>
    /// Default ctor
    /// </summary>
    public FrameAnimation()
    {
      Loop = false;
      Running = false;
      _elapse = 0;
      this.AnimationComplete += new AnimationEventHandler(FrameAnimation_AnimationComplete);
    }

    private void FrameAnimation_AnimationComplete(Animation animation, UIElement target)
    {
    }

    public override void Begin()
    {
      _targetSprite = TargetElement as Sprite;
      _targetSprite.Frame = 0;
      _elapse = 0;
      Running = true;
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
          // Example: FrameCount 5, Duration 1000 and 600 ms elapsed give ratio 0.6 and frame
          // (int)(4 * 0.6) = 2.
          float ratio = (float)_elapse / (float)Duration;
          _targetSprite.Frame = (int)((_targetSprite.FrameCount - 1) * ratio);
        }
        else
        {
          if (Loop)
          {
            _elapse = 0;
          }
          else
          {
            Running = false;
            _elapse %= Duration;
          }
          // Both branches rewind to frame 0 and fire completion, so a looping animation raises
          // AnimationComplete once per cycle.
          _targetSprite.Frame = 0;
          FireAnimationComplete();
        }
      }
    }
  }
}
