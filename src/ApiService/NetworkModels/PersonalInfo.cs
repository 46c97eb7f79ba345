/*
 * Bundles identity fields with many optional flags and settings into one immutable positional
 * record; every member is nullable, so absent values can stay null.
 */
namespace LantaVia.ApiService.NetworkModels;

/// <summary>
/// The first eighteen parameters must be supplied; the rest may be omitted. sm_center_wm,
/// sm_footer_wm, sm_invisible_wm, sm_text_to_image and chat default to false, faq_url and
/// support_url to empty, server_log_file_send_interval to 4, and the others to null.
/// </summary>
public record PersonalInfo(
	string? id,
	int? sid,
	string? username,
	string? username_type,
	string? name,
	string? email,
	string? mobile,
	string? language,
	string? ck,
	bool? is_email_verified,
	bool? is_mobile_verified,
	bool? has_subscribed_for_updates,
	bool? is_mobile_otp_sent,
	bool? is_manually_blocked,
	bool? skip_email_verification,
	bool? skip_mobile_verification,
	bool? latest_daf_required,
	bool? admission_daf_required,
	bool? allow_sm_print = null,
	bool? sm_center_wm = false,
	bool? sm_footer_wm = false,
	bool? sm_invisible_wm = false,
	bool? sm_text_to_image = false,
	string? faq_url = "",
	string? support_url = "",
	bool? mains_test = null,
	bool? prelims_test = null,
	bool? live_class = null,
	string? wm_qr_img_url = null,
	string? wm_br_img_url = null,
	string? public_domain_url = null,
	string? mains_test_integration_type = null,
	string? login_web_url = null,
	int? server_log_file_send_interval = 4,
	bool? all_courses = null,
	string? all_courses_tab_name = null,
	string? all_courses_url = null,
	bool? chat = false,
	BurlConfig? burl_config = null
	);
