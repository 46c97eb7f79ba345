/*
 * Code-behind for a view that re-raises its delete and pause taps as events, with this view as
 * sender and the tap arguments passed through.
 */
using CommunityToolkit.Mvvm.Input;
using LantaVia.ApiService.NetworkModels;
using Sentry;

namespace LantaVia.Templates
{
    public partial class VideoDownloadingTemplate : ContentView
    {
        public VideoDownloadingTemplate()
        {
            InitializeComponent();
        }

        public event EventHandler DeleteClickEvent;
        public void OnDeleteClicked(object sender, TappedEventArgs e)
        {
            // With no subscribers attached, the tap is ignored.
            DeleteClickEvent?.Invoke(this, e);
        }

        public event EventHandler PauesClickEvent;
        public void OnPauseClicked(object sender, TappedEventArgs e)
        {
            PauesClickEvent?.Invoke(this, e);
        }
    }
}
