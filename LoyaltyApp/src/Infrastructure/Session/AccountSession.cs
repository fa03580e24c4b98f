/*
 * Keeps the signed-in loyalty user and their login setup in memory and drives sign-in,
 * registration, sign-out and profile edits through services resolved from TinyIoC on each call. A
 * device Guid is kept in Xamarin.Forms application properties under a fixed key. Initialize should
 * run first because it sets the solution id that every service call passes. Each sign-in path
 * fills CurrentUserAuthentication first; updateUserInformationInSession then loads CurrentUser by
 * that Guid, and saveUserToSession tags analytics and may replace the main page. IsAuthenticated
 * depends only on CurrentUser being non-null.
 */
using System;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using MelreVio.App.Core.Helpers;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Content.Settings;
using LoyaltyApp.Infrastructure.Analytics;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.Account;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.Session
{
    public class AccountSession
    {
        /// <summary>
        /// Application-property key for the persisted device Guid; Initialize reads it and
        /// NewDeviceGuidReceived writes it.
        /// </summary>
        public static string LOYALTY_APP_USER_TOKEN_KEY = "LoyaltyAppUserToken";

        /// <summary>
        /// Zero until Initialize runs, and every account and user service call passes it.
        /// </summary>
        private int _SolutionId;

        public bool IsAuthenticated => CurrentUser != null;
        public LoyaltyUserModel CurrentUser { get; set; }
        public LoyaltyUserLoginSetupModel CurrentUserAuthentication { get; set; }
        public LoyaltyUserUpdateModel UpdateModel { get; set; }
        public RefreshTokenResult TokenResult { get; set; }
        public Guid?  DeviceGuid { get; set; }

        /// <summary>
        /// If App already has a device Guid, it is reconciled with the stored one; otherwise the
        /// Guid saved on an earlier run is restored. Guid.Parse throws if the stored value is not a
        /// Guid string.
        /// </summary>
        public async Task Initialize(int solutionId)
        {
            _SolutionId = solutionId;
            if (App.DeviceGuid.HasValue)
            {
                await NewDeviceGuidReceived();
            }
            else if (Application.Current.Properties.ContainsKey(LOYALTY_APP_USER_TOKEN_KEY))
            {
                DeviceGuid = Guid.Parse(Application.Current.Properties[LOYALTY_APP_USER_TOKEN_KEY].ToString());
            }
        }

        /// <summary>
        /// Requires App.DeviceGuid to have a value, because the later .Value throws otherwise. A
        /// different stored Guid is unregistered on the server before it is overwritten.
        /// </summary>
        public async Task NewDeviceGuidReceived()
        {
            if (Application.Current.Properties.ContainsKey(LOYALTY_APP_USER_TOKEN_KEY))
            {
                var existing =
                    Guid.Parse(Application.Current.Properties[LOYALTY_APP_USER_TOKEN_KEY].ToString());

                // Example: stored A and App holding B leads to UnRegisterDevice(solutionId, A),
                // then B is stored; when A equals B nothing is unregistered.
                if (App.DeviceGuid != null && existing != App.DeviceGuid)
                {
                    await TinyIoCContainer.Current.Resolve<IAccountService>().UnRegisterDevice(_SolutionId, existing);
                }
            }

            Application.Current.Properties[LOYALTY_APP_USER_TOKEN_KEY] = App.DeviceGuid.Value;
            // Writes the properties to storage now instead of waiting for the app's lifecycle
            // save.
            await Application.Current.SavePropertiesAsync();
            DeviceGuid = App.DeviceGuid;
        }

        /// <summary>
        /// True when the cache holds a refresh token cookie, which is what SignIn needs to restore
        /// a session without credentials.
        /// </summary>
        public bool IsUserStoredInSession => TinyIoCContainer.Current.Resolve<ICacheService>().RefreshTokenCookie != null;

        /// <summary>
        /// Silent sign-in from the cached refresh token. It returns true only when the refresh
        /// returned content and the user was then loaded. A failed refresh clears the cached
        /// cookies and returns false.
        /// </summary>
        public async Task<bool> SignIn()
        {
            var refreshTokenCookie = TinyIoCContainer.Current.Resolve<ICacheService>().RefreshTokenCookie;
            if (refreshTokenCookie != null)
            {
                var response = await TinyIoCContainer.Current.Resolve<IAccountService>().RefreshToken(refreshTokenCookie.Value);
                
                if (response?.Content != null)
                {
                    // Only the Guid and login type come from the refresh; AuthToken and
                    // SetupIdentifier stay unset.
                    CurrentUserAuthentication = new LoyaltyUserLoginSetupModel
                    {
                        Guid = response.Content.Guid,
                        LoginType = response.Content.LoginType
                    };

                    await updateUserInformationInSession();
                    return true;
                }

                TinyIoCContainer.Current.Resolve<ICacheService>().ClearCookies();
            }

            return false;
        }

        /// <summary>
        /// Local state is cleared only if the server sign-out returns true; otherwise the session
        /// is left as it was. Afterwards anonymous apps return to the main page, and other apps
        /// show login.
        /// </summary>
        public async Task SignOut(ISessionData sessionData)
        {
            var result = await TinyIoCContainer.Current.Resolve<IAccountService>().SignOut(_SolutionId);
            if (result)
            {
                await TinyIoCContainer.Current.Resolve<ICacheService>().Clear();
                CurrentUser = null;
                CurrentUserAuthentication = null;
                if (sessionData.AppData.AllowAnonymous)
                {
                    Application.Current.MainPage = new MainPage();
                }
                else
                {
                    AppNavigation.ShowLoginPage();
                }
            }
        }

        /// <summary>
        /// Runs in two phases. When CurrentUser is filled in, the user is saved (registration), and
        /// CurrentUserAuthentication is replaced with the server's token and Guid. Then whatever
        /// CurrentUserAuthentication holds is used to sign in. With both null it returns success
        /// without any call.
        /// </summary>
        public async Task<ExecuteResult> CreateUserAndSignIn()
        {
            if (CurrentUser != null)
            {
                ExchangeResult<ApiResult<LoyaltyUserSessionModel>> result = null;
                // The save runs on a thread-pool task and is awaited, so the caller's thread stays
                // free while it runs.
                await Task.Run(async () =>
                {
                    var model = new LoyaltyUserSaveModel
                    {
                        LoyaltyUserModel = CurrentUser,
                        LoyaltyUserLoginSetupModel = CurrentUserAuthentication,
                        SolutionId = _SolutionId
                    };
                    result =await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().SaveLoyaltyUser(model);
                });
                if (result?.Content != null)
                {
                    if (!result.Content.ContainErrors)
                    {
                        var analyticsService = TinyIoCContainer.Current.Resolve<IAnalyticsService>();
                        // CurrentUserAuthentication must already be set before registration; its
                        // LoginType picks the analytics event and carries into the new setup
                        // model.
                        if (CurrentUserAuthentication.LoginType == LoginSetupType.Facebook)
                        {
                            analyticsService?.LogEvent("Facebook Registration Completed", "Login", "", "");
                        }
                        else if (CurrentUserAuthentication.LoginType == LoginSetupType.Manual)
                        {
                            analyticsService?.LogEvent("Manual Login Registration Completed", "Login", "", "");
                        }

                        // SetupIdentifier becomes the user's email whatever the login type.
                        CurrentUserAuthentication = new LoyaltyUserLoginSetupModel
                        {
                            AuthToken = result.Content.Result.LoyaltyUserToken,
                            Guid = result.Content.Result.LoyaltyUserGuid,
                            LoginType = CurrentUserAuthentication.LoginType,
                            SetupIdentifier = CurrentUser.Email
                        };
                    }
                    else
                    {
                        return new ExecuteResult
                        {
                            Success = false,
                            Message = result.Content.Message
                        };
                    }
                }
                else
                {
                    return new ExecuteResult
                    {
                        Success = false,
                        Message = ResourceStrings.AccountSession_CreateUser_Failed
                    };
                }
            }

            if (CurrentUserAuthentication != null)
            {
                // The response is used without a null check; a failed sign-in returns its message
                // and leaves CurrentUser as it was.
                var response = await TinyIoCContainer.Current.Resolve<IAccountService>().SignIn(_SolutionId, CurrentUserAuthentication);
                if (response.Success)
                {
                    await updateUserInformationInSession();
                    // Passing true swaps in the main page once the user is loaded.
                    saveUserToSession(true);
                }
                else
                {
                    return new ExecuteResult
                    {
                        Success = false,
                        Message = response.Message
                    };
                }
            }

            return new ExecuteResult
            {
                Success = true,
            };
        }

        /// <summary>
        /// Manual logins send the password. Any other login type goes to ExternalLogin with only
        /// emailOrPhone, and the password is ignored. Success is true only when a Result came back.
        /// Message is set only when there is no result and ContainErrors is true; otherwise a
        /// failure carries no message.
        /// </summary>
        public async Task<SignInResponse> ManualLoginUser(string emailOrPhone, string password, LoginSetupType loginType,string setupIdentifier)
        {
            var result = new SignInResponse();
            result.Success = false;
            ExchangeResult<ApiResult<LoyaltyUserSessionModel>> response;

            if (loginType == LoginSetupType.Manual)
            {
                response =
                    await TinyIoCContainer.Current.Resolve<IAccountService>().ManualLogin(_SolutionId, emailOrPhone, password);
            }
            else
            {
                response = await TinyIoCContainer.Current.Resolve<IAccountService>().ExternalLogin(_SolutionId, emailOrPhone);
            }

            if (response.Content != null)
            {
                if (response.Content.Result != null)
                {
                    CurrentUserAuthentication = new LoyaltyUserLoginSetupModel
                    {
                        AuthToken = response.Content.Result.LoyaltyUserToken,
                        Guid = response.Content.Result.LoyaltyUserGuid,
                        LoginType = loginType,
                        SetupIdentifier = setupIdentifier,
                    };

                    await updateUserInformationInSession();

                    // A temporary token keeps the current root page and pushes ChangePasswordPage
                    // instead of showing the main page.
                    if (response.Content.Result.IsTokenTemporary)
                    {
                        saveUserToSession(false);
                        AppNavigation.Navigate(Application.Current.MainPage.Navigation, new ChangePasswordPage(TinyIoCContainer.Current.Resolve<ISessionData>(), PasswordChangeType.FromLoginPage));
                    }
                    else
                    {
                        saveUserToSession(true);
                    }

                    result.Success = true;
                }
                else if (response.Content.ContainErrors)
                {
                    result.Message = response.Content.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies only birthday, gender and full name; CurrentUser must be non-null.
        /// </summary>
        public void UpdateUserInformationInSession(LoyaltyUserUpdateModel model)
        {
            CurrentUser.Birthday = model.Birthday;
            CurrentUser.Gender = model.Gender;
            CurrentUser.FullName = model.FullName;
        }

        /// <summary>
        /// Phone and email are copied when flagged. For manual logins a new email becomes the setup
        /// identifier and a new password is stored as AuthToken. Either change re-tags analytics
        /// without navigating. For other login types a password change is ignored.
        /// </summary>
        public void UpdateUserPersonalDataInformationInSession(LoyaltyUserPersonalDataUpdateModel model)
        {
            if (model.IsPhoneNumberChanged)
            {
                CurrentUser.PhoneNumber = model.PhoneNumber;
            }

            var refreshSession = false;   
            if (model.IsEmailChanged)
            {
                CurrentUser.Email = model.Email;

                if (CurrentUserAuthentication.LoginType == LoginSetupType.Manual)
                {
                    CurrentUserAuthentication.SetupIdentifier = model.Email;
                    refreshSession = true;
                }
                  
            }
            
            if (model.IsPasswordChanged && CurrentUserAuthentication.LoginType == LoginSetupType.Manual)
            {
                CurrentUserAuthentication.AuthToken = model.Password;
                refreshSession = true;
            }

            if (refreshSession)
            {
                saveUserToSession(false);
            }
        }

        /// <summary>
        /// Persists nothing itself. It re-sends the user to analytics and, when asked, replaces the
        /// root page with MainPage.
        /// </summary>
        private void saveUserToSession(bool redirectToMainPage)
        {
            AddUserInfoToAnalytics();
            if (redirectToMainPage)
            {
                Application.Current.MainPage = new MainPage();
            }
        }

        /// <summary>
        /// Loads the user by the stored Guid; a missing Guid is passed as its default value.
        /// CurrentUser takes response.Content even when that is null, which leaves IsAuthenticated
        /// false.
        /// </summary>
        private async Task updateUserInformationInSession()
        {
            var response= await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().GetLoyaltyUserByGuid(_SolutionId, CurrentUserAuthentication.Guid.GetValueOrDefault());
            CurrentUser = response.Content;
            // Refreshes the ExorLive model, when one exists, so it reflects the newly loaded user.
            TinyIoCContainer.Current.Resolve<ISessionData>().AppData.ExorLiveModel?.Refresh();
            AddUserInfoToAnalytics();
        }

        /// <summary>
        /// Sets the analytics user id to CurrentUser's Guid string, only when the service resolves,
        /// is enabled and a user is loaded.
        /// </summary>
        private void AddUserInfoToAnalytics()
        {
            var analyticsService = TinyIoCContainer.Current.Resolve<IAnalyticsService>();

            if (analyticsService != null && analyticsService.IsEnabled && CurrentUser != null)
            {
                analyticsService.SetUser(CurrentUser.Guid.ToString());
            }
        }
    }
}
