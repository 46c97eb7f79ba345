/*
 * Two callbacks view models can be given: one sends error events, one reports anomalies.
 */
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.ViewModels.FunctionalityInterfaces;

public interface IErrorLogReporter
{
    Task sendErrorEvents(string error, string data, string description);
}

public interface IAnomalyReporter
{
    void Report(AnomalyRequest request);
}
