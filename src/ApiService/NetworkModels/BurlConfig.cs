/*
 * Immutable record bundling alternate strings, a test path, two flags and a latency value.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LantaVia.ApiService.NetworkModels;

/// <summary>
/// Omitting min_latency_in_ms gives it 150.
/// </summary>
public record BurlConfig(List<string> alternate_burl_list, string test_path, bool log_to_server, bool burl_check_enabled,int min_latency_in_ms = 150);
