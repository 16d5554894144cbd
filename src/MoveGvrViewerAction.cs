/*
 * Moves the object named WvrPlayer to the Vector3 in args[0] and completes at once, logging if
 * that object is absent; other classes pass Speed as the fade duration.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;

public class MoveGvrViewerAction : IParametrizedAction
{
    public static float Speed = 0.5f;

    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var viewerGameObject = GameObject.Find("WvrPlayer");

        var position = (Vector3)args[0];

        if (viewerGameObject == null)
        {
            Debug.LogError("MoveGvrViewerAction cannot find GvrViewer prefab in the scene");
        }
        else
        {
            viewerGameObject.transform.position = position;
        }

        Completed = true;
    }
}
