using Microsoft.Maui.Controls;
using  LantaVia.ViewModels.CorePages.CourseDetails;
namespace LantaVia.Views.CorePages.CourseDetails
{
    [QueryProperty(nameof(ItemId), nameof(ItemId))]
	public partial class CourseDetails : ContentPage
	{
    }
}
