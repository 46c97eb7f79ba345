#if (ANDROID)
#else
using Newtonsoft.Json.Linq;
#endif
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class WmData : ObservableObject  
    {
        [ObservableProperty]
        public SmBrWm sm_br_wm = null;

        [ObservableProperty]
        public SmQrWm sm_qr_wm = null;

        [ObservableProperty]
        public SmCenterWm sm_center_wm = null;

        [ObservableProperty]
        public SmFooterWm sm_footer_wm = null;

        [ObservableProperty]
        public SmInvisibleWm sm_invisible_wm = null;

        [ObservableProperty]
        public SmTextToImage sm_text_to_image = null;
    }
    public partial class SmBrWm : ObservableObject
    {
        [ObservableProperty]
        public int top;

        [ObservableProperty]
        public int left;

        [ObservableProperty]
        public int width;

        [ObservableProperty]
        public int height;

        [ObservableProperty]
        public bool enabled;
    }
}
