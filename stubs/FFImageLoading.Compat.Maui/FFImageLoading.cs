// Stand-in for the FFImageLoading.Compat.Maui package (not served): the members the app calls.
// CachedImage is a plain MAUI Image; nothing is cached, since nothing renders here.
namespace FFImageLoading
{
    public static class ObjectExtensions
    {
        /// <summary>Disposes the object when it is disposable, swallowing what Dispose throws.</summary>
        public static void TryDispose(this object? obj)
        {
            try { (obj as IDisposable)?.Dispose(); }
            catch (Exception) { }
        }
    }
}

namespace FFImageLoading.Maui
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public ImageSource? LoadingPlaceholder
        {
            get => (ImageSource?)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public ImageSource? ErrorPlaceholder
        {
            get => (ImageSource?)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }
    }

    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseFFImageLoading(this MauiAppBuilder builder) => builder;
    }
}
