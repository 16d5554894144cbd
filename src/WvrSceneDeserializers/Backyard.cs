using System;
using Firebase.Database;

namespace WvrSceneDeserializers
{
    public static class Backyard
    {
        /// <summary>
        /// Returns null when season is there but is not one of the seasons in lower case.
        /// </summary>
        public static WvrScenes.Backyard Deserialize(DataSnapshot data)
        {
            var scene = new WvrScenes.Backyard
            {
                id = data.Key,
                template = data.Child("template").Value as string
            };

            if (data.HasChild("season"))
            {
                var seasonName = data.Child("season").Value as string;
                var season = Array.FindIndex(Enum.GetNames(typeof(WvrScene.Season)), name => name.ToLowerInvariant() == seasonName);

                if (season < 0) return null;

                scene.season = (WvrScene.Season)season;
            }

            return scene;
        }
    }
}
