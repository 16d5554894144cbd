/*
 * Downloads a texture from the URL in args[0] and sets it as _MainTex on the Renderer in args[1].
 * Execute only starts the request, and Completed turns true later, when the coroutine sees the
 * download finish. If either argument is missing, Completed is set at once.
 */
using System.Collections;
using ScreenFaderComponents.Actions;
using UnityEngine;

public class LoadTextureAction : IParametrizedAction
{
    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var textureUrl = args[0] as string;
        var renderer = args[1] as Renderer;

        if (textureUrl == null || renderer == null)
        {
            Debug.LogError("LoadTextureAction cannot retrieve textureUrl or renderer");

            Completed = true;

            return;
        }

        var www = new WWW(textureUrl);

        // The coroutine runs on Fader.Instance because this action is not a component and cannot
        // host one itself.
        Fader.Instance.StartCoroutine(SetTextureWhenLoaded(www, renderer));
    }

    /// <summary>
    /// Waits frame by frame, so the frames go on during the download.
    /// </summary>
    IEnumerator SetTextureWhenLoaded(WWW www, Renderer renderer)
    {
        while(!www.isDone)
        {
            yield return null;
        }

        renderer.material.SetTexture("_MainTex", www.texture);        
        www.Dispose();

        Completed = true;
    }
}
