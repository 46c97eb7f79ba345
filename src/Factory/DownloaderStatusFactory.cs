/*
 * Maps a file-type status string to the status for a download state by substring. Text containing
 * "VIDEO" gives a video status, otherwise "STUDY_MATERIAL" gives a study-material one, and
 * anything else comes back unchanged. VIDEO is checked first, so a string with both counts as
 * video.
 */
using LantaVia.Views.CorePages.CourseDetails;

namespace LantaVia.Factory
{
    public class DownloaderStatusFactory
    {
        public String GetDownloadDoneStatus(String fileType)
        {
            if (fileType.Contains("VIDEO"))
            {
                return FileTypes.VIDEO_DOWNLOADED.ToString();
            }
            else if (fileType.Contains("STUDY_MATERIAL"))
            {
                return FileTypes.STUDY_MATERIA_DOWNLOADED.ToString();
            }
            else
                return fileType;
        }

        public String GetDownloadProgressStatus(String fileType)
        {
            if (fileType.Contains("VIDEO"))
            {
                return FileTypes.VIDEO_DOWNLOADING.ToString();
            }
            else if (fileType.Contains("STUDY_MATERIAL"))
            {
                // In-progress study material maps to the same STUDY_MATERIAL value as not
                // downloaded, so these two states give one result here.
                return FileTypes.STUDY_MATERIAL.ToString();
            }
            else
                return fileType;
        }

        public String GetNotDownloadedStatus(String fileType)
        {
            if (fileType.Contains("VIDEO"))
            {
                // Works from any video state: "VIDEO_DOWNLOADED" contains "VIDEO", so it maps back
                // to VIDEO.
                return FileTypes.VIDEO.ToString();
            }
            else if (fileType.Contains("STUDY_MATERIAL"))
            {
                return FileTypes.STUDY_MATERIAL.ToString();
            }
            else
                return fileType;
        }
    }
}
