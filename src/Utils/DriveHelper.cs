/*
 * Returns a drive's available free space in bytes, defaulting to C:\, or 0 when the drive is not
 * ready.
 */
using System.IO;

namespace LantaVia.Utils
{
    public class DriveHelper
    {
        public static long getDriveSize(string driveLetter = @"C:\")
        {
            DriveInfo driveInfo = new DriveInfo(driveLetter);

            if (driveInfo.IsReady)
            {
                return driveInfo.AvailableFreeSpace;
            }

            return 0; // Drive is not ready
        }
    }
}
