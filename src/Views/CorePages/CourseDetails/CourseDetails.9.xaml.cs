using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Toolkit.Accordion;
using Syncfusion.Maui.Toolkit.Chips;
using Syncfusion.Maui.Toolkit.SegmentedControl;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails;

[QueryProperty(nameof(ItemId), "ItemId")]
public partial class CourseDetails : ContentPage
{
}
