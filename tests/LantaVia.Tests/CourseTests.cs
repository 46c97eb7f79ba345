/*
 * Drives the course screens through the running app that the "app" collection shares. Each test
 * signs in a seeded account with Ui.SignInReady, reads the page's view model on the UI thread
 * through Host.InvokeAsync and works the views with Ui's tap, type and navigation helpers.
 * WaitForCourse is the common gate after a course opens, because the details model fills its title
 * and item list only after the page appears. Assertions check both the model's lists and the label
 * texts a person would see, and the folder test also reads the server's activity log under
 * ServerData.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages;
using LantaVia.Views.CorePages.CourseDetails;
using Microsoft.Maui.Controls;

namespace LantaVia.Tests;

/// <summary>
/// Every test class in the "app" collection shares one AppFixture, so these tests run one after
/// another against the same app and server, never alongside the other classes.
/// </summary>
[Collection("app")]
public class CourseTests(AppFixture app)
{
    /// <summary>
    /// Waits for the details page, then for its model to show this title with exactly this many
    /// items, and returns the model read once more on the UI thread so callers can follow its
    /// lists.
    /// </summary>
    private static async Task<CourseDetailsViewModel> WaitForCourse(string title, int items)
    {
        await Ui.WaitForPage<CourseDetails>();
        // Title and count must both match, so neither an earlier course's model nor a half-filled
        // list passes: for Foundation Course with 5 items, the check holds only once
        // CourseDetailsList.Count reaches 5.
        await Host.WaitFor(() => Ui.Model<CourseDetailsViewModel>() is { CourseName: var name, CourseDetailsList.Count: var count } && name == title && count == items,
            what: $"{title} with {items} items");
        return await Host.InvokeAsync(Ui.Model<CourseDetailsViewModel>);
    }

    [Fact]
    public async Task Courses_are_listed_filtered_by_search_and_opened()
    {
        // SignInReady resets the session first, so the test starts on a filled courses page
        // whatever the previous test left behind.
        await Ui.SignInReady(app, "9000000009");
        var courses = await Host.InvokeAsync(Ui.Model<CourseViewModel>);
        // The seeded account has three courses in this order; Course_list is the list the search
        // below narrows.
        Assert.Equal(["Foundation Course", "Answer Writing", "Current Affairs"], courses.CourseListItems.Course_list!.Select(c => c.Title));

        // Setting the Entry's Text on the UI thread raises the same change that typing would; the
        // lower-case "affairs" must still find "Current Affairs".
        await Host.InvokeAsync(() => Ui.Find<Entry>().Text = "affairs");
        Assert.Equal(["Current Affairs"], courses.CourseListItems.Course_list!.Select(c => c.Title));
        // Clearing the search brings all three courses back before the tap below looks for the
        // Foundation Course image.
        await Host.InvokeAsync(() => Ui.Find<Entry>().Text = "");

        // Only an image with a gesture recognizer can take the tap Ui.Tap sends, so the filter
        // picks the one that opens the course.
        await Ui.Tap(() => Ui.Descendants(Shell.Current.CurrentPage).OfType<Image>()
            .First(i => i.BindingContext is CoursesModel { Title: "Foundation Course" } && i.GestureRecognizers.Count > 0));
        await WaitForCourse("Foundation Course", 5);
        Assert.Equal("//Course/CourseDetails", await Ui.Location());

        // Back from a course opened over it, the page shows its items again.
        var page = await Host.InvokeAsync(() => Shell.Current.CurrentPage);
        // A second course is pushed over the first; going back with ".." must return to the first
        // page with its items still shown.
        await Ui.GoTo("CourseDetails", new Dictionary<string, object> { ["ItemId"] = "c3" });
        await WaitForCourse("Current Affairs", 1);
        await Ui.GoTo("..");
        // Compares the page instance, so a newly built details page would not pass.
        await Host.WaitFor(() => Shell.Current.CurrentPage == page, what: "the first course again");
        Assert.Contains("Introduction", await Host.InvokeAsync(Ui.VisibleTexts));
    }

    [Fact]
    public async Task A_course_without_a_title_is_filtered_out_by_a_search()
    {
        // This account's list has a course without a title; the search must skip it and still
        // return only the match.
        await Ui.SignInReady(app, "9000000011");
        var courses = await Host.InvokeAsync(Ui.Model<CourseViewModel>);
        await Host.InvokeAsync(() => Ui.Find<Entry>().Text = "affairs");
        Assert.Equal(["Current Affairs"], courses.CourseListItems.Course_list!.Select(c => c.Title));
    }

    [Fact]
    public async Task The_dashboard_lists_courses_and_announcements_and_opens_a_course()
    {
        await Ui.SignInReady(app, "9000000009");
        await Ui.GoTo("//Home");
        // Waits for both dashboard lists, 3 courses and 2 announcements, so the course views the
        // tap below looks for are in place.
        await Host.WaitFor(() => Ui.Model<HomePageViewModel>() is { YourCourses.Count: 3, Announcements.Count: 2 }, what: "the dashboard");

        // Picks the view whose tap passes "c3" as its command parameter; WaitForCourse then
        // confirms that it opened Current Affairs with its one item.
        await Ui.Tap(() => Ui.Descendants(Shell.Current.CurrentPage).OfType<View>()
            .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.CommandParameter as string == "c3")));

        await WaitForCourse("Current Affairs", 1);
    }

    [Fact]
    public async Task Folders_open_and_close_by_breadcrumb_and_back_and_are_searched()
    {
        await Ui.SignInReady(app, "9000000009");
        await Ui.GoTo("CourseDetails", new Dictionary<string, object> { ["ItemId"] = "c1" });
        var course = await WaitForCourse("Foundation Course", 5);
        // The first four visible labels inside MainTabView are the tab headers, in this order.
        Assert.Equal(["Course Content", "Live Classes", "Mains Test", "Prelims Test"], await Host.InvokeAsync(() =>
            Ui.Descendants(Ui.Named<Syncfusion.Maui.Toolkit.TabView.SfTabView>("MainTabView")).OfType<Label>().Where(Ui.Visible).Take(4).Select(l => l.Text)));

        // Ui.TapItem walks the realized list items, so a folder row inside the ItemsView is found
        // by its bound folder name.
        Task OpenFolder(string name) => Ui.TapItem<CourseFolderItem>(item => item.Item_type == "FOLDER" && item.Folder_name == name);
        // SequenceEqual compares the whole list, so the order matters and any extra item fails the
        // wait.
        async Task WaitForList(params string[] names) => await Host.WaitFor(
            () => course.CourseDetailsList.Select(i => i.Folder_name).SequenceEqual(names), what: string.Join(", ", names));

        await OpenFolder("Polity");
        await WaitForList("Lectures", "The Constitution");
        var shown = await Host.InvokeAsync(Ui.VisibleTexts);
        Assert.Contains("Lectures", shown);
        Assert.Contains("The Constitution", shown);
        // Opening Polity replaces the root items on screen, so a root item must no longer be
        // visible.
        Assert.DoesNotContain("Introduction", shown);
        await OpenFolder("Lectures");
        await WaitForList("Constitution Notes");
        // Breadcrumbs run from the course down to the open folder.
        Assert.Equal(["Foundation Course", "Polity", "Lectures"], course.Breadcrumbs.Select(b => b.Folder_name));

        // Running the breadcrumb command with "f1", the id that opens Polity, goes up two levels
        // at once, from Lectures back to Polity's items.
        await Host.InvokeAsync(() => course.BreadcrumbClickCommand.Execute("f1"));
        await WaitForList("Lectures", "The Constitution");

        // The search narrows only the open folder: of its two items, only The Constitution
        // matches.
        await Host.InvokeAsync(() => course.UserSearch = "constitution");
        await WaitForList("The Constitution");
        await Host.InvokeAsync(() => course.UserSearch = "");

        // Refresh is a label with a tap. The delay lets the reload begin before the wait; without
        // it, the unchanged list would pass the wait at once.
        await Ui.Tap(() => Ui.Find<Label>(l => l.Text == "Refresh"));
        await Task.Delay(700);
        await WaitForList("Lectures", "The Constitution");

        // Back from Polity returns to the course root with its five items in order. The server's
        // activity log must then hold the FOLDER_OPEN entries that the opens above caused.
        await Ui.Click("Back");
        await WaitForList("Polity", "Introduction", "Syllabus", "Old Lecture", "Doubt Session");
        Assert.Contains("FOLDER_OPEN", File.ReadAllText(Path.Combine(app.ServerData, "activity.log")));
    }
}
