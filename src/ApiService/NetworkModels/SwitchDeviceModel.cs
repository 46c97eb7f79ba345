/*
 * Observable model whose device_id field yields a generated Device_id property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
	public partial class SwitchDeviceModel:ObservableObject
	{
		[ObservableProperty]
		public string device_id;
    }
}
