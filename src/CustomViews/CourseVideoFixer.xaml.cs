/*
 * Content view whose constructor only builds its layout from the XAML markup.
 */
namespace LantaVia.CustomViews;

public partial class CourseVideoFixer : ContentView
{
	public CourseVideoFixer()
	{
		InitializeComponent();
	}
}
