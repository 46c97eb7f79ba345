/*
 * Extracts a downloaded zip into a per-phone, per-course folder, returning true or false and
 * logging instead of throwing on failure.
 */
using System.IO.Compression;
using Microsoft.Extensions.Logging;

namespace LantaVia.Utils;

public interface IFileExtractor<T>
{
    Task<T> ExtractFile(string zipPath, string courseId, ILogger logger);
}

/// <summary>
/// Unpacks a downloaded lesson, AppData/LorveRix/{phone}/{course}/{id}.zip, into
/// AppData/LorveRixExtracted/{phone}/{course}/{id}, where the player launcher looks for it.
/// </summary>
public class ZipStreamExtractor : IFileExtractor<bool>
{
    public async Task<bool> ExtractFile(string zipPath, string courseId, ILogger logger)
    {
        try
        {
            var courseFolder = Path.GetDirectoryName(zipPath)!;
            // The phone segment is two folders above the zip: for .../LorveRix/P/C/V.zip,
            // courseFolder is .../C and phone is P; the course folder name comes from courseId
            // instead.
            var phone = Path.GetFileName(Path.GetDirectoryName(courseFolder))!;
            var target = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRixExtracted", phone, courseId,
                Path.GetFileNameWithoutExtension(zipPath));
            Directory.CreateDirectory(target);
            // Runs the blocking extraction off the calling thread; overwriteFiles lets a repeat
            // extraction replace earlier files.
            await Task.Run(() => ZipFile.ExtractToDirectory(zipPath, target, overwriteFiles: true));
            return true;
        }
        catch (Exception e)
        {
            logger.LogError(e, "extracting {ZipPath} failed", zipPath);
            return false;
        }
    }
}
