/*
 * Code-behind for a Shell page that browses one course's folder tree, starting from the ItemId
 * query value, and lets the user open folders, download, delete and play items. The bound
 * CourseDetailsViewModel does most of the work: opening a folder appends its id and breadcrumb and
 * reloads the listing, and GoBack removes the last one again. Downloads start here with a
 * DownloadingPopup. Their outcome comes back as a DownloadCompleteMessage on the
 * WeakReferenceMessenger, whose handler pauses, resumes, cancels or finishes the download and
 * sends finished items to the PDF watermark step. Playback unpacks a downloaded .zip when needed,
 * launches the player, then removes the archive on a worker thread.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Extenstions;
using LantaVia.Popups;
using LantaVia.Storage;
using LantaVia.Storage.Db;
using LantaVia.Utils;
using LantaVia.ViewModels;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Syncfusion.Maui.Toolkit.TabView;
using System.ComponentModel;
using LantaVia.Factory;

namespace LantaVia.Views.CorePages.CourseDetails
{
    [QueryProperty(nameof(ItemId), "ItemId")]
    public partial class CourseDetails : ContentPage
    {
        /// <summary>
        /// Set by the constructor and used only in OnPlayButtonClicked, to unpack the downloaded
        /// .zip when PlayerLauncher.DoThisPathExist reports false.
        /// </summary>
        IFileExtractor<bool> FileExtractor = null;
        ISmallDataStorage storage;
        /// <summary>
        /// Assigned by setupDatabase once the factory call completes, which can be after the
        /// constructor returns; OnPlayButtonClicked reads the user's info from it.
        /// </summary>
        private IDataAccessLayer db;
        /// <summary>
        /// Taken from Connectivity.Current; NetworkConnectivityChanged is attached in the
        /// constructor and again on each appearance.
        /// </summary>
        IConnectivity connectivity;
        private readonly ServerLogger serverLogger;
        private CourseDetailsViewModel viewModel;
        /// <summary>
        /// Created for each download in OnDownloadButtonClicked and closed on cancel, on
        /// completion, when the page disappears or when it is navigated away from.
        /// </summary>
        private DownloadingPopup? downloadPopup;
        /// <summary>
        /// Shared by playback and procesPdf; whichever ran last owns the instance.
        /// </summary>
        private ExtractingPopup extractingPopup = null;
        private RequestVideoAccessPopup requestVideoAccessPopup = null;
        private SubmitMainsTestPracticeCopyPopup submitMainsTestPopup = null;
        /// <summary>
        /// Toggled by ViewModel_PropertyChanged on each view model property change.
        /// </summary>
        private bool IsPopupShown = false;
        private ILogger<CourseDetails> logger;
        private IUserInfoContainer infoContiner;
        private UniqueIdHelper uniqueIdHelper;
        /// <summary>
        /// Unix time in seconds of the last play tap; OnPlayButtonClicked compares new taps against
        /// it.
        /// </summary>
        private long clickedLastPlayer = 0;
        /// <summary>
        /// Filled by Shell from the "ItemId" query parameter; GetCourseFolderDetails appends it as
        /// the first folder of the course path.
        /// </summary>
        public string ItemId
        {
            get => itemId;
            set
            {
                itemId = value;
                OnPropertyChanged(nameof(ItemId));
            }
        }
        /// <summary>
        /// Unix time in milliseconds of the last accepted download tap.
        /// </summary>
        private long lastClicked = 0;
        private string itemId = "";

        /// <summary>
        /// Sets the binding context before storing the other services, starts the database lookup
        /// without waiting for it, and subscribes to connectivity changes.
        /// </summary>
        public CourseDetails(IFileExtractor<bool> FileExtractor, CourseDetailsViewModel viewModel, ISmallDataStorage storage, DatabaseFactory factory, ILogger<CourseDetails> logger, IUserInfoContainer infoContiner, UniqueIdHelper uniqueIdHelper, ServerLogger serverLogger)
        {
            InitializeComponent();
            SetupTemplates();
            this.viewModel = viewModel;
            this.FileExtractor = FileExtractor;
            BindingContext = viewModel;
            this.storage = storage;
            connectivity = Connectivity.Current;
            this.logger = logger;
            this.infoContiner = infoContiner;
            this.uniqueIdHelper = uniqueIdHelper;
            this.serverLogger = serverLogger;
            // setupDatabase is async void, so this call returns before db is assigned.
            setupDatabase(factory);
            connectivity.ConnectivityChanged += NetworkConnectivityChanged;
        }

        /// <summary>
        /// Awaits the factory's instance and stores it in db; callers cannot await this method.
        /// </summary>
        public async void setupDatabase(DatabaseFactory factory)
        {
            IDataAccessLayer db = await factory.GetDatabaseInstance();
            this.db = db;
        }

        /// <summary>
        /// Limited access gives an immediate warning. Any other state without full internet goes
        /// through the delayed recheck, and full internet shows nothing.
        /// </summary>
        private void NetworkConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.ConstrainedInternet)
            {
                DisplayAlert("Warning", "Internet access is available but is limited.", "OK");
            }
            else if (e.NetworkAccess != NetworkAccess.Internet)
            {
                checkAndDisplayNetworkAlert();
            }
        }

        /// <summary>
        /// Probes reachability again after one second, so a drop that recovers within that second
        /// shows no alert.
        /// </summary>
        private async void checkAndDisplayNetworkAlert()
        {
            await Task.Delay(1000);
            var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
            if (!isAvailable)
            {
                await DisplayAlert("Warning", "Check your Internet connection", "OK");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restores what OnDisappearing detached when the page shows again.
            BindingContext = viewModel;
            // Removing before adding leaves exactly one subscription, whether or not the
            // constructor or an earlier appearance already added one.
            connectivity.ConnectivityChanged -= NetworkConnectivityChanged;
            connectivity.ConnectivityChanged += NetworkConnectivityChanged;
            // Loaded is attached on every appearance; CourseDetails_Loaded checks for an existing
            // registration before registering with the messenger.
            Loaded += CourseDetails_Loaded;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// The connectivity handler and the binding context are detached here and attached again
        /// when the page appears.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the popup is closed here; a running or paused download is cancelled in
            // OnNavigatedFrom.
            if (downloadPopup != null)
            {
                downloadPopup?.Close();
            }
            Loaded -= CourseDetails_Loaded;
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            connectivity.ConnectivityChanged -= NetworkConnectivityChanged;
            BindingContext = null;
        }

        /// <summary>
        /// Becomes true only while the page is loading and the flag was false; any other change
        /// clears it, so repeated changes during loading make it alternate true, false, true.
        /// </summary>
        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (viewModel.IsPageLoading && !IsPopupShown)
            {
                IsPopupShown = true;
            }
            else
            {
                IsPopupShown = false;
            }
        }

        /// <summary>
        /// Loads the root folder, then the course's live classes, then the mains test practice
        /// details, and finally registers the download message handler.
        /// </summary>
        private async void CourseDetails_Loaded(object? sender, EventArgs e)
        {
            await GetCourseFolderDetails();
            viewModel.getCourseSpecificLiveClasses(itemId);
            await viewModel.GetMainstestPracticeDetails(itemId);
            // Because Loaded fires on each appearance, this check keeps one registration per page
            // instance; OnNavigatedFrom removes it.
            bool isAlreadyRegistered = WeakReferenceMessenger.Default.IsRegistered<DownloadCompleteMessage>(this);
            if (isAlreadyRegistered)
                return;
            // The handler acts only when a listing is loaded, since the course id comes from its
            // first item. The texts "pause", "resume" and "cancelled" control the active download
            // when CurrentDownloadingItemId is set.
            WeakReferenceMessenger.Default.Register<DownloadCompleteMessage>(this, async (recipient, message) =>
            {
                if (viewModel.CourseDetailsList != null && viewModel.CourseDetailsList.Count > 0)
                {
                    var courseId = viewModel.CourseDetailsList.First().Course_id;
                    var phoneNumber = await storage.getPhoneNumber();

                    if (message.message.Equals("pause") && viewModel.CurrentDownloadingItemId != null)
                    {
                        viewModel.PauseDownload();
                        return;
                    }
                    else if (message.message.Equals("resume") && viewModel.CurrentDownloadingItemId != null)
                    {
                        // Resuming needs the internet to be reachable. The alert is marshalled to
                        // the main thread because the sender's thread is not known here.
                        var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
                        if (isAvailable)
                        {
                            viewModel.ResumeDownload();
                        }
                        else
                        {
                            await MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await base.DisplayAlert("Warning", "Check your Internet connection", "OK");
                            });
                        }

                        return;
                    }
                    else if (message.message.Equals("cancelled") && viewModel.CurrentDownloadingItemId != null)
                    {
                        // The view model's cancel is awaited before the popup is closed on the UI
                        // thread.
                        await viewModel.CancelDownload(viewModel.CurrentDownloadingItemId ?? "");
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            downloadPopup?.Close();
                        });
                        return;
                    }

                    // Any other text, or a control message that arrives with no current download
                    // id, is handled as a finished download.
                    viewModel.MarkDownloadComplete();

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        downloadPopup?.Close();
                        // Passes the deepest CoursPath entry to OnBreadcrumbClick, the same entry
                        // GoBack removes when stepping up.
                        viewModel.OnBreadcrumbClick(viewModel.CoursPath.Last());
                        if (viewModel.CurrentDownloadingItemId != null)
                        {
                            // Runs for any finished item with a download id; procesPdf reads
                            // CurrentProcessingItem, which was set when the download started.
                            procesPdf(viewModel.CurrentDownloadingItemId);
                        }

                    });
                    // Course size is recomputed on a worker thread after the UI work is queued.
                    // The phone number falls back to "default", the same key the other handlers
                    // use.
                    await Task.Run(() =>
                    {
                        viewModel.ComputeTotalCourseSize(courseId, phoneNumber ?? "default");
                        return true;
                    });
                }
            });
        }

        protected override async void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            base.OnNavigatedFrom(args);
            // Precedence groups this as (popup open and Running) or Paused, so a paused download
            // is cancelled even without a popup.
            if ((downloadPopup != null && viewModel.DownloadingStatus == Downloader.DownloadStatus.Running) || viewModel.DownloadingStatus == Downloader.DownloadStatus.Paused)
            {
                downloadPopup?.Close();
                await viewModel.CancelDownload(viewModel.CurrentDownloadingItemId ?? "");
            }
            // Unregistering lets the next Loaded register a fresh handler.
            WeakReferenceMessenger.Default.Unregister<DownloadCompleteMessage>(this);
        }

        /// <summary>
        /// Waits half a second, loads user info, then pushes ItemId as the first folder and loads
        /// its listing. If no query value arrived, the empty default is what gets pushed.
        /// </summary>
        public async Task GetCourseFolderDetails()
        {
            await Task.Delay(500);
            await viewModel.FetchUserInfo();
            viewModel.AppendCourseFolderId(itemId);
            viewModel.GetCourseDetails();
        }

        /// <summary>
        /// Steps up one folder, or leaves for the root page when there is nothing to step up to.
        /// </summary>
        private async void GoBack(object sender, EventArgs e)
        {
            // Every action here, including leaving the page, needs a reachable internet
            // connection.
            var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
            if (!isAvailable)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
                });
                return;
            }
            // Ends as the index of the last tab whose type is COURSE_CONTENT, or -1 when there is
            // none.
            int courseContentIndex = -1;
            for (var i = 0; i < viewModel.CoursTabList.Count; i++)
            {
                if (viewModel.CoursTabList[i].Tab_content_type.Equals("COURSE_CONTENT"))
                {
                    courseContentIndex = i;
                }
            }
            // With tabs [COURSE_CONTENT, LIVE] and tab 0 selected, a path of 2 entries pops to
            // root, while a path of 3 drops to 2 and reloads. Selecting tab 1 pops to root
            // whatever the path.
            if (MainTabView.SelectedIndex == courseContentIndex && courseContentIndex != -1 && viewModel.CoursPath.Count() <= 2 && MainTabView.SelectedIndex == 0)
            {
                await Shell.Current.Navigation.PopToRootAsync();
            }
            else if (MainTabView.SelectedIndex == courseContentIndex && courseContentIndex != -1 && viewModel.CoursPath.Count() > 2)
            {
                try
                {
                    var phoneNumber = await storage.getPhoneNumber();
                    await Task.Delay(500);
                    viewModel.RemoveCourseFolderId(viewModel.CoursPath.Last());
                    viewModel.RemoveFolderNameInBreadCrums();
                    viewModel.GetCourseDetails();
                    // The size is recomputed only when the listing has items, since the course id
                    // comes from the first one.
                    if (viewModel.CourseDetailsList.Count > 0)
                    {
                        var courseId = viewModel.CourseDetailsList.First().Course_id;
                        viewModel.ComputeTotalCourseSize(courseId, phoneNumber ?? "default");
                    }
                }
                catch (Exception ex)
                {
                    // Failures while stepping up are written to the console, and nothing else
                    // happens.
                    Console.Write(ex.Message);
                }

            }
            else
            {
                await Shell.Current.Navigation.PopToRootAsync();

            }

        }

        /// <summary>
        /// Opens a folder unless the page is still loading, logs a FOLDER_OPEN event, and pushes
        /// the folder's id and name, the reverse of what GoBack removes.
        /// </summary>
        private async void FolerTemplate_Clicked(object sender, EventArgs e)
        {
            var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
            if (!isAvailable)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
                });
                return;
            }

            var i = ((TappedEventArgs)e).Parameter;
            var item = i as CourseFolderItem;
            if (item != null)
            {
                if (item != null && !viewModel.IsPageLoading)
                {
                    await Task.Delay(500);
                    // In a custom format ":" becomes the culture's time separator, which can be
                    // "."; the Replace turns it back into ":".
                    viewModel.SendFolderEvent(new FolderLogModel
                    {
                        Course_id = item.Course_id,
                        Activity_type = "FOLDER_OPEN",
                        Course_item_id = item.Id,
                        Activity_datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":")
                    });
                    viewModel.AppendCourseFolderId(item.Id);
                    viewModel.AppendFolderNameInBreadCrums(item.Folder_name);
                    // Course size is recomputed on a worker thread for the folder's course after
                    // the reload starts.
                    viewModel.GetCourseDetails();
                    var phoneNumber = await storage.getPhoneNumber();
                    var courseId = item.Course_id;
                    await Task.Run(() =>
                    {
                        viewModel.ComputeTotalCourseSize(courseId, phoneNumber ?? "default");
                        return true;
                    });
                }
            }
        }

        /// <summary>
        /// Needs internet and a confirmed prompt.
        /// </summary>
        private async void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
            if (!isAvailable)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
                });
                return;
            }
            var deleteVideo = await Shell.Current.DisplayAlert("Delete Video", "Are you sure you want to clear this video's cache?", "Yes", "no");
            var p = ((TappedEventArgs)e).Parameter;
            var item = p as CourseFolderItem;
            // Only a confirmed tap on a CourseFolderItem deletes its download by item id, then
            // recomputes the course size; CurrentProcessingItem is set first.
            if (item != null & deleteVideo)
            {
                viewModel.CurrentProcessingItem = item;
                await viewModel.DeleteDownloadedFile(item.Id);
                var phoneNumber = await storage.getPhoneNumber();
                var courseId = item.Course_id;
                await Task.Run(() =>
                {
                    viewModel.ComputeTotalCourseSize(courseId, phoneNumber ?? "default");
                    return true;
                });
            }
        }

        private async void OnDownloadButtonClicked(object sender, EventArgs e)
        {
            // Drops taps within 1000 ms of the last accepted one: taps at 0 ms and 600 ms start
            // one download, and a tap at 1200 ms is accepted again.
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (now - lastClicked > 1000)
            {
                lastClicked = now;
            }
            else
                return;
            var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
            if (!isAvailable)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
                });
                return;
            }

            var r = ((TappedEventArgs)e).Parameter;
            var item = r as CourseFolderItem;
            // The tap parameter is either a CourseFolderItem for a course item or a Tuple of an
            // item id and a DownloadableFile for study material.
            if (item != null)
            {
                if (item != null && !viewModel.IsPageLoading)
                {
                    // Requires 2.5 times the file size free on the app-data drive (C: on Windows),
                    // e.g. a 400 MB video needs 1000 MB free, to leave room for the archive plus its
                    // extracted copy.
                    if (((long)(item.Data.Size * 2.5)) > DriveHelper.getDriveSize(Path.GetPathRoot(FileSystem.Current.AppDataDirectory)))
                    {
                        await Shell.Current.DisplayAlert("Warning", "Sync canceled! Insufficient storage ", "OK");
                        return;
                    }

                    // Reachability is checked again after the storage check and before the popup
                    // opens.
                    var isInternetReachable = await connectivity.IsInternetReachableQuickCascadingAsync();
                    if (isInternetReachable)
                    {
                        await viewModel.FetchUserInfo();
                        downloadPopup = new DownloadingPopup(viewModel);
                        this.ShowPopup(downloadPopup);

                        // Video items are also passed to DownloadedFile, before the item is made
                        // current and queued.
                        if (item.Item_type.Contains("VIDEO"))
                        {
                            viewModel.DownloadedFile(item);
                        }
                        viewModel.CurrentProcessingItem = item;
                        await viewModel.QueueFileDownload(item);
                    }
                    else
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await DisplayAlert("Warning", "Check your Internet connection", "OK");
                        });
                    }
                }
            }
            else
            {

                r = ((TappedEventArgs)e).Parameter;
                // For study material, the tuple's id becomes CurrentProcessingItemId and the
                // file's parent CourseFolderItem becomes CurrentProcessingItem before the file is
                // queued.
                var details = r as Tuple<string, DownloadableFile?>;
                if (details != null)
                {
                    var studyMaterialItem = details.Item2;
                    viewModel.CurrentProcessingItemId = details.Item1;
                    if (!viewModel.IsPageLoading)
                    {
                        var isInternetReachable = await connectivity.IsInternetReachableQuickCascadingAsync();
                        if (isInternetReachable)
                        {
                            await viewModel.FetchUserInfo();
                            downloadPopup = new DownloadingPopup(viewModel);
                            this.ShowPopup(downloadPopup);
                            var downloadingItem = viewModel.GetStudyMaterialParentItem(studyMaterialItem);
                            // With no parent item found, the popup stays open and nothing is
                            // queued.
                            if (downloadingItem != null)
                            {
                                var currentItem = viewModel.GetStudyMaterialParentItem(studyMaterialItem);
                                viewModel.CurrentProcessingItem = currentItem ?? new CourseFolderItem();
                                viewModel.DownloadedStudyMaterial(downloadingItem, studyMaterialItem.Id);
                                await viewModel.QueueStudyMaterialDownload(studyMaterialItem);
                            }
                        }
                        else
                        {
                            await DisplayAlert("Warning", "Check your Internet connection", "OK");
                        }
                    }
                }
                else
                {
                    await DisplayAlert("in else", "in else", "in else");
                }
            }
        }

        private async void OnPlayButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Taps within two seconds are ignored and also move the window forward, so with
                // taps at 0, 1, 2 and 3 s only the first is accepted, and the next accepted tap
                // must come more than 2 s after the last ignored one.
                var currentTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (currentTime - clickedLastPlayer > 2L)
                {
                    clickedLastPlayer = currentTime;
                    var isAvailable = await connectivity.IsInternetReachableQuickCascadingAsync();
                    if (!isAvailable)
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await Shell.Current.DisplayAlert("Warning", "Check your Internet connection", "OK");
                        });
                        return;
                    }

                    var p = ((TappedEventArgs)e).Parameter;
                    var item = p as CourseFolderItem;
                    if (item != null)
                    {
                        var token = await storage.GetToken();
                        var phoneNumber = await storage.getPhoneNumber();
                        // If PlayerLauncher.DoThisPathExist reports true, the player launches at
                        // once; otherwise the .zip is unpacked first.
                        if (PlayerLauncher.DoThisPathExist(item.Id, item.Course_id, phoneNumber ?? "default"))
                        {
                            extractingPopup = new ExtractingPopup();
                            var userInfo = await db.GetUserInfoAsync();
                            var playerLauncher = new PlayerLauncher(storage, logger, viewModel,uniqueIdHelper);
                            // The playing video id is stored before the player is launched.
                            await storage.storeCurrentPlayingVideoId(item.Id);
                            this.ShowPopup(extractingPopup);
                            await playerLauncher.LaunchPlayerWithVideo(item.Data.Id, item.Id, token ?? "", item.Course_id, userInfo?.personal_info?.mobile ?? "");
                            extractingPopup?.Close();
                            // Archive cleanup is not awaited; it runs on a worker thread after
                            // launch.
                            DeleteZipFileAfterExtraction(userInfo?.personal_info?.mobile ?? "", item.Course_id, item.Id);
                        }
                        else
                        {
                            var userInfo = await db.GetUserInfoAsync();
                            // Without personal info nothing is unpacked and only the launch-failed
                            // alert is shown.
                            if (userInfo?.personal_info != null)
                            {
                                extractingPopup = new ExtractingPopup();
                                this.ShowPopup(extractingPopup);
                                // Archive path: AppData/LorveRix/<phone>/<course id>/<item id>.zip,
                                // matching the layout DeleteZipFileAfterExtraction checks.
                                var dataPath = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRix", phoneNumber ?? "", item.Course_id, item.Id + ".zip");
                                var extractingStatus = await FileExtractor.ExtractFile(dataPath, item.Course_id, logger);
                                // Playback and archive cleanup happen only when the extractor
                                // reports success; in either case the popup is closed afterwards.
                                if (extractingStatus)
                                {
                                    await storage.storeCurrentPlayingVideoId(item.Id);
                                    var playerLauncher = new PlayerLauncher(storage, logger, viewModel,uniqueIdHelper);
                                    await playerLauncher.LaunchPlayerWithVideo(item.Data.Id, item.Id, token ?? "", item.Course_id, userInfo?.personal_info?.mobile ?? "");
                                    DeleteZipFileAfterExtraction(userInfo?.personal_info?.mobile ?? "", item.Course_id, item.Id);

                                }
                                else
                                {
                                    await Shell.Current.DisplayAlert("Warning", "Extraction Failed! Please send logs to team.", "cancel");
                                }
                                extractingPopup?.Close();
                            }
                            else
                            {
                                await Shell.Current.DisplayAlert("Warning", "Player launch failed !", "cancel");
                            }
                        }
                    }
                }
                else
                {
                    clickedLastPlayer = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the play path is logged as a warning with the exception.
                logger.LogWarning(ex, "Error: while opening video");
            }

        }

        /// <summary>
        /// Deletes the downloaded archive on a worker thread, and only when it exists and an
        /// extracted folder holds at least one file directly inside it. For course C and item I,
        /// BASE_PATH/phone/C/I.zip is removed only if BASE_EXTRACTED_PATH/phone/C/I.zip or
        /// BASE_EXTRACTED_PATH/phone/C/I contains a file. Callers do not wait for it.
        /// </summary>
        public async void DeleteZipFileAfterExtraction(string phoneNumber, string courseId, string fileId)
        {
            await Task.Run(() =>
            {
                try
                {
                    var v = File.Exists(Path.Combine(PlatformStorage.BASE_PATH, phoneNumber, courseId, fileId + ".zip"));
                    var e = Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId + ".zip"));
                    var v2 = Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId ?? ""));

                    // EnumerateFiles with no search option looks only at the folder's top level,
                    // so files in subfolders do not count.
                    var exZip = e && Directory.EnumerateFiles(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId + ".zip")).Any();
                    var exUnzip = v2 && Directory.EnumerateFiles(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId ?? "")).Any();

                    if (v && (v2 | e) && (exZip | exUnzip))
                    {
                        File.Delete(Path.Combine(PlatformStorage.BASE_PATH, phoneNumber, courseId, fileId + ".zip"));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are written to the console and logged; the archive then stays in
                    // place.
                    Console.WriteLine(ex.ToString());
                    logger.LogWarning(ex, ": while deleting unzip file");
                }
            });

        }

        /// <summary>
        /// Applies the watermark data of CurrentProcessingItem to the downloaded file, using the
        /// view model's personal info, with the extracting popup shown meanwhile. An empty
        /// CourseDetailsList makes First() throw into the catch.
        /// </summary>
        public async void procesPdf(string fileId)
        {
            try
            {
                var userInfo = viewModel.UserPersonalInfo;
                var pdfLauncher = new PdfLauncher(storage, logger, viewModel, userInfo);
                var wmData = viewModel.CurrentProcessingItem.Data.Wm_Data;
                var courseId = viewModel.CourseDetailsList.First().Course_id;
                extractingPopup = new ExtractingPopup();
                this.ShowPopup(extractingPopup);
                await pdfLauncher.processFileForWatermark(fileId, courseId, wmData);
                extractingPopup?.Close();
            }
            catch (Exception e)
            {
                // Sends the error with its stack trace, or a placeholder text when there is none,
                // then logs it and closes the popup.
                await viewModel.sendErrorEvents("error on processPdf:CourseDetails.xaml.cs", e?.StackTrace?.ToString() ?? "No stack trace generated", e.Message);
                logger.LogError(e, e.Message);
                extractingPopup?.Close();
            }
        }
    }
}
