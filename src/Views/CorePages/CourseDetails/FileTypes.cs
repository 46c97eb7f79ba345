namespace LantaVia.Views.CorePages.CourseDetails;

/// <summary>The item types a course list shows; CourseFolderItem.Item_type holds one of these names.</summary>
public enum FileTypes
{
    VIDEO,
    VIDEO_DOWNLOADING,
    VIDEO_DOWNLOADED,
    STUDY_MATERIAL,
    STUDY_MATERIAL_DOWNLOADING,
    STUDY_MATERIA_DOWNLOADED,
    FOLDER,
    LIVE_CLASS,
}
