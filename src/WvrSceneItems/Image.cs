/*
 * Image scene item built from a database snapshot. IsValidItemData checks the snapshot first, and
 * the constructor then reads placeholder_id, image_url and an optional projection.
 */
namespace WvrSceneItems
{
    public class Image : WvrSceneItem
    {
        public enum Projection
        {
            Spherical,
            Rectangular,
        }

        public string url;
        public Projection projection;

        /// <summary>
        /// Expects data that has already passed IsValidItemData, because the placeholder_id cast
        /// assumes that field is present.
        /// </summary>
        public Image(Firebase.Database.DataSnapshot data)
        {
            this.type = "image";
            this.isAssociatedToPlaceholder = true;
            this.placeholderId = (long)data.Child("placeholder_id").Value;
            this.url = data.Child("image_url").Value as string;

            // An absent projection gives Rectangular, and any present value other than
            // "rectangular" gives Spherical, so "360" and "spherical" both map to Spherical.
            if (data.HasChild("projection") && data.Child("projection").Value as string != "rectangular")
            {
                projection = Projection.Spherical;
            }
            else
            {
                projection = Projection.Rectangular;
            }
        }

        /// <summary>
        /// Accepts any scalar placeholder_id, including zero, and requires a non-empty string
        /// image_url. A projection, if present, must be "360", "spherical" or "rectangular";
        /// anything else returns false.
        /// </summary>
        public static bool IsValidItemData(Firebase.Database.DataSnapshot data)
        {
            if (data == null || !data.Exists) return false;

            // Make sure the snapshot includes placeholder identifier
            if (!data.HasChild("placeholder_id") ||
                        data.Child("placeholder_id").HasChildren) return false;

            // Make sure the image URL contains a valid string type
            if (!data.HasChild("image_url") ||
                        data.Child("image_url").HasChildren ||
                        data.Child("image_url").Value.GetType() != typeof(string) ||
                        (data.Child("image_url").Value as string == string.Empty)) return false;

            // Make sure the snapshot includes an optional projection argument and this argument contains a supported type
            if (data.HasChild("projection") &&
                        (data.Child("projection").HasChildren ||
                        data.Child("projection").Value.GetType() != typeof(string) ||
                            (data.Child("projection").Value as string != "360" &&
                             data.Child("projection").Value as string != "spherical" &&
                             data.Child("projection").Value as string != "rectangular"))) return false;

            return true;
        }
    }
}
