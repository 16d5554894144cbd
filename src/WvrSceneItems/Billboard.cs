namespace WvrSceneItems
{
    /// <summary>
    /// Scene item drawn on a placeholder; holds only the image address read from the snapshot.
    /// </summary>
    public class Billboard : WvrSceneItem
    {
        public string imageUrl;

        /// <summary>
        /// Assumes IsValidItemData passed, since placeholder_id is unboxed to long without a check.
        /// </summary>
        public Billboard(Firebase.Database.DataSnapshot data)
        {
            this.type = "billboard";
            this.isAssociatedToPlaceholder = true;
            this.placeholderId = (long)data.Child("placeholder_id").Value;
            this.imageUrl = data.Child("image_url").Value as string;
        }

        /// <summary>
        /// Rejects missing or nested values, an image_url that is not text or is empty and a
        /// placeholder_id of zero.
        /// </summary>
        public static bool IsValidItemData(Firebase.Database.DataSnapshot data)
        {
            if (data == null || !data.Exists) return false;

            // Make sure the image URL contains a valid string type
            if (!data.HasChild("image_url") ||
                        data.Child("image_url").HasChildren ||
                        data.Child("image_url").Value.GetType() != typeof(string) ||
                        (data.Child("image_url").Value as string == string.Empty)) return false;

            // Make sure the snapshot includes placeholder identifier
            if (!data.HasChild("placeholder_id") ||
                data.Child("placeholder_id").HasChildren ||
                (long)data.Child("placeholder_id").Value == 0) return false;

            return true;
        }
    }
}
