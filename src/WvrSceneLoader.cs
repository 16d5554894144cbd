/*
 * Loads scenes either from a typed code or from a built-in choice, each wrapped in a fader
 * transition. A typed code is split with dashes, fetched from scenes/<code> in the Firebase
 * database, turned into a WvrScene by its template, filled with deserialized items and loaded. On
 * any failure the keyboard shows an error and the fader fades back out. Built-in choices load
 * their Unity scene directly.
 */
using System.Collections.Generic;
using ScreenFaderComponents.Actions;
using Firebase.Database;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using WvrSceneItems;
using System.Collections;

public class WvrSceneLoader : MonoBehaviour
{
    /// <summary>
    /// Returns null for a missing template or for any template other than "backyard" or
    /// "apartment"; items are read only when a scene was built.
    /// </summary>
    WvrScene DataSnapshotToScene(DataSnapshot data)
    {
        if (data == null || !data.Child("template").Exists) return null;

        string template = data.Child("template").Value as string;

        Debug.Log("Template name: " + template);

        WvrScene scene = null;

        if (template == "backyard")
        {
            scene = WvrSceneDeserializers.Backyard.Deserialize(data);
        }

        if (template == "apartment")
        {
            scene = WvrSceneDeserializers.Apartment.Deserialize(data);
        }

        if (scene != null)
        {
            scene.content = WvrSceneItemsDeserializer.Deserialize(data.Child("content"));
        }

        return scene;
    }

    /// <summary>
    /// Fades back out and shows an error for an empty code, missing data or invalid data.
    /// </summary>
    IEnumerator LoadSceneFromDatabase(string sceneId)
    {
        Debug.Log("Loading scene data: " + sceneId);

        if (sceneId.Length == 0)
        {
            WvrKeyboard.ShowErrorMessage();
            Debug.LogError("Attempt to load scene without passing a valid scene ID");

            Fader.Instance.FadeOut(MoveGvrViewerAction.Speed);

            yield break;
        }

        // With keyboard text "ABC123", this reads the node scenes/ABC-123.
        DatabaseReference sceneReference = FirebaseDatabase.DefaultInstance.GetReference("scenes/" + sceneId);

        var sceneLoadingTask = sceneReference.GetValueAsync();

        // Wait until Firebase finishes downloading scene data
        while (!sceneLoadingTask.IsCompleted)
        {
            yield return null;
        }

        // A failed or cancelled request is handled like missing data.
        DataSnapshot loadedData = sceneLoadingTask.IsFaulted || sceneLoadingTask.IsCanceled ? null : sceneLoadingTask.Result;

        // Both failure checks end the same way, with an error message and then a fade back out,
        // because the caller faded in before starting this coroutine.
        if (loadedData == null || !loadedData.Exists)
        {
            WvrKeyboard.ShowErrorMessage();
            Debug.LogError("Data doesn't exist");

            Fader.Instance.FadeOut(MoveGvrViewerAction.Speed);

            yield break;
        }

        WvrScene scene = DataSnapshotToScene(loadedData);

        if (scene == null)
        {
            WvrKeyboard.ShowErrorMessage();
            Debug.LogError("Cannot load scene: Invalid data! Scene data key: " + loadedData.Key);

            Fader.Instance.FadeOut(MoveGvrViewerAction.Speed);
        }
        else
        {
            Debug.Log("Loading template : " + scene.template);

            scene.Load();

            WvrServices.SceneLoaded = scene;
        }
    }

    /// <summary>
    /// Runs as a fader-queued coroutine, but requests the scene change at once and ends without
    /// waiting.
    /// </summary>
    IEnumerator LoadScene(WvrScene.Scene scene)
    {
        Debug.Log("Loading scene data: " + scene);

        WvrScene.Load(scene);

        yield break;
    }

    /// <summary>
    /// Inserts a dash before every third character after the first, so "ABCDEFG" gives "ABC-DEF-G";
    /// an empty string stays empty.
    /// </summary>
    string FormatSceneIdText(string sceneId)
    {
        var formattedSceneId = string.Empty;

        for (int i = 0; i < sceneId.Length; i++)
        {
            if (i > 0 && i % 3 == 0)
            {
                formattedSceneId += "-";
            }

            formattedSceneId += sceneId[i];
        }

        return formattedSceneId;
    }

    /// <summary>
    /// Does nothing for empty keyboard text, so no fade starts; otherwise it fades in, pauses 0.2
    /// and runs the database load with the dashed code.
    /// </summary>
    public void LoadSceneFromKeyboardInput()
    {
        if (WvrKeyboard.text.Length == 0)
        {
            return;
        }

        string sceneId = FormatSceneIdText(WvrKeyboard.text);

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartCoroutine(this, LoadSceneFromDatabase(sceneId));
    }

    public void GoToHomeScene()
    {
        GoToScene(WvrScene.Scene.Home);
    }

    public void GoToBackyardScene()
    {
        GoToScene(WvrScene.Scene.Backyard);
    }

    public void GoToApartmentScene()
    {
        GoToScene(WvrScene.Scene.Apartment);
    }

    /// <summary>
    /// Uses the same fade in and pause as the keyboard path, followed by the direct scene load.
    /// </summary>
    public void GoToScene(WvrScene.Scene scene)
    {
        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartCoroutine(this, LoadScene(scene));
    }
}
