using System.Collections.Generic;
using MelreVio.App.Content.Mvvm;
using MelreVio.App.Content.ViewModels;

namespace MelreVio.App.Content.ContentPages
{
    /// <summary>
    /// What a <see cref="PushNotificationPopupPage"/> shows: Title, Body, Icon and one button per
    /// entry of ActionButtons (none when null).
    /// </summary>
    public class PushNotificationPopupViewModel : ContentPageViewModelBase
    {
        public string Body { get; set; }
        public string Icon { get; set; }
        public List<UICommand> ActionButtons { get; set; }

        /// <summary>
        /// Set by a button's handler while it works, so that repeated taps are ignored.
        /// </summary>
        public bool IsWorking { get; set; }
    }

    public class PushNotificationPopupViewModel<T> : PushNotificationPopupViewModel
    {
        /// <summary>
        /// The notification the buttons' handlers act on.
        /// </summary>
        public T CommandParameter { get; set; }
    }
}
