/*
 * Backyard template scene data with a season; Load opens the Backyard scene.
 */
using WvrSceneItems;

namespace WvrScenes
{
    public class Backyard : WvrScene
    {
        public WvrScene.Season season;

        public override void Load()
        {
            WvrScene.Load(WvrScene.Scene.Backyard);
        }
    }
}
