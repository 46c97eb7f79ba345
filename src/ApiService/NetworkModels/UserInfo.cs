/*
 * Immutable record wrapping a single PersonalInfo value as personal_info.
 */
using System.Text.Json.Serialization;

namespace LantaVia.ApiService.NetworkModels;

public record UserInfo(PersonalInfo personal_info);
