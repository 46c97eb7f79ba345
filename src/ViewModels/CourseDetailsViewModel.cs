using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Downloader;
using Microsoft.Maui.Storage;
using System;
using System.CodeDom;
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.DownloadingSytem;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Storage;
using LantaVia.Storage.Db;
using LantaVia.ViewModels.FunctionalityInterfaces;
using LantaVia.Views.CorePages;
using LantaVia.Utils;
using System.Collections.ObjectModel;
using LantaVia.Storage.OnlyDbModels;
#if ANDROID
#endif
#if WINDOWS
#endif
using LantaVia.Utils;
using Microsoft.Extensions.Logging;

namespace LantaVia.ViewModels;

public partial class CourseDetailsViewModel : ObservableObject, IErrorLogReporter
{

    #region Variable Declarations
    private ILogger<CourseDetailsViewModel> logger;

    [ObservableProperty]
    string courseName = "";
    [ObservableProperty]
    string userSearch = "";

    [ObservableProperty]
    long currentDownloadSize;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CoursTabList))]
    Course courseDetail;
    [ObservableProperty]
    ObservableCollection<CourseFolderItem> courseDetailsListOriginal= new ObservableCollection<CourseFolderItem>();
    [ObservableProperty]
    LiveClassList liveClassFolderItems;
    [ObservableProperty]
    ObservableCollection<CourseFolderItem> courseDetailsList = new ObservableCollection<CourseFolderItem>();
    [ObservableProperty]
    MainsTestPracticeModel practiceModel;
    [ObservableProperty]
    SubjectList selectedCourseForMainsPractice;
    [ObservableProperty]
    CourseFolderItem currentProcessingItem;

    [ObservableProperty]
    string currentProcessingItemId = "";
    [ObservableProperty]
    bool isPageLoading = false;
    [ObservableProperty]
    List<string> coursPath = new List<string>{"courses/".Replace("/","")};

    [ObservableProperty]
    List<string> breadcrumbsFolderNames = new List<string> { "Courses" };

    [ObservableProperty]
    double downloadPercentage = 0;

    [ObservableProperty]
    string downloadingItemType = "";
    

    IFileDownloader downloader;

    Storage.Db.IDataAccessLayer db;

    [ObservableProperty]
    string pathToCallForDetails = "";
    [ObservableProperty]
    public string currentDownloadingItemId = "";
    [ObservableProperty]
    string breadcrumbString = "Courses";

    [ObservableProperty]
    ObservableCollection<Breadcrumb> breadcrumbs = new ObservableCollection<Breadcrumb>();
    [ObservableProperty]
    public bool showBreadcrumbs = false;

    [ObservableProperty]
    string isExtenstionRequestLoading = Status.Success.ToString();
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShouldHideExtensionRequestForm))]
    CourseItemExpiryExtensionStatus courseItemExtensionStatus;
    [ObservableProperty]
    PersonalInfo userPersonalInfo;
    [ObservableProperty]
    string courseSize;

    [ObservableProperty]
    DownloadStatus downloadingStatus = DownloadStatus.None;

    [ObservableProperty]
    string mainsPracticeFileUploadStatus = FileUploadStatus.None.ToString();

    [ObservableProperty]
    UploadMainsPracticeResponse mainsPracticeUploadedFileResponse;

    [ObservableProperty]
    string mainsFormSubmissionStatus = FormSubmissionStatus.None.ToString();

    private readonly DownloaderStatusFactory statusFactory = new DownloaderStatusFactory();





    public ObservableCollection<TabModel>? CoursTabList
    {
        get
        {
            if (CourseDetail?.Tab_list != null && CourseDetail.Tab_list.Count > 0)
            {
                var tabList = CourseDetail.Tab_list;
                for(var i=0; i<tabList.Count; i++)
                {
                    tabList[i].Index = i;
                    tabList[i].Enabled = true;
                }
                return new ObservableCollection<TabModel>(tabList);
            }
            else
            {
                return new ObservableCollection<TabModel>(new List<TabModel>());
            }
        }
    }


    public bool? ShouldHideExtensionRequestForm
    {
        get {
            var requestStatus = CourseItemExtensionStatus?.Expiry_extend_request_detail?.Expiry_extend_request?.Status ?? "None";
            return requestStatus is not ("REQUESTED" or "APPROVED")
                && !(CourseItemExtensionStatus?.Expiry_extend_request_detail?.Has_expiry_extend_request_exhausted ?? false);
        }
    }

    public CourseDetailsViewModel(CourseApiService service
        , UserLogApiService loggerApiService
        , LoginAndAuthService authService
        , LiveClassApiService liveClassApiService
        , DatabaseFactory factory
        , ISmallDataStorage storage
        , IPlatformStorage platformStorage
        , ILogger<CourseDetailsViewModel> logger
        ,ChunkBasedMetadataDecryptor chunkFileDownloader
        ,ISingleFileDownloader singleDownloader
        ,IMultiFileDownloader multiDownloader
        )
    {
        this.service = service;
        this.loggerApiService = loggerApiService;
        this.authService = authService;
        this.liveClassApiService = liveClassApiService;
        this.downloader = multiDownloader;
        this.storage = storage;
        this.platformStorage = platformStorage;
        this.logger = logger;
        this.chunkFileDownloader = chunkFileDownloader;
        this.singleDownloader = singleDownloader;
        this.multiDownloader = multiDownloader;
        databaseReady = setupDatabase(factory);
    }

    #endregion

    #region Service Instances

    private readonly CourseApiService service;
    private readonly UserLogApiService loggerApiService;
    private readonly LoginAndAuthService authService;
    private readonly LiveClassApiService liveClassApiService;
    private readonly ISmallDataStorage storage;
    private readonly IPlatformStorage platformStorage;
    private readonly ChunkBasedMetadataDecryptor chunkFileDownloader;

    #endregion
    private ISingleFileDownloader singleDownloader;
    private IMultiFileDownloader multiDownloader;

    // Course details wait for it, so db is set before the list is processed.
    private readonly Task databaseReady;

    public async Task setupDatabase(DatabaseFactory factory)
    {
        var dbInstance = await factory.GetDatabaseInstance(null, null);
        db = dbInstance;
    }

    #region Getting Course Details
    public async void GetCourseDetails()
    {

        try
        {
            IsPageLoading = true;
            await databaseReady;
            var response = await service.GetCoursesDetails(PathToCallForDetails);
            if (response.Status == Status.Success && response.Data != null)
            {
                var breadcrumbList = response.Data.Breadcrumb_list;

                if (breadcrumbList.Count > 0)
                {
                    ShowBreadcrumbs = true;
                    breadcrumbList.Insert(0, new Breadcrumb() { Folder_name = response.Data.Course.Title, Id = CoursPath[1], Item_type = "" });

                }
                else
                {
                    ShowBreadcrumbs = false;
                }

                //set extension request enabled
                if(response.Data.Course.Expiry_extend_request_allowed ?? false)
                {
                    for (var i = 0; i < response.Data.Course_item.Item_list.Count; i++)
                    {
                        response.Data.Course_item.Item_list[i].Expiry_extend_request_allowed = true;
                    }
                }
                else
                {
                    for (var i = 0; i < response.Data.Course_item.Item_list.Count; i++)
                    {
                        response.Data.Course_item.Item_list[i].Expiry_extend_request_allowed = false;

                    }
                }


                //converting breadcrumb list data ito a observable collection
                Breadcrumbs = new ObservableCollection<Breadcrumb>(breadcrumbList);

                var processedList = await ProcessListForDownloadedFiles(response.Data.Course_item.Item_list, false);

                CourseDetail = response.Data.Course;

                if (CourseDetailsList == null || CourseDetailsList.Count == 0)
                {

                    CourseDetailsList = new ObservableCollection<CourseFolderItem>(processedList);
                    CourseDetailsListOriginal = new ObservableCollection<CourseFolderItem>(processedList);
                }
                else
                {
                    CourseDetailsList.Clear();
                    CourseDetailsListOriginal.Clear();
                    processedList.ForEach(element => CourseDetailsList.Add(element));
                    processedList.ForEach(element => CourseDetailsListOriginal.Add(element));
                    OnPropertyChanged(nameof(CourseDetailsList));
                }

                if (BreadcrumbsFolderNames.Count == 1 && response.Data != null && response.Data.Course != null)
                {
                    BreadcrumbsFolderNames.Add(response.Data.Course.Title);
                    CourseName = response.Data.Course.Title;

                }

                IsPageLoading = false;
            }
            else if (response.Status == Status.Error)
            {
                IsPageLoading = false;
                CourseDetailsList = new ObservableCollection<CourseFolderItem>(new List<CourseFolderItem>());
                CourseDetailsListOriginal = new ObservableCollection<CourseFolderItem>(new List<CourseFolderItem>());
                logger.LogError(response.Message, "error while processing course details ");
                await Shell.Current.DisplayAlert("Message", "Error while fetching course details!", "OK");
            }
        
            if (CourseDetailsList != null && CourseDetailsList.Count > 0 && CourseSize == null)
            {
                var courseId = CourseDetailsList.First().Course_id;
                var phoneNumber = await storage.getPhoneNumber();
                ComputeTotalCourseSize(courseId, phoneNumber ?? "Default");
            }

        }
        catch (Exception ex)
        {
            Console.Write(ex.Message);
            logger.LogError(ex, ": error in getting course details");
            await Shell.Current.DisplayAlert("Message", ex.Message, "OK");
        }
    }

    #endregion

    public void ComputeTotalCourseSize(string courseId, string userId)
    {

        var videoSize = DirectoryHelper.GetCourseSizeForThisCourse(courseId, userId);
        var studyMaterialSize = DirectoryHelper.GetStudyMaterialsSizeForThisCourse(courseId, userId);
        var totalBytes = videoSize + studyMaterialSize;
        if (totalBytes > 0)
        {
            if (totalBytes >= 1073741824)
            {
                var sizeInGb = totalBytes / 1073741824.0;
                CourseSize = $"{sizeInGb:F2} GB";
            }
            else if (totalBytes >= 1048576)
            {
                var sizeInMb = totalBytes / 1048576.0;
                CourseSize = $"{sizeInMb:F2} MB";
            }
            else
            {
                var sizeInKb = totalBytes / 1024.0;
                CourseSize = $"{sizeInKb:F2} KB";
            }
        }
        else
        {
            CourseSize = "0 MB";
        }
    }



    /// <summary>
    /// Final URL to download the file
    /// </summary>
    /// <param name="fileId"></param>
    /// <param name="courseId"></param>
    /// <param name="item_type"></param>
    /// <returns></returns>
    public async Task<string> GetDownloadFileLink(string fileId, string courseId, string item_type)
    {
        var response = await service.GetFileDetailsForDownload(new FileDownloadRequestModel()
        {
            course_id = courseId,
            file_name = fileId,
            object_type = "get",
            item_type = item_type
        });
        return response.Data.url;
    }

    /// <summary>
    /// changes download status for UI
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void ProgressChanged(object sender, DownloadProgressChangedEventsArgs e)
    {
        System.Console.WriteLine(e.Percentage);
        if (CurrentDownloadingItemId == null && downloader != null)
        {
            CurrentDownloadingItemId = downloader.GetCurrentDownloadingFileId();
        }
        else if (downloader != null)
        {
            CurrentDownloadSize = e.Bytes;
            //file download status
            ChangeDownloadProgressPercentage(CurrentDownloadingItemId, (e.Percentage));

        }
    }

    public void DownloadedFile(CourseFolderItem item)
    {
        CurrentDownloadingItemId = item.Id;
        MarkDownloading(item);
    }

    public void DownloadedStudyMaterial(CourseFolderItem item, string itemId)
    {
        CurrentDownloadingItemId = itemId;
        MarkDownloading(item);
    }

    /// <summary>
    /// Returns the course folder item which is parent to this pdf file
    /// </summary>
    /// <param name="fileToDownload"></param>
    /// <returns></returns>
    public CourseFolderItem GetStudyMaterialParentItem(DownloadableFile fileToDownload)
    {
        CourseFolderItem? matchingItem = null;
        var courseItems = CourseDetailsList.Where(e => e.Item_type.Contains("STUDY"));
        var fileId = fileToDownload.Id;
        foreach (var item in courseItems)
        {
            for (var i = 0; i < item.Data.Files.Count; i++)
            {
                if (item.Data.Files[i].Id.Equals(fileId))
                {
                    matchingItem = item;
                }
            }
        }
        return matchingItem;
    }

    private string getItemType(string itemType)
    {
        if (itemType.Contains("VIDEO"))
        {
            return "VIDEO";
        }
        if (itemType.Contains("STUDY_MATERIAL"))
        {
            return "STUDY_MATERIAL";
        }
        return "NONE";
    }



    public async Task QueueFileDownload(CourseFolderItem item)
    {
        //change to multi downloader
        downloader = multiDownloader;
        if (CurrentDownloadingItemId != downloader.GetCurrentDownloadingFileId())
        {
            downloader.DownloadProgressChanged += ProgressChanged;
            downloader.DownloadFailed += VideoDownloadFailed;


            var queueStatus = await downloader.QueueChunkedDownload(item.Course_id, item.Id, item.Data.Id, item.Data.Download_thread_count);

            if (queueStatus)
            {
                MarkPartialDownloaded(item.Id);
                DownloadingItemType = item.Item_type;
                downloader.DownloadFile("", item.Course_id, ".zip"); //start downloading
                await db.SaveDownloadedFileInfoAsync(new DownloadedFileModel() { Id = item.Id });
            }
            else
            {
                await Shell.Current.DisplayAlert("Warning", "Download unsuccessful. The video download failed to start. Please contact our support team for assistance", "OK");

                CurrentDownloadingItemId = "";
                downloader.DownloadProgressChanged -= ProgressChanged;
                downloader.DownloadFailed -= VideoDownloadFailed;
                WeakReferenceMessenger.Default.Send(new DownloadCompleteMessage() { message = "cancelled" });
                return;
            }
        }
    }
    private void VideoDownloadFailed(object sender, DownloadFailedEventArgs e)
    {
        try
        {

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Shell.Current.DisplayAlert("Warning", "Download failed, please check your internet connection!", "OK");
            });

            downloader.DownloadFailed -= VideoDownloadFailed;
            downloader.DownloadProgressChanged -= ProgressChanged;
            WeakReferenceMessenger.Default.Send(new DownloadCompleteMessage() { message = "cancelled" });
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message);
        }

    }

    public async Task QueueStudyMaterialDownload(DownloadableFile fileToDownload)
    {
        downloader = singleDownloader;

        var item = GetStudyMaterialParentItem(fileToDownload);

        if (CurrentDownloadingItemId != downloader.GetCurrentDownloadingFileId())
        {
            downloader.DownloadProgressChanged += ProgressChanged;
            downloader.QueueDownload(fileToDownload.Id, [fileToDownload.File_url, .. fileToDownload.Alternate_file_url_list]);
            var fileUrl = fileToDownload.File_url;
            if (fileUrl != null)
            {
                DownloadingItemType = item?.Item_type ?? "";
                downloader.DownloadFile(fileUrl, item?.Course_id ?? "default", ".pdf"); //start downloading
            }
        }
    }

    /// <summary>
    /// Mark downloading/download done to the data loaded from api
    /// </summary>
    public void MarkDownloadComplete()
    {
        var currentDownloadingItemId = downloader.GetCurrentDownloadingFileId();
        if (CourseDetailsList == null) return;
        if (currentDownloadingItemId == null) return;
        for (var i = 0; i < CourseDetailsList.Count; i++)
        {
            if (DownloadingItemType.Contains("STUDY_MATERIAL") && CourseDetailsList[i].Item_type.Contains("STUDY_MATERIAL") && CourseDetailsList[i].Data != null)
            {
                for (int j = 0; j < CourseDetailsList[i].Data.Files.Count; j++)
                {
                    if (CourseDetailsList[i].Data.Files[j].Id.Equals(currentDownloadingItemId))
                    {
                        CourseDetailsList[i].Data.Files[j].IsDownloaded = true;
                    }
                }
            }
            else if (DownloadingItemType.Contains("VIDEO") && CourseDetailsList[i].Item_type.Contains("VIDEO") && CourseDetailsList[i].Data != null)
            {
                if (CourseDetailsList[i].Id == currentDownloadingItemId)
                {
                    CourseDetailsList[i].Item_type = statusFactory.GetDownloadDoneStatus(CourseDetailsList[i].Item_type);
                    CourseDetailsList[i].Is_downloaded = true;
                    CourseDetailsList[i].Is_partial_downloaded = false;
                }
            }
        }
        DownloadPercentage = 0;
        DownloadingStatus = DownloadStatus.None;
        OnPropertyChanged(nameof(CourseDetailsList));
    }

    /// <summary>
    /// Mark downloading state to the data loaded from api
    /// </summary>
    public void MarkDownloading(CourseFolderItem item)
    {
        if (CourseDetailsList == null) return;
        for (var i = 0; i < CourseDetailsList.Count; i++)
        {
            if (CourseDetailsList[i].Id == item.Id)
            {
                CourseDetailsList[i].Item_type = statusFactory.GetDownloadProgressStatus(CourseDetailsList[i].Item_type);
                CourseDetailsList[i].Is_downloaded = false;
                CourseDetailsList[i].Is_partial_downloaded = false;
            }
        }
        OnPropertyChanged(nameof(CourseDetailsList));
    }

    /// <summary>
    /// Mark not downloading/download not done (cancelled) to the data loaded from api
    /// </summary>
    public void MarkNotDownloaded(string itemId)
    {
        if (CourseDetailsList == null) return;
        for (var i = 0; i < CourseDetailsList.Count; i++)
        {
            if (CourseDetailsList[i].Id == itemId)
            {
                CourseDetailsList[i].Item_type = statusFactory.GetNotDownloadedStatus(CourseDetailsList[i].Item_type);
                CourseDetailsList[i].Is_downloaded = false;
                CourseDetailsList[i].Is_partial_downloaded = false;
            }
        }
        OnPropertyChanged(nameof(CourseDetailsList));
    }

    /// <summary>
    /// Mark partially downloaded (cancelled) to the data loaded from api
    /// </summary>
    public void MarkPartialDownloaded(string itemId)
    {
        if (CourseDetailsList == null) return;
        for (var i = 0; i < CourseDetailsList.Count; i++)
        {
            if (CourseDetailsList[i].Id == itemId)
            {
                CourseDetailsList[i].Item_type = statusFactory.GetNotDownloadedStatus(CourseDetailsList[i].Item_type);
                CourseDetailsList[i].Is_downloaded = false;
                CourseDetailsList[i].Is_partial_downloaded = true;
            }
        }
        OnPropertyChanged(nameof(CourseDetailsList));
    }

    /// <summary>
    /// mark not downloaded study material (deleted)
    /// </summary>
    /// <param name="itemId"></param>
    public void MarkStudyMaterialNotDownloaded(string? itemId)
    {
        var fileId = itemId;
        if (CourseDetailsList == null)
            return;

        if (fileId == null)
            return;

        for (var i = 0; i < CourseDetailsList.Count; i++)
        {
            if (CourseDetailsList[i].Data != null && CourseDetailsList[i].Item_type.Contains("STUDY_MATERIAL"))
            {
                for (int j = 0; j < CourseDetailsList[i].Data.Files.Count; j++)
                {
                    if (CourseDetailsList[i].Data.Files[j].Id.Equals(fileId))
                    {
                        CourseDetailsList[i].Data.Files[j].IsDownloaded = false;
                    }
                }
            }
        }
        OnPropertyChanged(nameof(CourseDetailsList));
    }

    /// <summary>
    /// Changes download status of the video in download complete
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="downloadPercentage"></param>
    public async void ChangeDownloadProgressPercentage(string itemId, double downloadPercentage)
    {
        try
        {
            DownloadPercentage = downloadPercentage / 100;
            if (Math.Abs(((downloadPercentage / 100) - 1)) == 0)
            {
                System.Console.WriteLine(downloadPercentage);
                DownloadingStatus = DownloadStatus.Completed;
                WeakReferenceMessenger.Default.Send(new DownloadCompleteMessage() { message = "completed" });

                downloader.DownloadProgressChanged -= ProgressChanged;
                var fileDwonloadedModel = new DownloadedFileModel() { Id = itemId ?? "none" };
                await db.SaveDownloadedFileInfoAsync(fileDwonloadedModel);

                if (DownloadingItemType.Contains("VIDEO"))
                {
                    downloader.DownloadFailed -= VideoDownloadFailed;

                    loggerApiService.VideoPlayerEvents(new VideoLogModel()
                    {
                        Course_id = CurrentProcessingItem.Course_id,
                        Course_item_id = CurrentProcessingItem.Id,
                        Video_id = CurrentProcessingItem.Data.Id,
                        Activity_datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":"),
                        Activity_type = "VIDEO_DOWNLOAD",
                        Download_size = CurrentDownloadSize.ToString()
                    });
                }else if (DownloadingItemType.Contains("STUDY_MATERIAL") && CurrentDownloadingItemId !=null)
                {
                    loggerApiService.StudyMaterialEvents(new StudyMaterialLogModel()
                    {
                        Course_id = CurrentProcessingItem.Course_id,
                        Course_item_id = CurrentProcessingItem.Id,
                        Study_material_file_id = CurrentDownloadingItemId,
                        Study_material_id = CurrentProcessingItem.Data.Id,
                        Activity_datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":"),
                        Activity_type = "SM_DOWNLOAD",
                        Download_size = CurrentDownloadSize.ToString()
                    });
                }
            }
            else
            {
                if (DownloadingStatus != DownloadStatus.Running && DownloadingStatus != DownloadStatus.Paused)
                {
                    DownloadingStatus = DownloadStatus.Running;
                }
            }
            

            OnPropertyChanged(nameof(DownloadPercentage));
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message);
            logger.LogWarning(ex, " :error in percentage change");
        }

    }

    #region SearchByFolderName
    partial void OnUserSearchChanged(string? oldValue, string newValue)
    {
        if (!string.IsNullOrWhiteSpace(newValue))
        {
            var anyMatchFound = false;
            foreach (var item in CourseDetailsListOriginal)
            {
                var isMatch = false;
                if (!string.IsNullOrEmpty(item.Folder_name) && item.Folder_name.ToLower().Contains(newValue.ToLower()))
                {
                    isMatch = true;
                }
                else if (item.Data?.Title != null && item.Data.Title.ToLower().Contains(newValue.ToLower()))
                {
                    isMatch = true;
                }

                if (isMatch)
                {
                    anyMatchFound = true;
                    if (!CourseDetailsList.Contains(item))
                    {
                        CourseDetailsList.Add(item);
                    }
                }
                else if (CourseDetailsList.Contains(item))
                {
                    CourseDetailsList.Remove(item);
                }
            }
            if (!anyMatchFound)
            {
                CourseDetailsList.Clear();
            }
        }
        else
        {
            CourseDetailsList.Clear();
            foreach (var item in CourseDetailsListOriginal)
            {
                CourseDetailsList.Add(item);
            }
        }
    }

    public void AppendCourseFolderId(string FolderID)
    {
        if (!CoursPath.Contains(FolderID))
        {
            CoursPath.Add(FolderID);
            if (CoursPath.Count <= 3)
            {
                PathToCallForDetails = CoursPath.Aggregate("", (acc, path) => acc + path + "/");
            }
            else if (CoursPath.Count > 3)
            {
                PathToCallForDetails = CoursPath[0] + "/" + CoursPath[1] + "/" + CoursPath.Last() + "/";
            }
        }
    }

    public void AppendFolderNameInBreadCrums(string folderName)
    {
        BreadcrumbsFolderNames.Add(folderName);
        BreadcrumbString = BreadcrumbsFolderNames.Aggregate("", (acc, name) => acc + name + "  /  ");
    }

    public void RemoveFolderNameInBreadCrums()
    {
        BreadcrumbsFolderNames.RemoveAt(BreadcrumbsFolderNames.Count - 1);
        BreadcrumbString = BreadcrumbsFolderNames.Aggregate("", (acc, name) => acc + name + "  /  ");
    }

    public void RemoveCourseFolderId(string FolderID)
    {
        if (CoursPath.Contains(FolderID))
        {
            CoursPath.Remove(FolderID);
            if (CoursPath.Count <= 3)
            {
                PathToCallForDetails = CoursPath.Aggregate("", (acc, path) => acc + path + "/");
            }
            else if (CoursPath.Count > 3)
            {
                PathToCallForDetails = CoursPath[0] + "/" + CoursPath[1] + "/" + CoursPath.Last() + "/";
            }
        }
    }
    #endregion


    #region Live Class Specific
    public async void getCourseSpecificLiveClasses(string courseId)
    {
        var response = await liveClassApiService.GetLiveClassesList(courseId);
        if (response.Status == Status.Success && response.Data != null)
        {
            LiveClassFolderItems = response.Data;
        }
        else
        {
            if (!response.Message.ShouldMaskError())
            {
                await Shell.Current.DisplayAlert("Warning", response.Message, "OK");
            }
        }
    }
    #endregion

    public async Task<bool> DeleteDownloadedStudyMaterial(string studyMaterialId)
    {
        try
        {

            var courseId = CourseDetailsList.First().Course_id;

            var currentOpenStudymterial = await storage.getCurrentOpenStudyMaterialId();
            var isStudyMaterialOpen = await PlayerLauncher.IsStudyMaterialOpen();


            if (isStudyMaterialOpen && (currentOpenStudymterial?.Equals(studyMaterialId) ?? false))
            {
                await Shell.Current.DisplayAlert("Warning", "Please close the Study Material before deleting any Study Material", "Ok");
                return false;
            }
            MarkStudyMaterialNotDownloaded(studyMaterialId);
            downloader.Dispose();

            var phoneNumber = await storage.getPhoneNumber();
            var deletionDbStatus = await db.DeleteDownloadedFileInfoAsync(studyMaterialId, phoneNumber);
            var deletionDirectoryStatus = await platformStorage.DeleteStudyMaterial(studyMaterialId, courseId);
            return deletionDbStatus && deletionDirectoryStatus;
        }
        catch (Exception ex)
        {
            Console.Write(ex.Message);
            logger.LogError(ex, ": error in deleting study material");
            return false;
        }
    }

    public async Task<bool> DeleteDownloadedFile(string itemId)
    {
        try
        {
            var courseId = CourseDetailsList.First().Course_id;

            var currentOpenVideoItem = await storage.getCurrentPlayingVideoId();
            var isPlayerAlreadyRunning = PlayerLauncher.IsPlayerRunning();
            if (isPlayerAlreadyRunning && (currentOpenVideoItem?.Equals(itemId) ?? false))
            {
                await Shell.Current.DisplayAlert("Warning", "Please close the video player before deleting any video", "Ok");
                return false;
            }
            MarkNotDownloaded(itemId);
            downloader.Dispose();

            var phoneNumber = await storage.getPhoneNumber();
            var deletionStatus = await platformStorage.DeleteThisFile(itemId, courseId) && await db.DeleteDownloadedFileInfoAsync(itemId, phoneNumber);
            await platformStorage.DeleteExtactedFiles(itemId, courseId);
            loggerApiService.VideoPlayerEvents(new VideoLogModel()
            {
                Course_id = CurrentProcessingItem.Course_id,
                Course_item_id = CurrentProcessingItem.Id,
                Video_id = CurrentProcessingItem.Data.Id,
                Activity_datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":"),
                Activity_type = "VIDEO_DELETE"
            });
            return deletionStatus;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            logger.LogError(ex, ": error in deleting video");
            return false;
        }
    }

    public async Task<bool> CancelDownload(string itemId)
    {
        try
        {
            var courseId = CourseDetailsList.First().Course_id;
            downloader.Cancel();
            downloader.Dispose();
            var deletionStatus = await platformStorage.DeleteThisFile(itemId, courseId);
            DownloadingStatus = DownloadStatus.None;
            DownloadPercentage = 0;
            downloader.DownloadProgressChanged -= ProgressChanged;
            if (DownloadingItemType.Contains("VIDEO"))
            {
                downloader.DownloadFailed -= VideoDownloadFailed;
                MarkPartialDownloaded(itemId);
                loggerApiService.VideoPlayerEvents(new VideoLogModel()
                {
                    Course_id = CurrentProcessingItem.Course_id,
                    Course_item_id = CurrentProcessingItem.Id,
                    Video_id = CurrentProcessingItem.Data.Id,
                    Activity_datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":"),
                    Activity_type = "VIDEO_DOWNLOAD_CANCEL",
                    Download_size = CurrentDownloadSize.ToString()
                });
            }
            if (DownloadingItemType.Contains("STUDY_MATERIAL"))
            {
                MarkNotDownloaded(itemId);
            }
            return deletionStatus;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            logger.LogError(ex, ": error in cancelling download");
            return false;
        }
    }


    public async void sendOpenPdf(string materialId)
    {
        try
        {
            loggerApiService.StudyMaterialEvents(new StudyMaterialLogModel()
            {
                Course_id = CurrentProcessingItem.Course_id,
                Course_item_id = CurrentProcessingItemId,
                Activity_datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":"),
                Activity_type = "SM_OPEN",
                Study_material_file_id = materialId,
                Study_material_id = CurrentProcessingItem.Data.Id
            });
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            logger.LogError(ex, ": error in sending pdf open data");
        }
    }

    private async Task<List<CourseFolderItem>> ProcessListForDownloadedFiles(List<CourseFolderItem> courseFolderItems, bool MarkDeleted)
    {
        if(courseFolderItems == null) return new List<CourseFolderItem>();
        if (courseFolderItems.Count == 0) return new List<CourseFolderItem>();

        var fileList = await db.DownloadedFilesListAsync();
        if (fileList != null && fileList.Count > 0 && courseFolderItems != null && courseFolderItems.Count > 0)
        {

            var courseId = courseFolderItems.First().Course_id??"default";
            var idListOfFilesAlreadyDownloaded = fileList.Select((ele) => { return ele?.Id; }).ToList();
            var idListOfFileInThisFolder = courseFolderItems.Select((ele) => { return ele.Id; }).ToList();
            var studyMaterialsFiles = courseFolderItems.Where((ele) => ele.Item_type.Contains("STUDY"))
                .ToList()
                .SelectMany(ele => ele.Data.Files)
                .ToList()
                .Select(ele => ele.Id)
                .ToList();
            var downloadedStudyMaterialFiles = idListOfFilesAlreadyDownloaded
                .Intersect(studyMaterialsFiles)
                .ToList();

            var donwloadedFileIdsForThisScreen = idListOfFilesAlreadyDownloaded
                .Intersect(idListOfFileInThisFolder ?? new List<string>())
                .Select(fileId => fileId);
            var selectedFils = await Task.WhenAll(courseFolderItems.Select(async item =>
            {

                if (donwloadedFileIdsForThisScreen.Contains(item.Id) && await platformStorage.DoThisVideoFileExist(item.Id, courseId??"default", ".zip", item.Data?.Total_chunks_count??0))
                {
                    item.Is_downloaded = !MarkDeleted;
                }
                if (donwloadedFileIdsForThisScreen.Contains(item.Id) && await platformStorage.DoThisVideoPendingFileExist(item.Id, courseId??"default", ".zip", item.Data?.Total_chunks_count??0 ))
                {
                    item.Is_partial_downloaded = true;
                }
                if (item.Item_type.Contains("STUDY"))
                {
                    for (int i = 0; i < item.Data?.Files.Count; i++)
                    {
                        if (downloadedStudyMaterialFiles.Contains(item.Data.Files[i].Id) && await platformStorage.DoThisStudyMaterialFileExist(item.Data.Files[i].Id, courseId ?? "default"))
                        {
                            item.Data.Files[i].IsDownloaded = !MarkDeleted;
                        }
                    }
                }
                return item;
            }));

            return selectedFils.ToList();
        }
        return courseFolderItems ?? new List<CourseFolderItem>();
    }

    #region Downloading-Pausing Related Funcitons

    public void PauseDownload()
    {
        if(DownloadingStatus == DownloadStatus.Running)
        {
            DownloadingStatus = DownloadStatus.Paused;
            downloader.PauseCurrentDownload();
        }
    }

    public void ResumeDownload()
    {
        if (DownloadingStatus == DownloadStatus.Paused)
        {
            DownloadingStatus = DownloadStatus.Running;
            downloader.ResumeCurrentDownload();
        }
    }

    public void TogglePausePlay(string itemId, bool isDownloadPaused)
    {
        if (CourseDetailsList == null) return;
        for (var i = 0; i < CourseDetailsList.Count; i++)
        {
            if (CourseDetailsList[i].Id == itemId && CourseDetailsList.Count > i)
            {
                CourseDetailsList[i].Is_download_paused = isDownloadPaused;
            }
            else
            {
                // Only one item downloads at a time, so no other item is paused.
                CourseDetailsList[i].Is_download_paused = false;

            }
        }
        OnPropertyChanged(nameof(CourseDetailsList));
    }
    #endregion


    [RelayCommand]
    public void OnBreadcrumbClick(string folderId)
    {
        try
        {
            if (CoursPath.Contains(folderId))
            {
                var indexOfFolderId = CoursPath.IndexOf(folderId);
                for (int i = CoursPath.Count - 1; i > indexOfFolderId; i--)
                {
                    CoursPath.RemoveAt(i);
                }
                OnPropertyChanged(nameof(CoursPath));

                if (CoursPath.Count <= 3)
                {
                    PathToCallForDetails = CoursPath.Aggregate("", (acc, path) => acc + path + "/");
                }
                else if (CoursPath.Count > 3)
                {
                    PathToCallForDetails = CoursPath[0] + "/" + CoursPath[1] + "/" + CoursPath.Last() + "/";
                }

                GetCourseDetails();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            logger.LogWarning(e, "error in breadcrumb click");
        }

    }

    #region Logging
    public void SendFolderEvent(FolderLogModel model)
    {
        loggerApiService.FolderEvent(new FolderLogModel()
        {
            Course_id = model.Course_id,
            Activity_datetime = model.Activity_datetime,
            Activity_type = model.Activity_type,
            Course_item_id = model.Course_item_id,
        });
    }

    public async Task sendErrorEvents(string error, string data, string description)
    {
        await loggerApiService.RecordError(new RecordErrorModel()
        {
            Mobile = UserPersonalInfo?.mobile??"",
            Description = description,
            Error = error,
            Data = data,
        });


    }

    #endregion
    #region Course Exipry

    public async Task<bool> FetchUserInfo()
    {
        var data = await authService.GetPersonalInfo();
        var userInfo = data.Data;
        bool wasSaveSuccessfull = false;
        if (userInfo != null && db != null && data.Status == Status.Success && userInfo?.personal_info != null && userInfo?.personal_info.mobile != null && userInfo?.personal_info.ck != null)
        {

            storage.storePhoneNumber(userInfo.personal_info.mobile);
            storage.storeck(userInfo.personal_info.ck);
            UserPersonalInfo = userInfo.personal_info;
            wasSaveSuccessfull = await db.SavePersonalInfoAsync(userInfo);
        }
        return wasSaveSuccessfull;
    }

    public async Task<bool> GetCourseExpiry(string videoId)
    {
        try
        {
            var response = await service.GetCourseExpiryDetails(videoId);
            if (response.Status == Status.Success)
            {
                CourseItemExtensionStatus = response.Data;
                return true;
            }
            else
            {
                await Shell.Current.DisplayAlert("Warning", response?.Message ?? "Unexpected error", "OK");
                return false;
            }
        }
        catch (Exception e)
        {
            logger.LogError("GetCourseExpiry", e);
            return false;
        }
    }

    public async Task GetMainstestPracticeDetails(string courseId)
    {
        try
        {
            var response = await service.GetMainsTestPracticeDetail(courseId);
            if(response.Status == Status.Success && response.Data != null)
            {
                SelectedCourseForMainsPractice = new SubjectList()
                {
                    Id = "None",
                    Name = "--Select The Subject--"
                };
                response.Data.Course.Subject_list.Insert(0, SelectedCourseForMainsPractice);
                PracticeModel = response.Data;
            }
        }
        catch (Exception)
        {
            
        }
    }

    public async Task<bool> RequestExtensionForExpiredCourseItem(string videoId, string reason)
    {
        try
        {
            IsExtenstionRequestLoading = Status.Loading.ToString();
            var response = await service.RequestExtendCourseItem(videoId, new RequestExtentionReason() { reason = reason });
            if (response.Status == Status.Success)
            {
                IsExtenstionRequestLoading = Status.Success.ToString();
                return true;
            }
            else
            {
                IsExtenstionRequestLoading = Status.Success.ToString();
                await Shell.Current.DisplayAlert("Warning", response?.Message ?? "Unexpected error", "OK");
                return false;
            }
        }
        catch (Exception e)
        {
            IsExtenstionRequestLoading = Status.Success.ToString();
            logger.LogError("GetCourseExpiry", e);
            return false;
        }
    }
    #endregion

    #region Mains Practice Related functions

    /// <summary>
    /// Deletes the uploaded file if it was succesfully uploaded
    /// </summary>
    /// <returns></returns>
    public async Task DeleteUploadedMainsPracticeFile()
    {
        try
        {
            var response = await service.DeleteUploadedMainsPracticeFile(new DeleteFileModel() { File_id = MainsPracticeUploadedFileResponse.File_id });
            if (response.Status == Status.Success && response.Data != null)
            {
                //sets final status to success
                MainsPracticeFileUploadStatus = FileUploadStatus.Success.ToString();
                MainsPracticeUploadedFileResponse.File_id = "";
                MainsPracticeUploadedFileResponse.FileSize = 0;
                MainsPracticeUploadedFileResponse.File_url = string.Empty;
                MainsPracticeUploadedFileResponse.FileName = string.Empty;
                MainsPracticeFileUploadStatus = FileUploadStatus.None.ToString();
            }
        }
        catch (Exception)
        {
            MainsPracticeFileUploadStatus = FileUploadStatus.Failed.ToString();
        }
    }


    /// <summary>
    /// Uploads file to the api used in the "upload" button in AttemptMains page swift (directly from file picker)
    /// </summary>
    /// <returns></returns>
    public async Task UploadMainsPracticeFile(string filePath)
    {
        var fileInfo = new FileInfo(filePath);
        MainsPracticeUploadedFileResponse = new UploadMainsPracticeResponse() { FileName = fileInfo.Name, FileSize = fileInfo.Length, File_id = string.Empty, File_url = string.Empty };
        MainsPracticeFileUploadStatus = FileUploadStatus.Uploading.ToString();
        try
        {
            var response = await service.UploadMainsPracticeFile(filePath);
            if (response.Status == Status.Success && response.Data != null)
            {
                MainsPracticeFileUploadStatus = FileUploadStatus.Success.ToString();
                response.Data.FileName = fileInfo.Name;
                response.Data.FileSize = fileInfo.Length;
                MainsPracticeUploadedFileResponse = response.Data;
            }
            else
            {
                MainsPracticeFileUploadStatus = FileUploadStatus.Failed.ToString();
            }
        }
        catch (Exception)
        {
            MainsPracticeFileUploadStatus = FileUploadStatus.Failed.ToString();
        }
    }


    public async Task<Resource<GenericSuccessResponse>> SubmitMainsTestPracticeCopy(int noOfQuestions)
    {
        try
        {
            var form = new SubmitMainsPracticeForm()
            {
                File_id = MainsPracticeUploadedFileResponse.File_id,
                Subject_id = SelectedCourseForMainsPractice.Id,
                No_of_questions = noOfQuestions.ToString()
            };
            MainsFormSubmissionStatus = FormSubmissionStatus.Uploading.ToString();
            var response = await service.SubmitMainsTestPracticeForm(form, CourseDetail.Id);
            if (response.Status == Status.Success && response.Data != null)
            {
                MainsPracticeFileUploadStatus = FileUploadStatus.Success.ToString();
                MainsPracticeUploadedFileResponse.File_id = string.Empty;
                MainsPracticeUploadedFileResponse.FileSize = 0;
                MainsPracticeUploadedFileResponse.FileName = string.Empty;
                MainsPracticeUploadedFileResponse.File_url = string.Empty;
                MainsFormSubmissionStatus = FormSubmissionStatus.Success.ToString();
                return response;
            }
            else
            {
                MainsFormSubmissionStatus = FormSubmissionStatus.Failed.ToString();
                return response;
            }
        }
        catch (Exception e)
        {
            logger.LogError(e,e.Message);
            MainsFormSubmissionStatus = FormSubmissionStatus.Failed.ToString();
            return Resource<GenericSuccessResponse>.Error(null,e.Message);
        }
    }

    



    #endregion


}
