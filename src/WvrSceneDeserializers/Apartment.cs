/*
 * Turns a database snapshot into an apartment room, with its key as id and a template that is null
 * unless stored as a string.
 */
using Firebase.Database;

namespace WvrSceneDeserializers
{
    public static class Apartment
    {
        public static WvrScenes.Apartment Deserialize(DataSnapshot data)
        {
            return new WvrScenes.Apartment
            {
                id = data.Key,
                template = data.Child("template").Value as string
            };
        }
    }
}
