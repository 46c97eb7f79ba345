/*
 * Detects a virtual machine through WMI by searching the joined maker and model text for each
 * listed name.
 */
using System.Management;

namespace LantaVia.Utils;

public static class VMDetection
{
    private static readonly string[] VirtualMachineMakers = ["VMware", "VirtualBox", "Virtual Machine", "QEMU", "KVM", "Xen", "Parallels"];

    /// <summary>True when the computer's maker or model (WMI Win32_ComputerSystem) names a virtual machine.</summary>
    public static bool isVm()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem");
            foreach (var item in searcher.Get())
            {
                var text = $"{item["Manufacturer"]} {item["Model"]}";
                // Any one row is enough, and case is ignored: a model text containing "qemu"
                // matches "QEMU".
                if (VirtualMachineMakers.Any(maker => text.Contains(maker, StringComparison.OrdinalIgnoreCase)))
                    return true;
            }
        }
        catch (Exception)
        {
        }
        // A WMI failure, or no match in any row, gives false.
        return false;
    }
}
