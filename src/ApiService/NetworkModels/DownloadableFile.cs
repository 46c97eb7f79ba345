/*
 * Bindable watermark settings and downloadable-file records: each [ObservableProperty] field lets
 * the CommunityToolkit source generator emit a PascalCase property (enabled becomes Enabled) that
 * raises change notifications, so writing the public field directly notifies nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class SmCenterWm : ObservableObject
    {
        [ObservableProperty]
        public bool enabled;

        [ObservableProperty]
        public double opacity;
    }

    public partial class SmFooterWm : ObservableObject
    {
        [ObservableProperty]
        public bool enabled;

        [ObservableProperty]
        public double opacity;
    }


    public partial class SmInvisibleWm : ObservableObject
    {
        [ObservableProperty]
        public bool enabled;

        [ObservableProperty]
        public double opacity;
    }


    public partial class SmQrWm : ObservableObject
    {
        /// <summary>
        /// Position and size are whole numbers, unlike the fractional opacity of the other
        /// watermark settings.
        /// </summary>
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


    public partial class SmTextToImage : ObservableObject
    {
        [ObservableProperty]
        public bool enabled;
    }

    public partial class DownloadableFile : ObservableObject
    {
        [ObservableProperty]
        public string id;


        [ObservableProperty]
        public string filename;


        [ObservableProperty]
        public string last_accessed;


        [ObservableProperty]
        public string file_url;


        /// <summary>
        /// Only assigning a new array raises a notification; changing its elements in place does
        /// not.
        /// </summary>
        [ObservableProperty]
        public string[] alternate_file_url_list;


        /// <summary>
        /// Size is kept as text and is not parsed here.
        /// </summary>
        [ObservableProperty]
        public string size;

        /// <summary>
        /// Starts false for each new instance; setting IsDownloaded notifies bound views.
        /// </summary>
        [ObservableProperty]
        public bool isDownloaded = false;
    }
}
