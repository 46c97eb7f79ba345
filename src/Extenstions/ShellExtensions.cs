/*
 * Shell helpers: one removes the non-null pages on the Shell's navigation stack, and the other
 * swaps connection-failure error text for a fixed user-facing message.
 */
using System;
using System.Security.AccessControl;

namespace LantaVia.Extenstions;

public static class ShellExtensions
{
    public static void ClearBackStack(this Shell shellInstance)
    {
        // The stack is snapshotted first, since RemovePage changes the collection the loop would
        // otherwise enumerate.
        var pages = shellInstance.Navigation.NavigationStack.ToList();

        foreach (var page in pages)
        {
            if (page != null)
            {
                shellInstance.Navigation.RemovePage(page);
            }
        }
    }

    public static string ModifyServerError(this string errorString)
    {
        if (errorString.Contains("apihost") || errorString.Contains("Failed to connect"))
        {
            return "Failed to connect to server. Please check your internet connection";
        }

        else
        {
            return errorString;
        }

    }
}
