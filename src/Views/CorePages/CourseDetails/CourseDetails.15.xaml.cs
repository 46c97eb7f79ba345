/*
 * Chooses the data template a list uses for each entry on the course details page. The first
 * selector parses a course folder item's Item_type string into a FileTypes value and returns the
 * template for that video, study material, folder or live class state, with Folder as the
 * fallback. The second selector maps a tab's Tab_content_type string to one of its template
 * properties, using DefaultCase for unknown strings. A template property that was never assigned
 * is returned as null.
 */
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Utils;
using System;

namespace LantaVia.Views.CorePages.CourseDetails;
public class CourseFileTypeTemplateSelector : DataTemplateSelector
{
    public DataTemplate? VideoNotDownloaded { get; set; }
    public DataTemplate? VideoDownloadeding { get; set; }
    public DataTemplate? VideoDownloaded { get; set; }
    public DataTemplate? StudyMaterialNotDownloaded { get; set; }
    public DataTemplate? StudyMaterialDownloading { get; set; }
    public DataTemplate? StudyMaterialDownloaded { get; set; }
    public DataTemplate? Folder { get; set; }
    public DataTemplate? LiveClass { get; set; }
    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        // The cast throws if the item is not a CourseFolderItem. Each branch parses the string
        // again, and Enum.Parse throws on a null string or on any name outside FileTypes. So only
        // a valid member with no branch here reaches the final Folder return.
        var courseOrFileItem = (CourseFolderItem)item;
        if (FileTypes.VIDEO.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type))) {
            return VideoNotDownloaded!;
        }
        else if (FileTypes.VIDEO_DOWNLOADED.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type))) {
            return VideoDownloaded!;
        }else if (FileTypes.VIDEO_DOWNLOADING.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type)))
        {
            return VideoDownloadeding!;
        }
        else if (FileTypes.STUDY_MATERIAL.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type)))
        {
            return StudyMaterialNotDownloaded!;
        }
        else if (FileTypes.STUDY_MATERIAL_DOWNLOADING.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type)))
        {
            return StudyMaterialDownloading!;
        }
        else if (FileTypes.STUDY_MATERIA_DOWNLOADED.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type)))
        {
            return StudyMaterialDownloaded!;
        }
        else if (FileTypes.FOLDER.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type)))
        {
            return Folder!;
        }
        else if (FileTypes.LIVE_CLASS.Equals(Enum.Parse<FileTypes>(courseOrFileItem.Item_type)))
        {
            return LiveClass!;
        }


        // Reached only by a FileTypes member that none of the branches above checks.
        return Folder!;
    }
}



public class CourseTabItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate CourseDetails { get; set; }
    public DataTemplate LiveClass { get; set; }
    public DataTemplate MainsTest { get; set; }
    public DataTemplate PrelimsTest { get; set; }
    public DataTemplate DefaultCase { get; set; }

    public DataTemplate MainsTestPractice { get; set; }


    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        var tabModel = item as TabModel;


        if (tabModel != null) { 
        
        // Matching is exact and case-sensitive, so "subjective_test" gets DefaultCase rather than
        // MainsTest.
        return tabModel.Tab_content_type switch
            {
                
                "SUBJECTIVE_TEST" => MainsTest,
                "OBJECTIVE_TEST" => PrelimsTest,
                "LIVE_CLASS" => LiveClass,
                "COURSE_CONTENT" => CourseDetails,
                "MAINS_PRACTICE" => MainsTestPractice,

                _ => DefaultCase,
            };
        }

        // Any item that is not a TabModel, including null, gets no template.
        return null;
    }


}
