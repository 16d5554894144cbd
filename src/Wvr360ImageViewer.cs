/*
 * Shows 360 images by moving the viewer into a sphere named PreviewSphere under this object and
 * later back out. Start caches the player, its camera and the sphere by scene path. The start
 * methods save the player's position in playerInitialPosition, and End360ImagePreview returns
 * there and clears the sphere's texture, so a start must come before the end. Moves and texture
 * changes are queued as fader actions between a fade in and a fade out.
 */
using ScreenFaderComponents.Actions;
using UnityEngine;

public class Wvr360ImageViewer : MonoBehaviour
{
    string previewSphereFullName;
    GameObject previewSphere;
    GameObject player;
    Vector3 playerInitialPosition;
    GameObject mainCamera;

    void Start()
    {
        player = GameObject.Find("WvrPlayer");
        mainCamera = GameObject.Find("WvrPlayer/MainCamera");
        previewSphereFullName = this.gameObject.name + "/PreviewSphere";
        previewSphere = GameObject.Find(previewSphereFullName);
    }

    /// <summary>
    /// Sets the texture immediately, outside the fader chain, then queues the move.
    /// </summary>
    public void Start360ImagePreview(Texture imageTexture)
    {
        Renderer previewSphereRenderer = previewSphere.GetComponent<Renderer>();
        previewSphereRenderer.material.SetTexture("_MainTex", imageTexture);

        MoveToPreviewSphere();
    }

    public void Start360ImagePreviewFromUrl(string imageUrl)
    {
        playerInitialPosition = player.transform.position;
        // Turns the sphere to the camera's yaw minus 90 degrees; for example, a camera yaw of 30
        // gives a sphere yaw of -60.
        previewSphere.transform.eulerAngles = new Vector3(0, mainCamera.transform.rotation.eulerAngles.y - 90, 0);
        var previewSphereRenderer = previewSphere.GetComponent<Renderer>();

        // The texture loads while faded in, so the download stays hidden.
        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .Pause(0.2f)
            .StartAction(new LoadTextureAction(), imageUrl, previewSphereRenderer)
            .StartAction(new MoveGvrViewerAction(), previewSphere.transform.position)
            .FadeOut(MoveGvrViewerAction.Speed);
    }

    public void MoveToPreviewSphere()
    {
        playerInitialPosition = player.transform.position;

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .StartAction(new MoveGvrViewerAction(), previewSphere.transform.position)
            .FadeOut(MoveGvrViewerAction.Speed);
    }

    public void End360ImagePreview()
    {
        Renderer previewSphereRenderer = previewSphere.GetComponent<Renderer>();

        Fader.Instance
            .FadeIn(MoveGvrViewerAction.Speed)
            .StartAction(new MoveGvrViewerAction(), playerInitialPosition)
            .StartAction(new DiscardTextureAction(), previewSphereRenderer)
            .FadeOut(MoveGvrViewerAction.Speed);
    }

    void Update()
    {
    }
}
