/*
 * Declares an observable view model that has only an empty parameterless constructor, so it holds
 * no state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Storage;
using LantaVia.ViewSpecificModels;

namespace LantaVia.ViewModels;

public partial class AccoountHistoryViewModel : ObservableObject
{

    public AccoountHistoryViewModel()
	{
    }
}
