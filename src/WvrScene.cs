/*
 * Base for scene data read from the database: an id, a template name and an item list. Each
 * subclass loads its own Unity scene through the static Load.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using WvrSceneItems;

public abstract class WvrScene
{
    public enum Illuminance
    {
        Daylight,
        Moonlight,
    }

    public enum Season
    {
        Winter,
        Spring,
        Summer,
        Autumn
    }

    public enum Scene
    {
        Home,
        Backyard,
        Apartment,
    }

    public string id;
    public string template;
    public List<WvrSceneItem> content;

    /// <summary>
    /// Maps each Scene value to the Unity scene name passed to SceneManager.LoadScene; all three
    /// members have an entry.
    /// </summary>
    public static Dictionary<Scene, string> SceneEnumToSceneNameMapping = new Dictionary<Scene, string>()
    {
        { Scene.Home, "Home" },
        { Scene.Backyard, "Backyard" },
        { Scene.Apartment, "Apartment" },
    };

    public abstract void Load();

    /// <summary>
    /// The dictionary lookup throws KeyNotFoundException for any Scene value without a mapping.
    /// </summary>
    public static void Load(Scene scene)
    {
        string sceneName = SceneEnumToSceneNameMapping[scene];

        Debug.Log("Loading scene: " + sceneName);
        SceneManager.LoadScene(sceneName);
    }
}
