/*
 * Observable model whose two fields become Name and Email properties that raise change
 * notifications through the toolkit generator.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class SendPersonalInfoModel : ObservableObject
    {
        [ObservableProperty] private string name;

        [ObservableProperty] private string email;
    }
}
