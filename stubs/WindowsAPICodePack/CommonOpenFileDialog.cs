// Stand-in for WindowsAPICodePack's CommonOpenFileDialog (Windows only). There is no dialog to
// show: ShowDialog takes the next queued answer of the host (a file path) as the file picked, and
// answers Cancel when none is queued.
using HeadlessHost;

namespace WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    None,
    Ok,
    Cancel,
}

public class CommonFileDialogFilter
{
    public CommonFileDialogFilter(string displayName, string extensionList)
    {
        DisplayName = displayName;
        ExtensionList = extensionList;
    }

    public string DisplayName { get; }
    public string ExtensionList { get; }
}

public class CommonOpenFileDialog : IDisposable
{
    public bool Multiselect { get; set; }

    public bool IsFolderPicker { get; set; }

    public List<CommonFileDialogFilter> Filters { get; } = new();

    public string FileName { get; private set; } = "";

    public CommonFileDialogResult ShowDialog()
    {
        var filters = string.Join(";", Filters.Select(f => f.ExtensionList));
        var answer = Host.TakeAnswer();
        Host.Print($"file dialog ({filters}): {answer ?? "cancelled"}");
        if (string.IsNullOrEmpty(answer))
            return CommonFileDialogResult.Cancel;
        FileName = answer;
        return CommonFileDialogResult.Ok;
    }

    public void Dispose()
    {
    }
}
