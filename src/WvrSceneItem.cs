/*
 * Common fields for scene items: a type tag and an optional placeholder binding.
 */
using Firebase.Database;
using UnityEngine;
using WvrSceneItems;

public class WvrSceneItem
{
    public string type;
    public bool isAssociatedToPlaceholder;
    public long placeholderId;
}
