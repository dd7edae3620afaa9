/*
 * Defines a player widget through its play, pause and stop conditions, an observable event for
 * each, and the animation controller and animation name it works with. A keyframed variant adds a
 * named, uniquely identified layout model that holds a list of player keyframes.
 */
using System.Collections.Generic;
using Castle;
using Castle.Layouts;
using Generics = Castle.Generics;
using Castle.Serialization;

namespace CyleTia.Widgets
{
    public interface iPlayerWidget_v1
    {
        Generics.ConditionalEvent PlayCondition { get; }
        Generics.ConditionalEvent PauseCondition { get; }
        Generics.ConditionalEvent StopCondition { get; }

        AnimationController AnimatedController { get; }

        Generics.ObservableEvent<iPlayerWidget_v1> OnPlay { get; set; }
        Generics.ObservableEvent<iPlayerWidget_v1> OnPause { get; set; }
        Generics.ObservableEvent<iPlayerWidget_v1> OnStop { get; set; }

        string AnimationName { get; }
    }

    public interface iPlayerWidgetWithKeyframes : iPlayerWidget_v1, LayoutModel, iGloballyUniqueID
    {
        List<PlayerKeyFrame> KeyFrames { get; set; }

        string Name { get; }
    }
}
