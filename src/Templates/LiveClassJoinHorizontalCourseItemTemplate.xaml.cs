/*
 * Forwards a click on the view's attend control to subscribers, passing along the course item that
 * the view is bound to.
 */
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Templates;

public partial class LiveClassJoinHorizontalCourseItemTemplate : ContentView
{

    public event EventHandler<CourseFolderItem> AttendClicked;

    public LiveClassJoinHorizontalCourseItemTemplate()
	{
		InitializeComponent();
	}

    /// <summary>
    /// When the binding context is not a CourseFolderItem, such as null or another type, the click
    /// is dropped and no event is raised.
    /// </summary>
    private void AttendButton_AttendClicked(object sender, EventArgs e)
    {
        // Raise the event with data
        if (BindingContext is CourseFolderItem courseItem)
        {
            AttendClicked?.Invoke(this, courseItem);
        }
    }
}
