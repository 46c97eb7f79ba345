/*
 * Drives the OTP step of login for the phone number passed in through a Shell query. It requests
 * an OTP, runs a one-second countdown from 60 that gates resending, and validates the entered OTP.
 * After validation it stores the returned access token, then fetches the user's personal info and
 * saves it. setup and ResendOtp both restart the same dispatcher timer, and dispoaseTimer stops
 * it. ValidateOtp reports success only when FetchUserInfo saved the info into the database opened
 * for the user's mobile number.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Dispatching;
using System;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Config;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Storage;

namespace LantaVia.ViewModels
{
    [QueryProperty("PhoneNumber", "PhoneNumber")]
    public partial class OtpValidationViewModel : ObservableObject
    {
        private readonly LoginAndAuthService authService;
        private readonly DatabaseFactory databaseFactory;
        private readonly ISmallDataStorage smallDataStorage;

        [ObservableProperty]
        public string phoneNumber;

        [ObservableProperty] 
        public string otp;

        [ObservableProperty] 
        public int timer;

        [ObservableProperty] 
        public Configs appConfig;

       /// <summary>
       /// A single dispatcher timer is created in the constructor and reused by every restart; each
       /// tick lowers Timer by one.
       /// </summary>
       private IDispatcherTimer dispatchTimer;



        public OtpValidationViewModel(LoginAndAuthService service, DatabaseFactory db, ISmallDataStorage storage)
        {
            authService = service;
            databaseFactory = db;
            smallDataStorage = storage;
            // Countdown length in seconds; while the countdown runs, a non-forced resend is
            // ignored.
            Timer = 60;
            AppConfig = new Configs();
            dispatchTimer = Microsoft.Maui.Controls.Application.Current.Dispatcher.CreateTimer();


        }

        [ObservableProperty]
        public GenericSuccessResponse loginOtpResponse;

        [ObservableProperty]
        public ValidateOtpResponse validatedResponse;

        

        /// <summary>
        /// Starts the countdown without resetting Timer and without requesting an OTP. Unhooking
        /// OnTimerTick before hooking it again keeps repeated calls from attaching a second
        /// handler, which would take two off the count each second.
        /// </summary>
        public void setup() {
            if(dispatchTimer.IsRunning)
            {
                dispatchTimer.Stop();
            }
            dispatchTimer.Interval = TimeSpan.FromSeconds(1);
            dispatchTimer.IsRepeating = true;
            dispatchTimer.Tick -= OnTimerTick;
            dispatchTimer.Tick += OnTimerTick;
            dispatchTimer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            Timer -= 1;
            // Clamps the count at zero and stops the timer, so Timer never goes negative; for
            // example, a tick at 1 gives 0 and stops the timer.
            if (Timer <= 0)
            {
                dispatchTimer.Stop();
                Timer = 0;
            }
        }

        /// <summary>
        /// With force true, a new OTP is requested even while the countdown runs. On an Error
        /// status it shows an alert and returns, leaving the countdown and the entered OTP as they
        /// were. Otherwise it restarts the countdown from 60 and clears Otp.
        /// </summary>
        public async void ResendOtp(bool force = false)
        {
            // When we resend the timer is started .If the user requests for the resend the
            //  the request have to get terminated . so we add this condition
            if ((dispatchTimer?.IsRunning ?? false) && !force) return;
            GetOtpRequest request = new GetOtpRequest()
            {
                client_secret = "YOUR_CLIENT_SECRET",
                username = PhoneNumber,
                client_id = "YOUR_CLIENT_ID",
                organization_id = "YOUR_ORGANIZATION_ID",
                grant_type = "password"
            };


            var response = await authService.AskOtp(request);

            if (response.Status == Status.Error)
            {
                await Microsoft.Maui.Controls.Application.Current?.Windows[0].Page?.DisplayAlert("Error", response.Message ?? "", "OK");
                return;
            }
            else if (response != null)
            {

                LoginOtpResponse = response.Data!;
            }

            if(dispatchTimer.IsRunning)
            {
                dispatchTimer.Stop();
            }


            // Reset before restarting, so the new countdown starts from 60 even if an earlier
            // countdown left it partway.
            Timer = 60;
            dispatchTimer.Interval = TimeSpan.FromSeconds(1);
            dispatchTimer.IsRepeating = true;
            dispatchTimer.Tick -= OnTimerTick;
            dispatchTimer.Tick += OnTimerTick;
            dispatchTimer.Start();

            Otp = "";

        }

        /// <summary>
        /// Sends the phone number and the entered OTP as the password of a password grant. On
        /// success the access token is stored first and FetchUserInfo runs after it. The result is
        /// true only if FetchUserInfo saves the user info.
        /// </summary>
        public async Task<bool> ValidateOtp()
        {


            ValidateOtpRequest request = new ValidateOtpRequest()
            {
                grant_type = "password",
                client_id =  "YOUR_CLIENT_ID",
                client_secret = "YOUR_CLIENT_SECRET",
                username = PhoneNumber,
                password = Otp,
                organization_id = "YOUR_ORGANIZATION_ID"
            };

            var response = await authService.ValidateOtp(request);

            if(response.Status == Status.Error)
            {
                await Shell.Current.DisplayAlert("Error", response.Message ?? "", "OK");
                return false;
            }
            else if(response != null && response.Data != null)
            {
                ValidatedResponse = response.Data;
                await smallDataStorage.StoreToken(ValidatedResponse.access_token);
                var savedUserInfo = await FetchUserInfo();
                if(savedUserInfo)
                {
                    return true;
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// On Success it stores the mobile number and ck from personal_info, then saves the whole
        /// user info into the database instance opened for that mobile. Returns false without an
        /// alert when there is no user info, no personal_info or no database factory.
        /// </summary>
        public async Task<bool> FetchUserInfo()
        {

            var data =  await authService.GetPersonalInfo();
            var userInfo = data.Data;

            var wasSaveSuccessfull = false;

            if(userInfo != null && data.Status == Status.Success )
            {
                smallDataStorage.storePhoneNumber(userInfo.personal_info!.mobile);
                smallDataStorage.storeck(userInfo.personal_info.ck);
            }

            if(databaseFactory != null && userInfo != null && userInfo.personal_info != null)
            {
                var dbInstance = await databaseFactory.GetDatabaseInstance(userInfo.personal_info.mobile);
                wasSaveSuccessfull = await dbInstance.SavePersonalInfoAsync(userInfo);
            }
            return wasSaveSuccessfull;
        }

        /// <summary>
        /// Only stops the countdown; the timer and its handler stay in place, so setup or ResendOtp
        /// can start it again.
        /// </summary>
        public void dispoaseTimer()
        {
            dispatchTimer?.Stop();
        }
    }
}
