using System;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;
using System.Diagnostics;

#if UNITY
using UnityEngine;
#endif

public class cuiInputCollector_InputStream : cuiInputCollector, AnimationController
{
    #region Members
    public cuiInputStream stream;

    cuiAnimatedTexturedWindow.AnimationState _State = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

    cuiMouseEvent currentMouseInput;
    cuiKeyEvent currentKeyInput;
    Stopwatch s = new Stopwatch();

    cuiMouseEvent startMouseInput;
    cuiKeyEvent startKeyInput;
    #endregion //Members
    #region Constructor
    public cuiInputCollector_InputStream()
        : base()
    {
        cuiInputStream inputStream = new cuiInputStream();

        currentMouseInput = cuiMouseEvent.makeEvent();
        currentKeyInput = cuiKeyEvent.makeEvent();

        startMouseInput = cuiMouseEvent.makeEvent();
        startKeyInput = cuiKeyEvent.makeEvent();

        this._State = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

        onAnimationLoopDelegate = new ObservableEvent();
        OnAnimationStateChange = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        OnStop = new ObservableEvent<AnimationController, string>();
    }
    #endregion //Constructor
    #region method

    public void collect()
    {

        if (stream != null && stream.PeekKeyEvent() != null)
        {
            if (stream.PeekKeyEvent().TimeStamp - startKeyInput.TimeStamp < s.Elapsed)
            {
                currentKeyInput = stream.DequeueKeyEvent();
            }
        }

        if (stream != null && stream.PeekMouseEvent() != null)
        {
            if (stream.PeekMouseEvent().TimeStamp - startMouseInput.TimeStamp < s.Elapsed)
            {
                currentMouseInput = stream.DequeueMouseEvent();
            }
        }
        if (stream != null && stream.PeekKeyEvent() == null && stream.PeekMouseEvent() == null)
        {
            stop();
        }

    }

    public List<cuiKeyEvent.KeyState> getKeyEvents()
    {
        return (currentKeyInput.getKeyStates());
    }

    public List<cuiMouseEvent.MouseState> getMouseEvents()
    {
        return (currentMouseInput.getButtonState());
    }

    public cuiTouchGroupEvent getTouchEvents()
    {
        return (null);
    }

    public string getRawKeyStroke()
    {
        return (currentKeyInput.rawValue);
    }

    
    public Vector2i getMousePos(cuiViewport viewport)
    {
        float scaleWidth = 1;
        float scaleHeight = 1;
        if (viewport != null)
        {
            scaleWidth = (float)viewport.ScreenSize.x / (float)stream.SourceViewport.ScreenSize.x;
            scaleHeight = (float)viewport.ScreenSize.y / (float)stream.SourceViewport.ScreenSize.y;
        }
        return (new Vector2i((currentMouseInput.Pos.x * scaleWidth), (currentMouseInput.Pos.y * scaleHeight)));
    }

    #region AnimationController Implementation
    public bool AutoPlay { get; set; }
    public bool PlayAll { get; set; }
    public bool Loop { get; set; }
    public float Progress { get { return (0); } }

    public cuiAnimatedTexturedWindow.AnimationState State
    {
        get { return _State; }
        set
        {
            if (this._State != value)
            {
                this._State = value;
                this.OnAnimationStateChange.fire(this, string.Empty, this._State);
                if (_State == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
                {
                    this.OnStop.fire(this, string.Empty);
                }
            }
        }
    }

    public ObservableEvent onAnimationLoopDelegate { get; set; }
    public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange { get; set; }
    public ObservableEvent<AnimationController, string> OnStop { get; set; }

    public void play(string animation = "")
    {
        startKeyInput = stream.PeekKeyEvent();
        startMouseInput = stream.PeekMouseEvent();

        if (startKeyInput == null)
        {
            startKeyInput = cuiKeyEvent.makeEvent();
        }

        if (startMouseInput == null)
        {
            startMouseInput = cuiMouseEvent.makeEvent();
        }

        currentKeyInput = startKeyInput;
        currentMouseInput = startMouseInput;

        s.Start();
        State = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
    }
    public void pause(string animation = "")
    {
        State = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
        s.Stop();
    }
    public void stop(string animation = "")
    {
        State = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
        s.Stop();
        s.Reset();
    }
    public void reset() { }
    #endregion //AnimationController Implementation
    #endregion //method
}
