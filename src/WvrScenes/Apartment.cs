/*
 * Apartment template scene data; Load opens the Unity Apartment scene.
 */
using WvrSceneItems;

namespace WvrScenes
{
    public class Apartment : WvrScene
    {
        public override void Load()
        {
            WvrScene.Load(WvrScene.Scene.Apartment);
        }
    }
}
