/*
 * Mirror probe results: MirrorTestResult holds one URL's measurements, and MirrorTestInfo gathers
 * those results alongside the chosen best URL and its figures.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LantaVia.ApiService.NetworkModels;
public class MirrorTestResult
{
    public string Url { get; set; }
    public int Latency { get; set; }
    public int Duration { get; set; }
    public int Bytes { get; set; }
    public double Speed { get; set; }
}

public class MirrorTestInfo
{
    public string BestUrl { get; set; }
    public int BestLatency { get; set; }
    public double BestSpeed { get; set; }
    public string NetworkType { get; set; }
    /// <summary>
    /// No initializer, so this list is null until assigned.
    /// </summary>
    public List<MirrorTestResult> TestedUrls { get; set; }
    public DateTime TestTimestamp { get; set; }
    public int TotalTestDuration { get; set; }
}
