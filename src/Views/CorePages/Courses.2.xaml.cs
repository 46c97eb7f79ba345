/*
 * Code-behind handlers for the Courses page. Four handlers scroll the horizontal live-class list
 * by 200 units, right or left, on the dispatcher and log any failure. The search handlers do the
 * same scrolling. Tapping a class image reads a device serial, the stored token and the cached
 * user info, then hands them to LiveClassLauncher to start that class.
 */
using Microsoft.Extensions.Logging;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Utils;

namespace LantaVia.Views.CorePages;

public partial class Courses : ContentPage
{
    private async void tapToRight(object sender, EventArgs e)
    {
        //Scroll Right
        await Dispatcher.DispatchAsync(async () =>
        {
            try
            {
                // The target is relative to the current offset. At ScrollX 150 it animates to 350,
                // and the vertical offset stays 0.
                await LiveClassListScrollView.ScrollToAsync(LiveClassListScrollView.ScrollX + 200, 0, true);
            }
            catch (Exception ex_)
            {
                logger.LogError(ex_, "error while clicking scroll indicator course");
            }
        });
    }

    private async void tapToLeft(object sender, EventArgs e)
    {
        await Dispatcher.DispatchAsync(async () =>
        {
            try
            {
                // Moves 200 units back toward the start. At ScrollX 350 it goes to 150.
                await LiveClassListScrollView.ScrollToAsync(LiveClassListScrollView.ScrollX - 200, 0, true);
            }
            catch (Exception ex_)
            {
                logger.LogError(ex_, "error while clicking scroll indicator course");
            }
        });
    }

    private async void OnSearchButtonPressed(object sender, EventArgs e)
    {
        //Scroll Right
        await Dispatcher.DispatchAsync(async () =>
        {
            try
            {
                // Same motion as tapToRight: 200 units to the right.
                await LiveClassListScrollView.ScrollToAsync(LiveClassListScrollView.ScrollX + 200, 0, true);
            }
            catch (Exception ex_)
            {
                logger.LogError(ex_, "error while clicking scroll indicator course");
            }
        });
    }

    private async void OnSearchTextChanged(object sender, EventArgs e)
    {
        await Dispatcher.DispatchAsync(async () =>
        {
            try
            {
                // Same motion as tapToLeft: 200 units to the left.
                await LiveClassListScrollView.ScrollToAsync(LiveClassListScrollView.ScrollX - 200, 0, true);
            }
            catch (Exception ex_)
            {
                logger.LogError(ex_, "error while clicking scroll indicator course");
            }
        });
    }

    public async void OnTapGestureRecognizerTappedAsync(System.Object sender, TappedEventArgs e)
    {
        try
        {
            // The sender must be an Image bound to a LiveClass. Any other sender throws here and
            // is logged below.
            var item = (LiveClass)((Image)sender).BindingContext;
            if (item?.Id != null)
            {
                var wasClassSuccessful = false;
                var serial = "";
                // Uses the motherboard serial when storage reports it works; otherwise it falls
                // back to the processor id.
                if (await storage.doesMoterboardIdWork())
                {
                    serial = uniqueIdHelper.GetMotherboardSerialNumber();
                }
                else
                {
                    serial = uniqueIdHelper.GetProcessorId();
                }

                var token = await storage.GetToken();
                // The launch needs a token, user info and personal_info together; if any is
                // missing the tap does nothing.
                if (token != null)
                {
                    var user_info = infoContainer.getUserInfo();
                    if (user_info != null)
                    {
                        if (user_info.personal_info != null)
                        {
                            LiveClassLauncher? classLauncher = new(serverLogger, logger, storage, uniqueIdHelper);
                            // The display name falls back to sid as text, then to an empty string.
                            wasClassSuccessful = await classLauncher.LaunchLiveClass(item.Id, token, "YOUR_APP_ID", user_info?.personal_info?.id ?? "", user_info?.personal_info?.mobile ?? "", user_info?.personal_info?.name ?? user_info?.personal_info?.sid.ToString() ?? "");
                            classLauncher = null;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error while launching live classes: Courses.cs");
        }
    }
}
