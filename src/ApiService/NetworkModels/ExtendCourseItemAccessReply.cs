/*
 * Holds a success flag and a message; success defaults to false and message to null.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class ExtendCourseItemAccessReply : ObservableObject
{
    [ObservableProperty] private bool success;
    [ObservableProperty] private string message;
}
