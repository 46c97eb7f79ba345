/*
 * Scans a user's storage folders into in-memory indexes keyed by course folder name. Downloaded
 * PDFs, processed PDFs and video zips are indexed as lists of file names. Extracted videos get a
 * flag per video folder telling whether it holds any file. StartIndex runs the four scans one
 * after another and replaces the static indexes, so every instance shares the latest result.
 * Course folders are walked in parallel into concurrent dictionaries, which are then copied into
 * plain dictionaries for the caller.
 */
using System.Collections.Concurrent;

namespace LantaVia.Storage;

public class DownloadIndexer : IDownloadIndexer
{
    public DownloadIndexer()
    {
    }
    /// <summary>
    /// Static, so the indexes and the indexing flag are shared by all DownloadIndexer instances;
    /// each StartIndex call swaps in a whole new dictionary rather than editing the old one.
    /// </summary>
    private static Dictionary<string, List<string>> downloadedPdfIndex = new ();
    private static Dictionary<string, List<string>> downloadedProcessedPdfIndex = new ();
    private static Dictionary<string, List<string>> downloadedVideoZipIndex = new ();
    private static Dictionary<string, Dictionary<string, bool>> extractedVideoZipIndex = new ();
    private static bool indexing = false;
    public Dictionary<string, List<string>> IndexDownloadedFiles(string baseDirPath)
    {
        var temp = new ConcurrentDictionary<string,List<string>>();
        // A user with no folder here yet has nothing downloaded.
        if (!Directory.Exists(baseDirPath)) return new();

        // Only direct subfolders count as courses, so files lying straight in baseDirPath are not
        // indexed. For base/c1 holding a.zip and b.zip, the result is {"c1": [a.zip, b.zip]}.
        Parallel.ForEach(Directory.EnumerateDirectories(baseDirPath),(courseFolder) => {

            string courseId = Path.GetFileName(courseFolder);
            List<string> files = new();
            try
            {
                var fileList = Directory.EnumerateFiles(courseFolder)
                                        .Select(Path.GetFileName)
                                        .ToList();
                foreach (var file in fileList)
                {
                    if (file != null)
                    {
                        files.Add(file);
                    }
                }
            }
            catch (Exception ex)
            {
                // A course folder that cannot be read still gets an entry, with an empty list.
                Console.WriteLine($"Error accessing folder '{courseFolder}': {ex.Message}");
                // Continue to the next folder if there's an error accessing this one
                files = new List<string>();
            }

            // Folder names within one directory are distinct, so each parallel iteration writes
            // its own key.
            temp[courseId] = files;
            
        });
        return new Dictionary<string, List<string>>(temp);
    }

    public Dictionary<string, Dictionary<string, bool>> IndexProcessedVideos(string baseDirPath)
    {
        var temp = new ConcurrentDictionary<string, Dictionary<string, bool>>();
        if (!Directory.Exists(baseDirPath)) return new();

        // For base/c1 with folder v1 holding files and an empty folder v2, the result is {"c1":
        // {"v1": true, "v2": false}}. Nothing is caught here, so a read failure surfaces from
        // Parallel.ForEach as an AggregateException.
        Parallel.ForEach(Directory.EnumerateDirectories(baseDirPath), (courseFolder) => {
            string courseId = Path.GetFileName(courseFolder);
            ConcurrentDictionary<string, bool> videoFolders = new ();
            Parallel.ForEach(Directory.EnumerateDirectories(courseFolder),(videoFolder) => {
                string folderName = Path.GetFileName(videoFolder);
                var doesFileExist = Directory.EnumerateFiles(videoFolder).Any();
                videoFolders[folderName] = doesFileExist;
            });
            temp[courseId] = new Dictionary<string, bool>(videoFolders);
        });
        return new Dictionary<string, Dictionary<string, bool>>(temp);
    }

    public bool IsIndexing()
    {
        return indexing;
    }

    /// <summary>
    /// The flag is set for the whole rebuild so callers of IsIndexing can see it is running; a
    /// folder not made yet gives an empty index.
    /// </summary>
    public void StartIndex(string userIdentifier)
    {
        indexing = true;
        downloadedPdfIndex = IndexDownloadedFiles(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, userIdentifier));
        downloadedVideoZipIndex = IndexDownloadedFiles(Path.Combine(PlatformStorage.BASE_PATH,userIdentifier));
        downloadedProcessedPdfIndex = IndexDownloadedFiles(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, userIdentifier));
        extractedVideoZipIndex = IndexProcessedVideos(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, userIdentifier));
        indexing = false;
    }
}
