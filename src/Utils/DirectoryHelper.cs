using System;
using System.IO;
using LantaVia.Constants;
using LantaVia.Storage;
using LantaVia.Storage.Db;
using LantaVia.Factory;
using Microsoft.Extensions.DependencyInjection;
#pragma warning disable
#if WINDOWS
using Windows.Media;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using System.IO;
using Windows.System;
using WinRT.Interop;
using Microsoft.UI.Windowing;
using Microsoft.Graphics.Canvas;
using System;
using System.IO;
using Windows.Media;
using Windows.Storage;
using Windows.Storage.Streams;
using WinRT.Interop;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.UI.Input.Preview.Injection;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.UI.ViewManagement;
using System.IO.Compression;
using Windows.Media.Editing;
using Windows.Media.Transcoding;
using Windows.Media.MediaProperties;
using Windows.UI.Core;
using Windows.Foundation;
using Windows.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Dispatching;
using Windows.UI.WindowManagement;
using System.Collections.Concurrent;

using Microsoft.Maui.Storage;
using Microsoft.UI.Xaml;
using System;
using WinRT.Interop;


using LantaVia.Storage;
#endif

namespace LantaVia.Utils;

public static class DirectoryHelper
{
    public static long GetDirectorySize(string folderPath)
    {
        long totalSize = 0;
        var dirInfo = new DirectoryInfo(folderPath);

        try
        {
            foreach (var file in dirInfo.EnumerateFiles())
            {
                totalSize += file.Length;
            }

            foreach (var subDir in dirInfo.EnumerateDirectories())
            {
                totalSize += GetDirectorySize(subDir.FullName);
            }
        }
        catch (UnauthorizedAccessException)
        {
            return 0;
        }
        catch (DirectoryNotFoundException)
        {
            return 0;
        }

        return totalSize;
    }
    public static long GetStudyMaterialsSizeForThisCourse(string courseId, string userId)
    {
        var pathStudyMaterial = Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, userId, courseId);

        var pathStudyMaterialProcessed = Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, userId, courseId);

        var pathStudyMaterialSize = GetDirectorySize(pathStudyMaterial);
        var pathStudyMaterialProcessedSize = GetDirectorySize(pathStudyMaterialProcessed);

        return (pathStudyMaterialSize + pathStudyMaterialProcessedSize);
    }
    public static long GetCourseSizeForThisCourse(string courseId, string userId)
    {
        var pathCourse = Path.Combine(PlatformStorage.BASE_PATH, userId, courseId);

        var pathExtractedCourse = Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, userId, courseId);

        var courseSize = GetDirectorySize(pathCourse);
        var pathExtractedCourseSize = GetDirectorySize(pathExtractedCourse);

        return (courseSize + pathExtractedCourseSize);
    }
}
