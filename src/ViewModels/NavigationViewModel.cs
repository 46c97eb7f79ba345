/*
 * Drives the app's sidebar: it holds the ordered navigation entries, decides which optional
 * entries the signed-in user may see, and marks the entry for the current route as selected. Each
 * call to changeSelectedItemColors re-applies five visibility toggles from the user info. It then
 * starts two background jobs, one choosing the fastest video mirror and one uploading compressed
 * logs once the send interval has passed, and finally updates the selection flags. User info and
 * mirror test results are read from the IUserInfoContainer passed into each call and are not kept
 * by this class.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Config;
using LantaVia.Extenstions;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewSpecificModels;

namespace LantaVia.ViewModels
{
    public partial class NavigationViewModel : ObservableObject
    {
        /// <summary>
        /// Services for the background jobs: latencyChecker picks the video mirror, serverLogger
        /// reports failures, logFileCompressor and logApiService build and upload the log archive,
        /// and smallStorage keeps the time of the last successful upload.
        /// </summary>
        public required LatencyChecker latencyChecker;
        public required ServerLogger serverLogger;
        public required LogFileCompressor logFileCompressor;
        public required UserLogApiService logApiService;
        public required ISmallDataStorage smallStorage;


        /// <summary>
        /// The toolkit generates a notifying AppConfig property from this field, and bindings
        /// should use that property.
        /// </summary>
        [ObservableProperty]
        public Configs appConfig = new Configs();


        [ObservableProperty]
        public String appVersion = "250908";

        /// <summary>
        /// Order here is the sidebar order. Entries created with IsVisible = false stay hidden
        /// until a toggle method shows them. The toggle methods find entries by the text of Title
        /// or Route, so renaming either one here changes which entry they act on.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<SidebarItems> routesList = new ObservableCollection<SidebarItems>
    {
        new SidebarItems
        {
            // Route strings are compared exactly with the current route in
            // changeSelectedItemColors to decide selection.
            Route = "//Course",
            Title = "Home",
            ImageName = "course_gray.png",
            SelectedImage = "home_blue.png",
            UnselectedImage = "home_gray.png",

        },
        new SidebarItems
        {
            Route = "//LiveClasses",
            Title = "Live Classes",
            ImageName = "live_classes_gray.png",
            SelectedImage = "live_classes_blue.png",
            UnselectedImage = "live_classes_gray.png",
            IsVisible = false
        },
        new SidebarItems
        {
            Route = "//MainsTest",
            Title = "Mains Test",
            ImageName = "main_test_series_gray.png",
            SelectedImage = "main_test_series_blue.png",
            UnselectedImage = "main_test_series_gray.png",
            IsVisible = false
        },
        new SidebarItems
        {
            Route = "//PrelimsTest",
            Title = "Prelims Test",
            ImageName = "prelims_test_series_gray.png",
            SelectedImage = "prelims_test_series_blue.png",
            UnselectedImage = "prelims_test_series_gray.png",
            IsVisible = false
        },
        new SidebarItems
        {
            Route = "//Store",
            Title = "Store",
            ImageName = "shop_gray.png",
            SelectedImage = "shop_blue.png",
            UnselectedImage = "shop_gray.png",
            IsVisible = false
        },
        new SidebarItems
        {
            Route = "//Chat",
            Title = "Chat",
            ImageName = "chat_gray.png",
            SelectedImage = "chat_blue.png",
            UnselectedImage = "chat_gray.png"
        },
        new SidebarItems
        {
            Route = "//Notifications",
            Title = "Notifications",
            ImageName = "notification_gray.png",
            SelectedImage = "notification_blue.png",
            UnselectedImage = "notification_gray.png"
        },
        new SidebarItems
        {
            Route = "//NoticeBoard",
            Title = "Notice Board",
            ImageName = "notice_board_gray.png",
            SelectedImage = "notice_board_blue.png",
            UnselectedImage = "notice_board_gray.png",
        },
        new SidebarItems
        {
            Route ="//RegisteredDevices",
            Title = "Device Registration",
            ImageName = "device_registration_gray.png",
            SelectedImage = "device_registration_blue.png",
            UnselectedImage = "device_registration_gray.png"
        },
        new SidebarItems
        {
            Route = "//CustomerSupport",
            Title = "Customer Support",
            ImageName = "customer_support.png",   
            SelectedImage = "customer_support.png",
            UnselectedImage = "customer_support.png"
        },
        new SidebarItems
        {
            Route = "//Faq",
            Title = "FAQ",
            ImageName = "faq.png",
            SelectedImage ="faq.png",
            UnselectedImage = "faq.png"
        },
        new SidebarItems
        {
            Route = "//MyAccount",
            Title = "My Account",
            ImageName = "my_account_gray.png",
            SelectedImage = "my_account_blue.png",
            UnselectedImage = "my_account_gray.png",
        },
        new SidebarItems
        {
            Route = "//UploadLogs",
            Title = "Upload Logs",
            ImageName = "download_white_outline.png",
            SelectedImage = "upload_black_outline.png",
            UnselectedImage = "upload_black_outline.png",
        },
        new SidebarItems
        {
            Route = "//Settings",
            Title = "Settings",
            ImageName = "settings_gray.png",
            SelectedImage = "settings_blue.png",
            UnselectedImage = "settings_gray.png"
        }
    };

        /// <summary>
        /// Logout is kept outside RoutesList, so the toggles and the selection loop never change
        /// it.
        /// </summary>
        [ObservableProperty]
        public SidebarItems logoutTab = new SidebarItems
        {
            Route = "//Logout",
            Title = "Logout",
            ImageName = "logout_black.png",
            SelectedImage = "logout_black.png",
            UnselectedImage = "logout_black.png",
        };

        public NavigationViewModel(LatencyChecker latencyChecker, ServerLogger serverLogger, LogFileCompressor logFileCompressor, UserLogApiService logApiService, ISmallDataStorage smallDataStorage)
        {
            this.latencyChecker = latencyChecker;
            this.serverLogger = serverLogger;
            this.logFileCompressor = logFileCompressor;
            this.logApiService = logApiService;
            this.smallStorage = smallDataStorage;
        }

        /// <summary>
        /// Uploads a compressed log archive when no upload time is stored, when the user has no
        /// send interval, or when the interval in hours has passed. It returns without doing
        /// anything when there is no user info.
        /// </summary>
        public async Task SendLogToServer(IUserInfoContainer infoContainer)
        {
            UserInfo? userInfo = infoContainer.getUserInfo();
            if (userInfo != null)
            {
                DateTime? lastLogSentTime = await this.smallStorage.getLastLogSent();
                bool sendLog = false;
                // If either value is missing the upload goes ahead at once. Example: with an
                // interval of 24, a last send 30 hours ago gives 30 > 24 and sends; a last send 10
                // hours ago skips.
                if (lastLogSentTime != null && userInfo.personal_info != null && userInfo.personal_info.server_log_file_send_interval != null)
                {
                    if ((DateTime.Now - lastLogSentTime) > TimeSpan.FromHours((int)userInfo.personal_info.server_log_file_send_interval))
                    {
                        sendLog = true;
                    }
                }
                else
                {
                    sendLog = true;
                }
                try
                {
                    if (logFileCompressor != null && sendLog)
                    {
                        // Passes the user's mobile number, or "Default" when it is missing, to the
                        // compressor, which returns the path of the archive on disk.
                        String path = await logFileCompressor.CompressAndSaveLatestLogsAndReturnPath(userInfo?.personal_info?.mobile ?? "Default");
                        Resource<UploadZipPresignedResponse>? presignedUrl = await logApiService.GetFileUploadPresignedUrl();
                        if (presignedUrl != null && presignedUrl.Data != null && presignedUrl.Status == Status.Success)
                        {
                            var uploadStatus = await logApiService.UploadLogFiles(path, presignedUrl.Data.Url);
                            if (uploadStatus.Status == Status.Success)
                            {
                                // The timestamp is stored only after a successful upload, so a
                                // failed upload is tried again on the next navigation.
                                await smallStorage.storeLastLogSent(DateTime.Now);
                                File.Delete(path);
                            }
                            else
                            {
                                // The local archive is deleted on a failed upload as well, and the
                                // failure is reported as a normal message.
                                File.Delete(path);
                                await serverLogger.LogNormalMessage("sending log file to server failed:" + uploadStatus.Message);
                            }

                        }
                        else
                        {
                            // When no upload URL is obtained, only the error is logged and the
                            // stored timestamp stays unchanged.
                            await serverLogger.LogError("Error whille sending logs", presignedUrl?.Message ?? "", null);
                        }
                    }

                }
                catch (Exception e)
                {
                    // Exceptions are logged and not rethrown, so the background task that runs
                    // this method ends normally.
                    await this.serverLogger.LogError("Error whille sending logs", e?.Message ?? "", e?.StackTrace);
                }
            }
        }
        /// <summary>
        /// Returns the preferred video base URL. A mirror test result already held by the container
        /// is reused. Otherwise the alternate mirrors are measured. Without user info or mirror
        /// config, the method returns null.
        /// </summary>
        public async Task<String?> GetBestVideoUrlAsync(IUserInfoContainer infoContainer)
        {
            if (infoContainer.getUserInfo() == null)
            {
                return null;
            }
            UserInfo? userInfo = infoContainer.getUserInfo();
            MirrorTestInfo? testConfig = infoContainer.getMirrorTestInfo();
            if (userInfo != null && userInfo?.personal_info != null && userInfo?.personal_info.burl_config != null)
            {
                List<string> mirrors = userInfo.personal_info.burl_config.alternate_burl_list
                    .Select(url => "https://" + url + userInfo.personal_info.burl_config.test_path)
                    .ToList();

                // A cached mirror result short-circuits measurement, even though the mirror list
                // has already been built.
                if ((infoContainer.getUserInfo() != null && infoContainer.getMirrorTestInfo() != null))
                {
                    return infoContainer.getMirrorTestInfo()?.BestUrl;
                }

                // The callback forwards the latency checker's error details to serverLogger,
                // putting the message first, then the error text, then the JSON text.
                await latencyChecker.LogBestVideoUrlAsync(mirrors, userInfo.personal_info.burl_config.log_to_server,
                    userInfo.personal_info.burl_config.min_latency_in_ms, async (logTextError, jsonText, message) =>
                    {
                        await serverLogger.LogError(message, logTextError, jsonText);
                    });
                // Returns whatever best URL the latency checker holds after measuring.
                return latencyChecker.GetBestUrl();
            }

            return null;
        }

        /// <summary>
        /// Keeps the Course entry highlighted while a course details page is open, whether it was
        /// reached under //Home or under //Course.
        /// </summary>
        public bool isNestedSpecialCase(String parentRoute, String childRoute)
        {
            if (parentRoute.Equals("//Course") && childRoute.Equals("//Home/CourseDetails"))
            {
                return true;
            }else if(parentRoute.Equals("//Course") && childRoute.Equals("//Course/CourseDetails"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows the first entry whose Title contains "Mains Test" only when mains_test is true.
        /// Missing user info or a missing flag hides it. The index must be below Count - 1, so the
        /// last entry of the list is never changed.
        /// </summary>
        private void ToggleMainTest(IUserInfoContainer infoContainer)
        {
            int mainsTestInex = -1;
            for (int i = 0; i < RoutesList.Count; i++)
            {
                if (RoutesList[i].Title.Contains("Mains Test"))
                {
                    mainsTestInex = i;
                    break;
                }
            }

            UserInfo? userInfo = infoContainer?.getUserInfo();
            if (mainsTestInex != -1 && mainsTestInex < RoutesList.Count - 1 && userInfo?.personal_info?.mains_test == true)
            {
                RoutesList[mainsTestInex].IsVisible = true;
            }

            // This is the exact complement of the previous condition, so a found entry always ends
            // up either shown or hidden.
            if (mainsTestInex != -1 && mainsTestInex < RoutesList.Count - 1 && userInfo?.personal_info?.mains_test != true)
            {
                RoutesList[mainsTestInex].IsVisible = false;
            }
        }
        /// <summary>
        /// Same pattern for the Prelims Test entry, driven by prelims_test.
        /// </summary>
        private void TogglePrelimsTest(IUserInfoContainer infoContainer)
        {
            int prelimsTestInex = -1;
            for (int i = 0; i < RoutesList.Count; i++)
            {
                if (RoutesList[i].Title.Contains("Prelims Test"))
                {
                    prelimsTestInex = i;
                    break;
                }
            }

            UserInfo? userInfo = infoContainer?.getUserInfo();
            if (prelimsTestInex != -1 && prelimsTestInex < RoutesList.Count - 1 && userInfo?.personal_info?.prelims_test == true)
            {
                RoutesList[prelimsTestInex].IsVisible = true;
            }

            if (prelimsTestInex != -1 && prelimsTestInex < RoutesList.Count - 1 && userInfo?.personal_info?.prelims_test != true)
            {
                RoutesList[prelimsTestInex].IsVisible = false;
            }
        }


        /// <summary>
        /// Same pattern for Chat. The entry starts visible but is hidden whenever the chat flag is
        /// not true.
        /// </summary>
        private void ToggleChat(IUserInfoContainer infoContainer)
        {
            int chatInex = -1;
            for (int i = 0; i < RoutesList.Count; i++)
            {
                if (RoutesList[i].Title.Contains("Chat"))
                {
                    chatInex = i;
                    break;
                }
            }

            UserInfo? userInfo = infoContainer?.getUserInfo();
            if (chatInex != -1 && chatInex < RoutesList.Count - 1 && userInfo?.personal_info?.chat == true)
            {
                RoutesList[chatInex].IsVisible = true;
            }

            if (chatInex != -1 && chatInex < RoutesList.Count - 1 && userInfo?.personal_info?.chat != true)
            {
                RoutesList[chatInex].IsVisible = false;
            }
        }

        /// <summary>
        /// Same pattern for Live Classes, driven by live_class.
        /// </summary>
        private void ToggleLiveClasses(IUserInfoContainer infoContainer)
        {
            int liveClassIndex = -1;
            for (int i = 0; i < RoutesList.Count; i++)
            {
                if (RoutesList[i].Title.Contains("Live Classes"))
                {
                    liveClassIndex = i;
                    break;
                }
            }

            UserInfo? userInfo = infoContainer?.getUserInfo();
            if (liveClassIndex != -1 && liveClassIndex < RoutesList.Count - 1 && userInfo?.personal_info?.live_class == true)
            {
                RoutesList[liveClassIndex].IsVisible = true;
            }

            if (liveClassIndex != -1 && liveClassIndex < RoutesList.Count - 1 && userInfo?.personal_info?.live_class != true)
            {
                RoutesList[liveClassIndex].IsVisible = false;
            }
        }

        /// <summary>
        /// Unlike the other toggles, this one does nothing when user info is null, so the Store
        /// entry keeps its current state and title.
        /// </summary>
        private void ToggleStore(IUserInfoContainer infoContainer)
        {
            int storeInex = -1;
            UserInfo? userInfo = infoContainer?.getUserInfo();
            if (userInfo != null)
            {
                for(int i=0;i< RoutesList.Count;i++)
                {
                    if (RoutesList[i].Route.Contains("//Store"))
                    {
                        // Renames the Store entry to the server-supplied tab name, but only when
                        // that name is longer than one character and differs from the current
                        // title.
                        if(userInfo.personal_info != null && userInfo.personal_info.all_courses_tab_name != null && userInfo.personal_info.all_courses_tab_name.Length > 1 && !userInfo.personal_info.all_courses_tab_name.Equals(RoutesList[i].Title))
                        {
                            RoutesList[i].Title = userInfo.personal_info.all_courses_tab_name;
                        }
                    }
                }
                // The lookup goes by Route rather than Title, so it still finds the entry after
                // the rename above.
                for (int i = 0; i < RoutesList.Count; i++)
                {
                    if (RoutesList[i].Route.Contains("Store"))
                    {
                        storeInex = i;
                        break;
                    }
                }

               
                if (storeInex != -1 && storeInex < RoutesList.Count - 1 && userInfo?.personal_info?.all_courses == true)
                {
                    RoutesList[storeInex].IsVisible = true;
                }

                if (storeInex != -1 && storeInex < RoutesList.Count - 1 && userInfo?.personal_info?.all_courses != true)
                {
                    RoutesList[storeInex].IsVisible = false;
                }
            }
        }
        /// <summary>
        /// Runs on each navigation. It refreshes the visibility of entries, starts the mirror check
        /// and the log upload, and then sets IsSelected on every entry.
        /// </summary>
        public void changeSelectedItemColors(String route, IUserInfoContainer infoContainer)
        {
            ToggleMainTest(infoContainer);
            TogglePrelimsTest(infoContainer);
            ToggleLiveClasses(infoContainer);
            ToggleStore(infoContainer);
            ToggleChat(infoContainer);
            // These tasks are not awaited, so this method returns before the mirror check or the
            // log upload finishes.
            Task.Run(async () =>
            {
                await GetBestVideoUrlAsync(infoContainer);
            }).FireAndForgetSafeAsync();
            Task.Run(async () =>
            {
                await SendLogToServer(infoContainer);
            }).FireAndForgetSafeAsync();
            // An entry is selected on an exact route match or a nested special case. For example,
            // route "//Home/CourseDetails" selects the "//Course" entry and deselects all others.
            for (int i = 0; i < RoutesList.Count; i++)
            {
                if (route.Equals(RoutesList[i].Route) || isNestedSpecialCase(RoutesList[i].Route, route))
                {
                    RoutesList[i].IsSelected = true;
                }
                else
                {
                    RoutesList[i].IsSelected = false;
                }
            }
        }

    }
}
