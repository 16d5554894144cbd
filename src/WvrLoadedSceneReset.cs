/*
 * On scene start, clears the static loaded-scene and active-media-item references.
 */
using UnityEngine;

public class WvrLoadedSceneReset : MonoBehaviour
{
	void Start()
    {
        WvrServices.SceneLoaded = null;
        WvrMediaItem.ActiveMediaItem = null;
    }
}
