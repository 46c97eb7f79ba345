/*
 * Backs a courses page by loading the course and live-class lists from the course API, keeping
 * unfiltered copies of both, and narrowing the displayed lists in place as the search text
 * changes. GetCoursesList sets PageLoadingStatus to the name of a Status value, and it fills the
 * unfiltered copies that the search filter compares against. Commands open a course page or join a
 * live class using the stored token and cached user info. Anomaly reports go to the user-log API.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Extenstions;
using LantaVia.Storage;
using LantaVia.Utils;
using LantaVia.ViewModels.FunctionalityInterfaces;
using Microsoft.Extensions.Logging;

namespace LantaVia.ViewModels;

public partial class CourseViewModel : ObservableObject, IAnomalyReporter
{
    // FIELDS
    private readonly CourseApiService _apicall;
    private readonly UserLogApiService _loggerCall;
    private readonly LoginAndAuthService _loginService;
    private readonly ISmallDataStorage _storage;
    private readonly IUserInfoContainer _infoContainer;
    /// <summary>
    /// _serverLogger and _uniqueIdHelper are used only when building a LiveClassLauncher to join a
    /// live class.
    /// </summary>
    private readonly ServerLogger _serverLogger;
    private readonly UniqueIdHelper _uniqueIdHelper;
    private readonly ILogger<CourseViewModel> _logger;

    // LOGICAL ORDER
    [ObservableProperty] 
    public CoursesList courseListItems;
    [ObservableProperty] 
    public List<LiveClass> liveClassListItems;
    /// <summary>
    /// LiveClassOriginalList and CourseListOriginal hold the full, unfiltered results of the last
    /// load, and every search is matched against them.
    /// </summary>
    [ObservableProperty] 
    public ObservableCollection<LiveClass> liveClassOriginalList;

    
    // UI ORDER
    [ObservableProperty] 
    public ObservableCollection<CoursesModel> courseListOriginal;
    
    // PAGE STATUS
    [ObservableProperty]
    public string pageLoadingStatus;

    // FILTER SEARCH
    [ObservableProperty] 
    public string courseSearch;
    
    
    /// <summary>
    /// The constructor assigns backing fields rather than the generated properties, so no change
    /// notifications fire before a view binds.
    /// </summary>
    public CourseViewModel(CourseApiService service, UserLogApiService loggerService,
        LoginAndAuthService loginService, ISmallDataStorage storage, IUserInfoContainer infoContainer,
        ServerLogger serverLogger, UniqueIdHelper uniqueIdHelper, ILogger<CourseViewModel> logger)
    {
        _apicall = service;
        _loggerCall = loggerService;
        _loginService = loginService;
        _storage = storage;
        _infoContainer = infoContainer;
        _serverLogger = serverLogger;
        _uniqueIdHelper = uniqueIdHelper;
        _logger = logger;
        courseListItems = new CoursesList();
        liveClassListItems = [];
        liveClassOriginalList = [];
        courseListOriginal = [];
        pageLoadingStatus = Status.Loading.ToString();
        courseSearch = "";
    }

    /// <summary>Opens a course tile's course page.</summary>
    [RelayCommand]
    public async Task OpenCourseFromCourseTab(CoursesModel course)
    {
        // A null course or a course without an Id does nothing.
        if (course?.Id == null)
            return;
        // Clearing the search first, when it is not already empty, restores the full lists, so the
        // page is unfiltered when the user comes back.
        CourseSearch = "";
        // The Id is passed under the "ItemId" query key, and the navigation is not animated.
        await Shell.Current.GoToAsync("CourseDetails", false, new Dictionary<string, object> { { "ItemId", course.Id } });
    }

    /// <summary>Joins a live class from its home tile, as the live classes page does.</summary>
    [RelayCommand]
    public async Task OpenLiveClassFromHome(LiveClass liveClass)
    {
        var token = await _storage.GetToken();
        var personalInfo = _infoContainer.getUserInfo()?.personal_info;
        // If the class Id, the token or the personal info is missing, the method returns without
        // telling the user.
        if (liveClass?.Id == null || token == null || personalInfo == null)
            return;
        var launcher = new LiveClassLauncher(_serverLogger, _logger, _storage, _uniqueIdHelper);
        // The display name falls back to the sid as text, then to an empty string.
        await launcher.LaunchLiveClass(liveClass.Id, token, "YOUR_APP_ID", personalInfo.id ?? "", personalInfo.mobile ?? "",
            personalInfo.name ?? personalInfo.sid?.ToString() ?? "");
    }

    /// <summary>
    /// Any exception from fetching personal info is caught and discarded, so callers never see a
    /// failure here.
    /// </summary>
    public async Task GetUserInfo()
    {
        try
        {
            await _loginService.GetPersonalInfo();
        }
        catch (Exception)
        {
        }
    }

    public async Task GetCoursesList()
    {
        try
        {
            PageLoadingStatus = Status.Loading.ToString();

            var res = await _apicall.GetCoursesList();


            if (res.Status == Status.Success && res.Data != null)
            {
                // The current course list is refilled in place, and then the whole CourseListItems
                // object is replaced by the response data.
                if ((CourseListItems != null) && (CourseListItems.Course_list != null))
                {
                    CourseListItems.Course_list.Clear();
                    res?.Data.Course_list.ToList().ForEach(course => CourseListItems.Course_list.Add(course));
                }

                if (res != null)
                {
                    CourseListItems = res?.Data ?? new CoursesList();
                    
                    // Building new ObservableCollections copies the items, so later in-place
                    // filtering of CourseListItems leaves these unfiltered lists unchanged.
                    CourseListOriginal = new(res?.Data.Course_list ?? []);
                    LiveClassOriginalList = new(res?.Data.Live_class_list ?? []);
                }

                PageLoadingStatus = Status.Success.ToString();
                
                // notify list update
                OnPropertyChanged(nameof(CourseListItems));
                // nameof of a member access gives only the last name, so these lines raise
                // "Course_list" and "Live_class_list" notifications on this view model.
                OnPropertyChanged(nameof(CourseListItems.Course_list));
                OnPropertyChanged(nameof(CourseListItems.Live_class_list));
                
                OnPropertyChanged(nameof(LiveClassOriginalList));
            }
            else
            {
                // Masked messages show no alert, but the page status still becomes Error, as it
                // does for a success without data.
                if (!res.Message.ShouldMaskError())
                {
                    await Shell.Current.DisplayAlert("Error", res.Message, "OK");
                }
                PageLoadingStatus = Status.Error.ToString();
            }
        }
        catch (Exception e)
        {
            // The status is set to Error before the alert is awaited, so the page shows the error
            // state while the dialog is open.
            PageLoadingStatus = Status.Error.ToString();
            await Shell.Current.DisplayAlert("Error", e.Message, "OK");
        }
    }   
    
    #region CUSTOMER FILTERS DESIGN
    /// <summary>
    /// This appends straight to the displayed course list without checking it against the search
    /// text.
    /// </summary>
    private void AddCourseFilteringLogic(CoursesModel course)
    {
        CourseListItems.Course_list.Add(course);
    }
    #endregion


     #region Additional client logic/Filters
    
    // FILTERS Logic for Complaince Safe app

    /// <summary>
    /// find matches - containing same text logic
    /// </summary>
    partial void OnCourseSearchChanged(string oldValue, string newValue)
    {
        // A null, empty or whitespace-only search goes to the restore branch below.
        if (!string.IsNullOrWhiteSpace(newValue))
        {
            bool hasMatchInCourses = false;
            bool hasMatchInLiveClasses = false;

            // for Vertical Layout - 1
            foreach (var course in CourseListOriginal)
            {
                // The match is a case-insensitive substring test, so "bio" matches "Biology".
                // Matching items that are missing are appended at the end rather than put back in
                // their original place.
                bool matches = !string.IsNullOrEmpty(course.Title) && course.Title.ToLower().Contains(newValue.ToLower());
                if (matches)
                {
                    hasMatchInCourses = true;

                    /* Filtering for 'CourseListItems.Course_list' (HORIZONTAL LAYOUT) */
                    if (!CourseListItems.Course_list.Contains(course))
                    {
                        CourseListItems.Course_list.Add(course);
                    }
                }
                else if (CourseListItems.Course_list.Contains(course))
                {
                    // Removing only the items that no longer match leaves the matches already
                    // shown where they are.
                    CourseListItems.Course_list.Remove(course);
                }
            }


            // for Vertical Layout - 1
            foreach (var liveClass in LiveClassOriginalList)
            {
                // Live classes use the same case-insensitive substring rule as courses.
                bool matches = !string.IsNullOrEmpty(liveClass.Title) && liveClass.Title.ToLower().Contains(newValue.ToLower());
                if (matches)
                {
                    hasMatchInLiveClasses = true;
                    

                    /* Filtering for 'CourseListItems.Live_class_list' (HORIZONTAL LAYOUT) */
                    if (!CourseListItems.Live_class_list.Contains(liveClass))
                    {
                        CourseListItems.Live_class_list.Add(liveClass);
                    }
                }
                else if (CourseListItems.Live_class_list.Contains(liveClass))
                {
                    CourseListItems.Live_class_list.Remove(liveClass);
                }
            }

            // hide header if no items in vertical layout
            if (!hasMatchInCourses && CourseListItems.Course_list != null)
            {
                // When nothing in a section matches, that displayed list is emptied.
                CourseListItems.Course_list?.Clear();
            }
            if (!hasMatchInLiveClasses && CourseListItems.Live_class_list != null)
            {
                CourseListItems.Live_class_list?.Clear();
            }
        }
        else
        {
            // Reset text to fallback pattern
            foreach (var course in CourseListOriginal)
            {
                // for Vertical Layout - 1
                if (!CourseListItems.Course_list.Contains(course))
                {
                    CourseListItems.Course_list.Add(course);
                }
            }
            // The loop walks backwards, so RemoveAt does not shift the positions of items still to
            // be checked. Any item that is not in the unfiltered list is dropped.
            for (int i = CourseListItems.Course_list.Count - 1; i >= 0; i--)
            {
                if (!CourseListOriginal.Contains(CourseListItems.Course_list[i]))
                {
                    CourseListItems.Course_list.RemoveAt(i);
                }
            }

            // The live-class list is restored the same way: missing originals are appended, then
            // items that are not in the original list are removed.
            foreach (var item in LiveClassOriginalList)
            {
                if (!CourseListItems.Live_class_list.Contains(item))
                {
                    CourseListItems.Live_class_list.Add(item);
                }
            }
            for (int i = CourseListItems.Live_class_list.Count - 1; i >= 0; i--)
            {
                if (!LiveClassOriginalList.Contains(CourseListItems.Live_class_list[i]))
                {
                    CourseListItems.Live_class_list.RemoveAt(i);
                }
            }
        }
    }
    #endregion



    public void Report(AnomalyRequest data)
    {
        // Implements IAnomalyReporter by passing the request to the user-log API service
        // unchanged.
        _loggerCall.AnomalyReporter(data);
    }
}
