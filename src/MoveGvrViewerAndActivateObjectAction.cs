/*
 * Like MoveGvrViewerAction, moves WvrPlayer to the Vector3 in args[0], then activates every
 * GameObject in the array in args[1] and completes at once.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;

public class MoveGvrViewerAndActivateObjectAction : IParametrizedAction
{
    public static float Speed = 0.5f;

    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var viewerGameObject = GameObject.Find("WvrPlayer");

        var position = (Vector3)args[0];

        var objects = (GameObject[])args[1];

        if (viewerGameObject == null)
        {
            Debug.LogError("MoveGvrViewerAction cannot find GvrViewer prefab in the scene");
        }
        else
        {
            viewerGameObject.transform.position = position;
        }

        // A null or empty array is skipped, and the viewer move above happens either way.
        if (objects != null && objects.Length > 0)
        {
            for (var i = 0; i < objects.Length; i++)
            {
                objects[i].SetActive(true);
            }
        }

        Completed = true;
    }
}
