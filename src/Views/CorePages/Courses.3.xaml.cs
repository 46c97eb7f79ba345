namespace LantaVia.Views.CorePages;

using global::LantaVia.ApiService.NetworkModels;
using global::LantaVia.Templates;

public partial class Courses : global::Microsoft.Maui.Controls.ContentPage
{
	#region Methods

	/// <summary>
	/// Creates the live class joining vertical template.
	/// </summary>
	/// <returns>The live class joining vertical template.</returns>
	internal object LoadDataTemplate()
	{
		var template = new global::LantaVia.Templates.LiveClassJoinVerticalTemplate();
		// Every card created routes its attend press to this page.
		template.AttendClicked += this.OnLiveClassAttendButtonClicked;
		// The "." path binds LiveClass to the card's whole binding context, the listed live class
		// itself.
		template.SetBinding(
			global::LantaVia.Templates.LiveClassJoinVerticalTemplate.LiveClassProperty,
			new global::Microsoft.Maui.Controls.Binding("."));

		return template;
	}

	#endregion
}
