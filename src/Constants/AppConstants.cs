namespace LantaVia.Constants;

public static class AppConstants
{
    public const string CLIENT_NAME = "LantaVia";

    /// <summary>When true the window and shell titles read "{CLIENT_NAME} Courses".</summary>
    public const bool HAVE_COURSES_IN_NAME = true;

    public const string COURSE_ROUTE = "//Course";

    /// <summary>Process names of the companion programs: Player/, PdfViewer/ and LiveClasses/ hold NAME.exe.</summary>
    public const string PLAYER_NAME = "LantaViaPlayer";
    public const string VIEWER_NAME = "LantaViaViewer";
    public const string LIVE_CLASS_NAME = "LantaViaLive";

    /// <summary>Separates the fields of the line sent to the live-class program.</summary>
    public const string DIVIDER = "|#|#|";

    /// <summary>The mains_test_integration_type of tests hosted on this platform's own web portal.</summary>
    public const string INEGRATION_TYPE_ON_LORVERIX = "LORVERIX";
}
