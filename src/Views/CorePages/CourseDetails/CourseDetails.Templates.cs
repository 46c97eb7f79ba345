using LantaVia.ViewModels;
using LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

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
            MainsTestPractice = CreatePracticeTabTemplate(),
            DefaultCase = new DataTemplate(() => new ContentView()),
        };
    }

    /// <summary>
    /// The practice tab: the subjects, submissions and submit-copy button (TabbedMainsTestPractice,
    /// its submit opening the page's popup) over the practice web view.
    /// </summary>
    private DataTemplate CreatePracticeTabTemplate()
    {
        var webView = CreateMainTestPracticeTemplate();
        return new DataTemplate(() =>
        {
            var practice = new TabbedMainsTestPractice();
            practice.OnSubmitCopyClicked += TabbedMainsTestPractice_OnSubmitCopyClicked;
            practice.SetBinding(BindingContextProperty, new Binding(".",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CourseDetailsViewModel))));
            return new VerticalStackLayout { Children = { practice, (View)webView.CreateContent() } };
        });
    }
}
