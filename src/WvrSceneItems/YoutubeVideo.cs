/*
 * YouTube video item read from a database snapshot. Besides copying fields, the constructor asks
 * WvrYoutubeVideoAPI.RequestVideo for a video URL, trying 1080, then 720, then 360. The 1080 and
 * 720 cases are paired with a separate track requested with 360.
 */
namespace WvrSceneItems
{
    public class YoutubeVideo : WvrSceneItem
    {
        public enum Projection
        {
            Spherical,
            Rectangular,
        }

        public string youtube_video_url;
        public string videoUrl;
        public string audioTrackUrl;
        public Projection projection;

        /// <summary>
        /// Calls RequestVideo two to five times: two if the 1080 request returns a URL, four if 720
        /// does, and five when it falls through to 360.
        /// </summary>
        public YoutubeVideo(Firebase.Database.DataSnapshot data)
        {
            this.type = "youtube_video";
            this.isAssociatedToPlaceholder = true;
            this.placeholderId = (long)data.Child("placeholder_id").Value;
            this.youtube_video_url = data.Child("video_url").Value as string;

            this.videoUrl = WvrYoutubeVideoAPI.RequestVideo(this.youtube_video_url, 1080);
            this.audioTrackUrl = WvrYoutubeVideoAPI.RequestVideo(this.youtube_video_url, 360);

            // A null video URL triggers the next attempt, and the audio track is requested again
            // alongside it.
            if (this.videoUrl == null)
            {
                this.videoUrl = WvrYoutubeVideoAPI.RequestVideo(this.youtube_video_url, 720);
                this.audioTrackUrl = WvrYoutubeVideoAPI.RequestVideo(this.youtube_video_url, 360);
            }

            // If 720 also gave null, the video comes from the 360 request and audioTrackUrl is
            // cleared; videoUrl may still end up null.
            if (this.videoUrl == null)
            {
                this.videoUrl = WvrYoutubeVideoAPI.RequestVideo(this.youtube_video_url, 360);
                this.audioTrackUrl = null;
            }

            // Same mapping as Image: an absent projection gives Rectangular, and any value other
            // than "rectangular" gives Spherical.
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
        /// Checks placeholder_id, which the constructor reads, and video_url.
        /// </summary>
        public static bool IsValidItemData(Firebase.Database.DataSnapshot data)
        {
            // Uses the same rules as Image, with video_url in place of image_url, so
            // placeholder_id may be zero and projection must be "360", "spherical" or
            // "rectangular" if present.
            if (data == null || !data.Exists) return false;

            // Make sure the snapshot includes placeholder identifier
            if (!data.HasChild("placeholder_id") ||
                        data.Child("placeholder_id").HasChildren) return false;

            // Make sure the video URL contains a valid string type
            if (!data.HasChild("video_url") ||
                        data.Child("video_url").HasChildren ||
                        data.Child("video_url").Value.GetType() != typeof(string) ||
                        (data.Child("video_url").Value as string == string.Empty)) return false;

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
