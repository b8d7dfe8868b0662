/*
 * Base for scripted group animations: UIGroup subscribes to these code-created events and starts
 * ShowRoutine or CloseRoutine, and a group finishes only when the subclass triggers the matching
 * finish event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public abstract class UIGroupAnimationScript : MonoBehaviour
{
    [NonSerialized] public UIGroupGameEvent OnStartShow = new UIGroupGameEvent();

    [NonSerialized] public UIGroupGameEvent OnFinishShow = new UIGroupGameEvent();

    [NonSerialized] public UIGroupGameEvent OnStartClose = new UIGroupGameEvent();

    [NonSerialized] public UIGroupGameEvent OnFinishClose = new UIGroupGameEvent();

    public abstract IEnumerator ShowRoutine(UIGroup uiGroup);

    public abstract IEnumerator CloseRoutine(UIGroup uiGroup);
}
