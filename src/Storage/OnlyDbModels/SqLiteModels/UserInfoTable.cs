/*
 * Holds one row of UserInfoTable as the SQLite access layer reads and writes it through Dapper.
 * There is one property for each column of that layer's CREATE TABLE statement.
 */
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Storage.OnlyDbModels.SqLiteModels
{
    public class UserInfoTable
    {
        /// <summary>
        /// Id is the primary key, so saving again with the same Id replaces the whole row.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column("id")]
        public string Id { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.Column("sid")]
        public int? sid{ get; set; }
        [System.ComponentModel.DataAnnotations.Schema.Column("username")]
        public string Username { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("username_type")]
        public string UsernameType { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("name")]
        public string Name { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("email")]
        public string Email { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("mobile")]
        public string Mobile { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("language")]
        public string Language { get; set; }

        /// <summary>
        /// This and the other bool? columns are declared BOOLEAN. SQLite stores true and false as
        /// integers 1 and 0, and null leaves the column NULL, meaning not set.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("is_email_verified")]
        public bool? IsEmailVerified { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("is_mobile_verified")]
        public bool? IsMobileVerified { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("has_subscribed_for_updates")]
        public bool? HasSubscribedForUpdates { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("is_mobile_otp_sent")]
        public bool? IsMobileOtpSent { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("is_manually_blocked")]
        public bool? IsManuallyBlocked { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("skip_email_verification")]
        public bool? SkipEmailVerification { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("skip_mobile_verification")]
        public bool? SkipMobileVerification { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("latest_daf_required")]
        public bool? LatestDafRequired { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("admission_daf_required")]
        public bool? AdmissionDafRequired { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("ck")]
        public string Ck { get; set; }
   
        
    }

}
