namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails
{
    /// <summary>
    /// Joins the page's item and tab templates: the course list chooses by item type
    /// ("CourseSelector"), the tab strip by tab content type.
    /// </summary>
    private void SetupTemplates()
    {
        var videoTemplate = CreateVideoItemTemplate();
        var studyMaterialTemplate = CreateStudyMaterialTemplate();
        Resources["CourseSelector"] = new CourseFileTypeTemplateSelector
        {
            VideoNotDownloaded = videoTemplate,
            VideoDownloadeding = videoTemplate,
            VideoDownloaded = videoTemplate,
            StudyMaterialNotDownloaded = studyMaterialTemplate,
            StudyMaterialDownloading = studyMaterialTemplate,
            StudyMaterialDownloaded = studyMaterialTemplate,
            Folder = CreateFolderItemTemplate(),
            LiveClass = CreateLiveClassItemTemplate(),
        };

        MainTabView.HeaderItemTemplate = new DataTemplate(new TabHeaderTemplate().LoadDataTemplate);
        MainTabView.ContentItemTemplate = new CourseTabItemTemplateSelector
        {
            CourseDetails = new DataTemplate(CreateCourseContentItem),
            LiveClass = new DataTemplate(new LiveClassesTemplate().LoadDataTemplate),
            MainsTest = CreateMainsTestTemplate(),
            PrelimsTest = new DataTemplate(new PrelimsTestTemplate { root = this }.LoadDataTemplate),
            MainsTestPractice = CreateMainTestPracticeTemplate(),
            DefaultCase = new DataTemplate(() => new ContentView()),
        };
    }
}
