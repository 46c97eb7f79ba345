/*
 * A content view with a bindable label string that re-raises its tap handler as AttendClicked,
 * passing the original sender and arguments, and prints any exception a subscriber throws.
 */
namespace LantaVia.CustomViews;

public partial class AttendButton : ContentView
{
    public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
        nameof(LabelText), typeof(string), typeof(AttendButton), default(string));

    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set => SetValue(LabelTextProperty, value);
    }

    public event EventHandler AttendClicked;

    public AttendButton()
    {
        InitializeComponent();
    }

    private void OnAttendButtonTapped(object sender, EventArgs e)
    {
        // If one subscriber throws, any subscribers after it do not run, and only the message
        // reaches the console.
        try
        {
            // This event is for attend button part maily
            AttendClicked?.Invoke(sender, e);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
}
