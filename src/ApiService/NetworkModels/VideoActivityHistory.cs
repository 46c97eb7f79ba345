namespace LantaVia.ApiService.NetworkModels;

/// <summary>
/// One row of the video activity list; like AccountActivityModel, an instance not filled from
/// data shows sample values.
/// </summary>
public class VideoActivityHistory
{
	public string StartDateTime { get; set; } = "18 may 2024 6:14 AM";
	public string EndDateTime { get; set; } = "18 may 2024 7:02 AM";
	public string Duration { get; set; } = "48 min";
	public string Video { get; set; } = "Lecture 1";
	public string Course { get; set; } = "Foundation Course";
	public string DeviceName { get; set; } = "Office Laptop";
	public string Location { get; set; } = "Noida, India";
	public string IPAddress { get; set; } = "242.233.111.31";
}
