// Screen fader replacement: a queue of fade, pause, action and coroutine steps run one after another
// over the engine's frames, on an object kept across scene loads. Opacity is the black overlay's.
using System;
using System.Collections;
using System.Collections.Generic;
using ScreenFaderComponents.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ScreenFaderComponents.Actions
{
    public interface IParametrizedAction
    {
        bool Completed { get; set; }

        void Execute(params object[] args);
    }
}

public class Fader : MonoBehaviour
{
    internal static Fader instance;

    /// <summary>
    /// Each step runs once a frame until it says it is done; a step done at once lets the next one
    /// run in the same frame.
    /// </summary>
    readonly Queue<Func<bool>> steps = new Queue<Func<bool>>();

    public float Opacity { get; private set; }

    public bool IsBusy => steps.Count > 0;

    public static Fader Instance
    {
        get
        {
            if (instance == null)
            {
                var holder = new GameObject("ScreenFader") { keepOnLoad = true };
                instance = holder.AddComponent<Fader>();
                // Nothing in the project fades out after a scene change, so the fader does.
                SceneManager.sceneLoaded += (scene, mode) => instance.FadeOut(0.5f);
            }

            return instance;
        }
    }

    Fader Add(Func<bool> step)
    {
        steps.Enqueue(step);
        return this;
    }

    public Fader FadeIn(float seconds) => Add(() => (Opacity = Math.Min(1f, Opacity + Time.deltaTime / seconds)) >= 1f);

    public Fader FadeOut(float seconds) => Add(() => (Opacity = Math.Max(0f, Opacity - Time.deltaTime / seconds)) <= 0f);

    public Fader Pause(float seconds) => Add(() => (seconds -= Time.deltaTime) <= 0f);

    public Fader StartAction(IParametrizedAction action, params object[] args)
    {
        var started = false;

        return Add(() =>
        {
            if (!started)
            {
                started = true;
                action.Execute(args);
            }

            return action.Completed;
        });
    }

    public Fader StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        return Add(() =>
        {
            owner.StartCoroutine(routine);
            return true;
        });
    }

    void Update()
    {
        while (steps.Count > 0 && steps.Peek()())
        {
            steps.Dequeue();
        }
    }
}
