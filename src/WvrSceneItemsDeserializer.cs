/*
 * Turns a database node of scene items into WvrSceneItem objects. Deserialize walks each child,
 * and DataSnapshotToItem dispatches on the child's type string to the matching class's validator
 * and constructor. Children that fail validation or have an unknown type are dropped.
 */
using System.Collections.Generic;
using Firebase.Database;
using UnityEngine;
using WvrSceneItems;

public class WvrSceneItemsDeserializer : MonoBehaviour
{
    /// <summary>
    /// Requires an existing node with children and a type child, but does not look at the type's
    /// value.
    /// </summary>
    public static bool IsValidSceneItemData(DataSnapshot data)
    {
        if (data == null || !data.Exists || !data.HasChildren || !data.Child("type").Exists) return false;

        return true;
    }

    /// <summary>
    /// Returns null for an unknown type with no warning, or for a known type whose validator
    /// rejects the data, with a warning. For example, type "video" gives null.
    /// </summary>
    public static WvrSceneItem DataSnapshotToItem(DataSnapshot data)
    {
        string itemType = data.Child("type").Value as string;

        Debug.Log("Processing data for item of type: " + itemType);

        if (itemType == "billboard")
        {
            if (!Billboard.IsValidItemData(data))
            {
                Debug.LogWarning("Invalid data snapshot for item of type: " + itemType);

                return null;
            }

            return new Billboard(data);
        }
        else if (itemType == "question")
        {
            if (!Question.IsValidItemData(data))
            {
                Debug.LogWarning("Invalid data snapshot for item of type: " + itemType);

                return null;
            }

            return new Question(data);
        }
        else if (itemType == "image")
        {
            if (!Image.IsValidItemData(data))
            {
                Debug.LogWarning("Invalid data snapshot for item of type: " + itemType);

                return null;
            }

            return new Image(data);
        }
        else if (itemType == "youtube_video")
        {
            if (!YoutubeVideo.IsValidItemData(data))
            {
                Debug.LogWarning("Invalid data snapshot for item of type: " + itemType);

                return null;
            }

            return new YoutubeVideo(data);
        }

        return null;
    }

    public static List<WvrSceneItem> Deserialize(DataSnapshot data)
    {
        List<WvrSceneItem> items = new List<WvrSceneItem>();

        // A node with no children gives an empty list, never null.
        if (!data.HasChildren) return items;

        foreach (var child in data.Children)
        {
            // Items keep the order of data.Children, minus the ones that were dropped.
            WvrSceneItem item = DataSnapshotToItem(child);

            if (item != null)
            {
                items.Add(item);
            }
        }

        return items;
    }
}
