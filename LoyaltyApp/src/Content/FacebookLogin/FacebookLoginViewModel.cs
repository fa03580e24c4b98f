/*
 * Runs the client side of Facebook's token-in-URL OAuth flow and maps the result onto the app's
 * account session. The constructor builds the dialog URL from the configured app id, with the
 * fixed success page as the redirect. The page passes each landed URL to the two extractors, and a
 * found token goes to ProcessLoginResult. That method fetches the Graph profile and fills
 * CurrentUser and CurrentUserAuthentication on the session. It then signs in an already registered
 * email, or moves on to the birthday or mobile verification step; a missing email leads to manual
 * login, and a failed fetch pops the page.
 */
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.CreateManualLogin;
using LoyaltyApp.Content.ManualLogin;
using LoyaltyApp.Content.MobileVerification;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.Account;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.FacebookLogin
{
    public class FacebookLoginViewModel : ValidationBaseViewModel
    {
        private const string SUCCESS_URL = "https://www.facebook.com/connect/login_success.html";

        private readonly ISessionData _SessionData;

        private string _Source;
        public string Source
        {
            get => _Source;
            set => SetField(ref this._Source, value);
        }

        public FacebookLoginViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
            string appId = _SessionData.AppData.FacebookModel.ApplicationId;
            // response_type=token asks Facebook to return the token in the redirect URL itself
            // rather than a code, which is what ExtractAccessTokenFromUrl parses.
            Source = $"https://www.facebook.com/v6.0/dialog/oauth?client_id={ appId}&redirect_uri={SUCCESS_URL}&response_type=token&scope=email,user_birthday,user_gender,user_location";

        }

        public async Task ProcessLoginResult(string accessToken)
        {
            // This is paired with the WorkEnded call at the end, which every branch below reaches
            // unless an awaited call throws.
            WorkStart("Processing");

            FacebookProfile profile = await GetFacebookProfileAsync(accessToken);

            if( profile != null )
            {
                if ( !string.IsNullOrEmpty(profile.Email ) )
                {
                    LoyaltyUserModel user = new LoyaltyUserModel()
                    {
                        Email = profile.Email,
                        FullName = (profile.FirstName + " " + profile.LastName).Trim(),
                        Location = profile.Location?.Name,
                    };

                    if (profile.Gender != null)
                    {
                        // Only the exact lowercase values "male" and "female" are mapped; any
                        // other value leaves Gender at its default.
                        switch (profile.Gender)
                        {
                            case "male":
                                user.Gender = GenderType.Male;
                                break;
                            case "female":
                                user.Gender = GenderType.Female;
                                break;
                        }
                    }

                    if (profile.Birthday != null)
                    {
                        // Any string not in the exact MM/dd/yyyy form, such as 03/14 with no year,
                        // fails to parse and leaves Birthday unset. That unset birthday later
                        // routes the user to the birthday page when the app allows birthdays.
                        if( DateTime.TryParseExact(profile.Birthday, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) )
                        {
                            user.Birthday = dt;
                        }

                    }

                    // For a Facebook login, the email doubles as the setup identifier.
                    LoyaltyUserLoginSetupModel userAuthentication = new LoyaltyUserLoginSetupModel()
                    {
                        SetupIdentifier = profile.Email,
                        LoginType = LoginSetupType.Facebook
                    };

                    // Both values are stored before branching because the birthday and
                    // verification pages receive only the session object.
                    _SessionData.Account.CurrentUser = user;
                    _SessionData.Account.CurrentUserAuthentication = userAuthentication;


                    // Only the email is passed to the in-use check; the other two identifier slots
                    // are null. The boolean answer is read from Content.
                    bool isSetupInUse = (await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().IsSetupDataInUse(_SessionData.AppData.SolutionId, null, user.Email, null)).Content;

                    if (isSetupInUse)
                    {
                        SignInResponse response = await _SessionData.Account.ManualLoginUser(user.Email, userAuthentication.AuthToken, userAuthentication.LoginType, userAuthentication.SetupIdentifier);
                        
                        // A non-null Message is shown as an error toast; nothing else here reacts
                        // to the sign-in response.
                        if (response.Message != null)
                            ShowErrorToast(response.Message);
                    }
                    else if (!user.Birthday.HasValue && _SessionData.AppData.AllowBirthday)
                    {
                        // This branch is reached by a new user when no birthday was parsed and the
                        // app collects birthdays.
                        AppNavigation.Navigate(Application.Current.MainPage.Navigation, new CreateUserBirthdayPage(_SessionData));
                    }
                    else
                    {
                        // A new user who has a birthday, or any new user in an app without
                        // birthdays, goes straight to adding a mobile number.
                        AppNavigation.Navigate(Application.Current.MainPage.Navigation, new MobileVerificationPage(_SessionData, MobileVerificationPageType.Add));

                    }
                        



                }
                else
                {
                    ShowErrorToast(ResourceStrings.FacebookLoginPage_WeCanTProceedWithoutYourEmail);
                    // Without an email no user can be built, so the user is sent to the manual
                    // login page after the toast.
                    AppNavigation.Navigate(Application.Current.MainPage.Navigation, new ManualLoginPage(_SessionData));
                }

            }
            else
                await AppNavigation.Back(Application.Current.MainPage.Navigation, 1);
            WorkEnded();
        }

        public string ExtractAccessTokenFromUrl(string url)
        {
            // A token URL has the form SUCCESS_URL#access_token=TOKEN&expires_in=... so the prefix
            // is stripped and the rest is cut at a trailing parameter. For example,
            // SUCCESS_URL#access_token=abc&expires_in=5183 yields abc.
            if (url.Contains("access_token"))
            {
                string t = url.Replace(SUCCESS_URL + "#access_token=", "");
                // Each cut keeps only the text before that parameter, so whichever of the two
                // parameters comes first ends the token.
                if (t.Contains("&expires_in="))
                    t = t.Remove(t.IndexOf("&expires_in="));
                if (t.Contains("&data_access_expiration_time="))
                    t = t.Remove(t.IndexOf("&data_access_expiration_time="));

                return t;
            }
            else
            {
                return string.Empty;
            }
        }

        public string ExtractErrorFromUrl(string url)
        {
            // This mirrors the token extractor for the denial redirect, which carries its error
            // fields as a query string. A non-empty result makes the page navigate back.
            if (url.Contains("error="))
            {
                string t = url.Replace(SUCCESS_URL + "?error=", "");
                if (t.Contains("&error_reason="))
                    t = t.Remove(t.IndexOf("&error_reason="));
                if (t.Contains("&error_description="))
                    t = t.Remove(t.IndexOf("&error_description="));
                if (t.Contains("&error_code="))
                    t = t.Remove(t.IndexOf("&error_code="));

                return t;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Any failure, whether network or JSON, yields null, which ProcessLoginResult turns into a
        /// back navigation.
        /// </summary>
        private async Task<FacebookProfile> GetFacebookProfileAsync(string accessToken)
        {
            // An environment variable can override the Graph base URL. The version path is
            // appended directly, so an override needs a trailing slash.
            string requestUrl = (Environment.GetEnvironmentVariable("LOYALTYAPP_FACEBOOK_GRAPH_URL") ?? "https://graph.facebook.com/") + "v6.0/me/?fields=name,location,birthday,email,first_name,last_name,gender&access_token=" + accessToken;

            using HttpClient hc = new HttpClient();
            try
            {
                string response = await hc.GetStringAsync(requestUrl);
                // JSON names without an attribute bind case-insensitively, so email, gender and id
                // fill Email, Gender and Id.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<FacebookProfile>(response);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// This is the shape of the Graph profile response for the requested fields. Birthday stays a
    /// string so ProcessLoginResult can parse it with an exact format.
    /// </summary>
    public class FacebookProfile
    {
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("birthday")]
        public string Birthday { get; set; }

        [Newtonsoft.Json.JsonProperty("location")]
        public FacebookLocation Location { get; set; }

        [Newtonsoft.Json.JsonProperty("first_name")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("last_name")]
        public string LastName { get; set; }
        public string Gender { get; set; }
        public string Id { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Of this nested location object, only Name is copied onto the user.
    /// </summary>
    public class FacebookLocation
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

}
