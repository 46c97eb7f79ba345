/*
 * Shows a popup whose button closes it and quits the application, and whose sendReport passes a
 * JSON snapshot of Windows hardware and peripherals to the injected reporter. GetWMIInfo runs one
 * WMI query per class. The two Get…AsJson methods group those results into indented JSON strings.
 * GetSerializedData parses both strings back, nests them, and serializes the result twice. Nothing
 * in this class calls sendReport; the code that shows the popup decides when to send.
 */
using System;
using System.Collections.Generic;
using System.Management;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using LantaVia.ApiService;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels.FunctionalityInterfaces;

namespace LantaVia.Popups;

public partial class VmWarning : Popup
{
    /// <summary>
    /// Set once in the constructor and used only by sendReport.
    /// </summary>
    private IAnomalyReporter reporter;

    public VmWarning(IAnomalyReporter reporter)
    {
        InitializeComponent();
        this.reporter = reporter;
    }

    /// <summary>
    /// Each call reruns every WMI query synchronously on the calling thread, so it can take
    /// noticeable time.
    /// </summary>
    public void sendReport()
    {
        reporter.Report(new AnomalyRequest
        {
            At = "A6",
            Event = "on course screen launch",
            Data = GetSerializedData()
        });
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        Close();
        // The null-conditional skips Quit when no current Application exists, leaving only the
        // popup closed.
        Application.Current?.Quit();
    }

    private static string GetSerializedData()
    {
        string systemInfoJson = GetSystemInfoAsJson();
        string peripheralInfoJson = GetPeripheralInfoAsJson();

        // The indented strings are parsed back into token objects here, so they nest as JSON
        // structures rather than as quoted text.
        var dataObject = new Dictionary<string, object>
        {
            { "SystemInfo", JsonConvert.DeserializeObject(systemInfoJson) },
            { "PeripheralInfo", JsonConvert.DeserializeObject(peripheralInfoJson) }
        };

        // The nested object is serialized to a string first, so the final payload is
        // {"data":"<escaped JSON>"}, with JSON inside a string value.
        var expectedData = new Dictionary<string, string>
        {
            { "data", JsonConvert.SerializeObject(dataObject) }
        };

        return JsonConvert.SerializeObject(expectedData);
    }

    private static string GetSystemInfoAsJson()
    {
        var systemInfo = new Dictionary<string, object>
        {
            ["Processor"] = GetWMIInfo("Win32_Processor", "Name", "NumberOfCores", "NumberOfLogicalProcessors"),
            ["OperatingSystem"] =
                GetWMIInfo("Win32_OperatingSystem", "Caption", "Version", "BuildNumber"),
            ["Memory"] = GetWMIInfo("Win32_PhysicalMemory", "Capacity", "Speed"),
            ["DiskDrives"] = GetWMIInfo("Win32_DiskDrive", "Model", "Size"),
            ["NetworkAdapters"] =
                GetWMIInfo("Win32_NetworkAdapter", "Name", "MACAddress", "NetEnabled")
        };

        return JsonConvert.SerializeObject(systemInfo, Formatting.Indented);
    }

    private static string GetPeripheralInfoAsJson()
    {
        var peripheralInfo = new Dictionary<string, object>
        {
            ["Printers"] = GetWMIInfo("Win32_Printer", "Name", "Status", "Default"),
            ["Keyboards"] = GetWMIInfo("Win32_Keyboard", "Name", "Description"),
            ["PointingDevices"] = GetWMIInfo("Win32_PointingDevice", "Name", "Status"),
            ["USBDevices"] = GetWMIInfo("Win32_USBControllerDevice", "Dependent"),
            ["Monitors"] =
                GetWMIInfo("Win32_DesktopMonitor", "Name", "ScreenWidth", "ScreenHeight"),
            ["SoundDevices"] = GetWMIInfo("Win32_SoundDevice", "Name", "Status")
        };

        return JsonConvert.SerializeObject(peripheralInfo, Formatting.Indented);
    }

    /// <summary>
    /// Returns one dictionary per WMI instance, holding only those requested properties whose value
    /// is non-null. An instance where all of them are null still adds an empty dictionary. The
    /// class name is concatenated directly into the WQL query.
    /// </summary>
    private static List<Dictionary<string, object>> GetWMIInfo(string className,
        params string[] properties)
    {
        var results = new List<Dictionary<string, object>>();

        try
        {
            var searcher = new ManagementObjectSearcher("SELECT * FROM " + className);
            foreach (ManagementObject obj in searcher.Get())
            {
                var propertyValues = new Dictionary<string, object>();
                foreach (string property in properties)
                {
                    if (obj[property] != null)
                    {
                        propertyValues[property] = obj[property];
                    }
                }

                results.Add(propertyValues);
            }
        }
        catch (Exception ex)
        {
            // A failed query, or a property name the class lacks, stops the loop. An {"Error":
            // message} entry is then appended after any rows already collected, so a list can be
            // partial and end with an error.
            results.Add(new Dictionary<string, object> { ["Error"] = ex.Message });
        }

        return results;
    }
}
