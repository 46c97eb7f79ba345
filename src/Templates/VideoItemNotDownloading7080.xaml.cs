/*
 * Content view whose click handler re-raises each click as DonwloadClickedEvent, passing the
 * original sender and arguments through to subscribers.
 */
using System;
using CommunityToolkit.Maui.Markup;
using LantaVia.ApiService.NetworkModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;

namespace LantaVia.Templates
{
	public partial class VideoItemNotDownloading : ContentView
	{
		public event EventHandler DonwloadClickedEvent;

		public VideoItemNotDownloading()
		{
			InitializeComponent();
		}

		private void DonwloadItemClicked(object sender, EventArgs e)
		{
			// With no subscriber attached, the click is ignored.
			DonwloadClickedEvent?.Invoke(sender, e);
		}
	}
}
