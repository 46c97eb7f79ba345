/*
 * Page whose web view loads the given file path as its source.
 */
namespace LantaVia.Views.Viewers;

public partial class PdfViewer : ContentPage
{
	public PdfViewer(string filePath)
	{
		InitializeComponent();
		webview.Source = filePath;
	}
}
