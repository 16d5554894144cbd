/*
 * Keeps one static, shared reference to a media item, initially null.
 */
using UnityEngine;

public class WvrMediaItem : MonoBehaviour
{
    public static WvrMediaItem ActiveMediaItem;
}
