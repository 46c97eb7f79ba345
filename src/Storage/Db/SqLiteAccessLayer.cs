/*
 * Keeps the signed-in user's profile and a per-user list of downloaded file ids in a local SQLite
 * file under the app data directory, using Dapper for every query. The constructor builds the
 * connection string and creates both tables, so the instance is ready as soon as it exists. Each
 * method then opens its own short-lived connection and disposes it when its using block ends.
 * Downloaded-file rows are saved and listed under the phone number held in the small data storage,
 * which SavePersonalInfoAsync writes there. Errors are logged as warnings and returned as null,
 * false or an empty list rather than thrown.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.Storage.OnlyDbModels;
using LantaVia.Storage.OnlyDbModels.SqLiteModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Dapper;

using Newtonsoft.Json;
using System.IO;
using LantaVia.Factory;
using Microsoft.Maui.Storage;
using Microsoft.Extensions.Logging;
using Serilog;

namespace LantaVia.Storage.Db
{
    public class SqLiteAccessLayer : IDataAccessLayer

    {
        /// <summary>
        /// Supplies the phone number that serves as the user id for downloaded-file rows, and
        /// receives the mobile number whenever personal info is saved.
        /// </summary>
        private readonly ISmallDataStorage _storage;
        /// <summary>
        /// Converts between the table row types and the UserInfo and DownloadedFileModel types that
        /// callers use.
        /// </summary>
        private readonly SqLiteToModelsMapper _mapper;
        /// <summary>
        /// Set once in the constructor and shared by every connection this class creates.
        /// </summary>
        private readonly string _connectionString;

        private ILogger<DatabaseFactory> logger;
        /// <summary>
        /// Resolves the database path and creates the tables synchronously during construction.
        /// </summary>
        public SqLiteAccessLayer(ISmallDataStorage storage, SqLiteToModelsMapper mapper,ILogger<DatabaseFactory> logger, string userCredentials = "", string ck = "")
        {
            _storage = storage;
            _mapper = mapper;

            this.logger = logger;
            var folderPath = Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory;
            var fileName = "LorveRix.db";
            var DatabasePath = System.IO.Path.Combine(folderPath, fileName);
             // Pooling lets the provider reuse the underlying database handle across the many
             // short-lived connections that the methods open and dispose.
             _connectionString = $"Data Source={DatabasePath};Pooling=true;";
            InitializeDatabase();
        }
        /// <summary>
        /// Returns an unopened connection; each caller opens it itself and disposes it through a
        /// using block.
        /// </summary>
        private IDbConnection CreateConnection()
        {
            // Open connection without using block to return it directly
         
           
            return new SqliteConnection(_connectionString);
        }
      
        /// <summary>
        /// CREATE TABLE IF NOT EXISTS makes this safe to run on every launch, but it leaves an
        /// existing table untouched, so a column added here does not reach a database file that
        /// already exists.
        /// </summary>
        private void InitializeDatabase()
        {
           

            try {
                using ( IDbConnection connection = CreateConnection()) {
                    // Open the connection
                    connection.Open();

                    // Create UserInfoTable if it doesn't exist
                    var createUserInfoTable = @"
                        CREATE TABLE IF NOT EXISTS UserInfoTable (
                            id TEXT PRIMARY KEY,
                            sid INTEGER,
                            username TEXT,
                            username_type TEXT,
                            name TEXT,
                            email TEXT,
                            mobile TEXT,
                            language TEXT,
                            is_email_verified BOOLEAN,
                            is_mobile_verified BOOLEAN,
                            has_subscribed_for_updates BOOLEAN,
                            is_mobile_otp_sent BOOLEAN,
                            is_manually_blocked BOOLEAN,
                            skip_email_verification BOOLEAN,
                            skip_mobile_verification BOOLEAN,
                            latest_daf_required BOOLEAN,
                            admission_daf_required BOOLEAN,
                            ck TEXT
                        );";

                    // Create DownloadedFileTable if it doesn't exist
                    var createDownloadedFileTable = @"
                        CREATE TABLE IF NOT EXISTS DownloadedFileTable (
                            fileId TEXT PRIMARY KEY,
                            userId TEXT NOT NULL
                        );";

                    // Execute SQL commands to create tables
                    connection.Execute(createUserInfoTable);
                    connection.Execute(createDownloadedFileTable);
                   
                }
            }
            catch (Exception ex) {

                // The error is only logged, so construction still completes.
                logger.LogWarning(ex, "issue while creating db", []);
            }

        }

        public async Task<UserInfo> GetUserInfoAsync()
        {
            try {
                using (IDbConnection connection = CreateConnection()) {
                    connection.Open();
                    // LIMIT 1 treats the table as holding a single user. On an empty table
                    // QueryFirstOrDefaultAsync yields null, and that null is passed to the mapper.
                    UserInfoTable userInfoEntity = await connection.QueryFirstOrDefaultAsync<UserInfoTable>("SELECT * FROM UserInfoTable LIMIT 1");

                    return _mapper.getUserInfoFromTable(userInfoEntity);
                }
            }
            catch (Exception e) {
                Console.WriteLine("Error in GetUserInfoAsync: " + e.Message);
                logger.LogWarning(e, "issue while getting user db", []);
                return null;

            }

        }

        public async Task<bool> DeleteUserInfoAsync()
        {
            try {
                using (IDbConnection connection = CreateConnection()) {
                    connection.Open();
                    // Removes every row. The result is true only if at least one row was deleted,
                    // so an empty table gives false, just as an error does.
                    int result = await connection.ExecuteAsync("DELETE FROM UserInfoTable");
                    return result > 0;
                }
            }
            catch (Exception e) {
                Console.WriteLine("Error in DeleteUserInfoAsync: " + e.Message);
                logger.LogWarning(e, "issue while deleting user db", []);
                return false;
            }
           

        }
        public async Task<bool> SavePersonalInfoAsync(UserInfo userInfo)
        {
            try {
                using (IDbConnection connection = CreateConnection()) {
                    // The mobile number reaches storage before the database write, so it stays
                    // stored even if the write below fails.
                    if (userInfo.personal_info != null && userInfo.personal_info.mobile != null) {
                        _storage.storePhoneNumber(userInfo.personal_info.mobile);
                    }
                    connection.Open();
                    // REPLACE deletes any row with the same id before inserting, which makes this
                    // an upsert keyed on id. Each @ parameter is bound from the UserInfoTable
                    // property of the same name.
                    const string query = @"REPLACE INTO UserInfoTable (id,sid,username, username_type, name, email, mobile, language, is_email_verified, is_mobile_verified, has_subscribed_for_updates, is_mobile_otp_sent, is_manually_blocked, skip_email_verification, skip_mobile_verification, latest_daf_required, admission_daf_required, ck) VALUES (@Id,@sid ,@Username, @UsernameType, @Name, @Email, @Mobile, @Language, @IsEmailVerified, @IsMobileVerified, @HasSubscribedForUpdates, @IsMobileOtpSent, @IsManuallyBlocked, @SkipEmailVerification, @SkipMobileVerification, @LatestDafRequired, @AdmissionDafRequired, @Ck)";
                    int result = await connection.ExecuteAsync(query, _mapper.getUserInfoTableFromInfo(userInfo));
                    return result > 0;
                }
            }
            catch (Exception e) {
                Console.WriteLine("Error in SavePersonalInfoAsync: " + e.Message);
                logger.LogWarning(e, "issue while info user db", []);
                return false;
            }

        }

        public async Task<bool> SaveDownloadedFileInfoAsync(DownloadedFileModel downloadedFile)
        {
            try
            {
                // The stored phone number is the user id that ties download rows to a user.
                string userId = await _storage.getPhoneNumber();
                using (IDbConnection connection = CreateConnection())
                {
                    connection.Open();
                    // If this exact file and user pair already exists, the method returns true
                    // without writing.
                    var havePreviousEntry = await connection.QueryAsync<DownloadedFileTable>("SELECT * FROM DownloadedFileTable WHERE fileId = @FileId AND userId = @UserId", new { FileId = downloadedFile.Id, UserId = userId });
                    if (havePreviousEntry.Any())
                    { return true; } else {
                        // fileId alone is the primary key, so this REPLACE overwrites a row
                        // holding the same fileId under another userId. For example, saving "f1"
                        // for user B removes the existing "f1" row of user A.
                        const string query = @"REPLACE INTO DownloadedFileTable (fileId, userId) VALUES (@FileId, @UserId)";
                        await connection.ExecuteAsync(query, new { FileId = downloadedFile.Id, UserId = userId });
                        return true;
                    }
                    
                  
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in SaveDownloadedFileInfoAsync: " + e.Message);
                logger.LogWarning(e, "issue while download info user db", []);
                return false;
            }

        }

        public async Task<bool> DeleteDownloadedFileInfoAsync(string fileId, string userId)
        {
            try
            {
                using (IDbConnection connection = CreateConnection())
                {
                    connection.Open();
                    // Both ids must match. The result is false when no row matched, as well as on
                    // error.
                    int result = await connection.ExecuteAsync("DELETE FROM DownloadedFileTable WHERE fileId = @FileId AND userId = @UserId", new { FileId = fileId, UserId = userId });
                    return result > 0;
                }
            }
            catch (Exception e)
            {
                logger.LogWarning(e, "issue while deleting download info file db", []);
                Console.WriteLine("Error in DeleteDownloadedFileInfoAsync: " + e.Message);
                return false;
            }

        }
        public async Task<List<DownloadedFileModel>> DownloadedFilesListAsync()
        {
            try
            {
                // Thrown inside the try, so the catch below turns it into an empty list.
                if (_storage == null) throw new Exception("storage can't be null");
                string userId = await _storage.getPhoneNumber();
                using (IDbConnection connection = CreateConnection())
                {
                    connection.Open();
                    var downloadedFiles = await connection.QueryAsync<DownloadedFileTable>("SELECT * FROM DownloadedFileTable WHERE userId = @UserId", new { UserId = userId });
                    // Each row is converted to a DownloadedFileModel by the mapper.
                    return downloadedFiles.ToList().Select((DownloadedFileTable e) => _mapper.getDownloadInfoFromTable(e)).ToList().ToList();
                }
            }
            catch (Exception e)
            {
              
                Console.WriteLine("Error in DownloadedFilesListAsync: " + e.Message);
                logger.LogWarning(e, "issue while getting download info file db", []);
                // An empty list on failure looks the same as a user with no downloads.
                return new List<DownloadedFileModel>();
            }

        }
      

    }
}
