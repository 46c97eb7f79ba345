namespace LantaVia.Converters;

/// <summary>An item shown with its availability window (a live class, a course item's data).</summary>
public interface IHasDateRange
{
    DateTime? Start_date_time { get; }
    DateTime? Expiry_date_time { get; }
}
