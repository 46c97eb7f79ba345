namespace LantaVia;

public static class ServiceCollectionExtensions
{
    /// <summary>Registers the platform file picker, so pages and view models can take IFilePicker.</summary>
    public static IServiceCollection AddFilePicker(this IServiceCollection services) =>
        services.AddSingleton(FilePicker.Default);
}
