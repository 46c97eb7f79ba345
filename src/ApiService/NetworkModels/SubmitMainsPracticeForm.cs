/*
 * Observable model holding subject id, file id and question count, all stored as strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class SubmitMainsPracticeForm:ObservableObject
    {
        [ObservableProperty] string _subject_id;
        [ObservableProperty] string _file_id;
        [ObservableProperty] string _no_of_questions;
    }
}
