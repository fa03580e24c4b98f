/*
 * Backs one calendar-sync option: bindable caption, image, sync URL and additional URL that raise
 * change notifications through SetField, plus two commands that take a URL string as their
 * parameter. One command opens the URL in the platform's handler; the other copies it to the
 * clipboard and shows a toast. Exceptions in either command are reported to App Center with the
 * URL attached instead of propagating.
 */
using System;
using System.Collections.Generic;
using MelreVio.App.Content.ViewModels;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Plugin.Clipboard;
using System.Windows.Input;
using LoyaltyApp.Localization;
using Microsoft.AppCenter.Crashes;

namespace LoyaltyApp.Content.CalendarSynchronization
{
    public class CalendarSynchronizationOptionViewModel : ContentPageViewModelBase
    {
        public CalendarSynchronizationOption Option { get; set; }
        /// <summary>
        /// Recomputed on every read from App.ScreenWidth; a width of 390 gives 30.
        /// </summary>
        public double ImageSize => App.ScreenWidth / 13;
        /// <summary>
        /// Expression-bodied, so every read of this property creates a new Command instance.
        /// </summary>
        public ICommand GoToLinkCommand => new Command<string>(OnGoToLink);
        public ICommand CopyToClipboardCommand => new Command<string>(OnCopyToClipboard);

        private string _Caption;
        public string Caption
        {
            get => _Caption;
            set => SetField(ref _Caption, value);
        }

        private ImageSource _Source;
        public ImageSource Source
        {
            get => _Source;
            set => SetField(ref _Source, value);
        }

        private string _SyncUrl;
        public string SyncUrl
        {
            get => _SyncUrl;
            set => SetField(ref _SyncUrl, value);
        }
        private string _AdditionalUrl;
        public string AdditionalUrl
        {
            get => _AdditionalUrl;
            set => SetField(ref _AdditionalUrl, value);
        }
        public void OnGoToLink(string url)
        {
            try
            {
                // A null string and a relative or malformed string both throw here and go to the
                // catch below.
                Device.OpenUri(new Uri(url));
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>{{"URL",url}});
            }
        }

        public void OnCopyToClipboard(string url)
        {
            try
            {
                CrossClipboard.Current.SetText(url);
                // The toast shows only when SetText returned without throwing.
                ShowMessageToast(ResourceStrings.PersonalAddressHasBeenCopiedToClipboard);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>{{"URL",url}});
            }
        }
    }
}
