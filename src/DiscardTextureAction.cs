/*
 * Clears the _MainTex texture on the Renderer passed in args[0] and marks the action complete; a
 * missing or non-Renderer argument is logged and still completes.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;

public class DiscardTextureAction : IParametrizedAction
{
    public bool Completed { get; set; }

    public void Execute(params object[] args)
    {
        var renderer = args[0] as Renderer;

        if (renderer == null)
        {
            Debug.LogError("DiscardTextureAction cannot find Renderer");

            Completed = true;

            return;
        }

        renderer.material.SetTexture("_MainTex", null);

        Completed = true;
    }
}
