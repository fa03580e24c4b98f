using MelreVio.App.Content.Controls;
using Xamarin.Forms;

namespace MelreVio.App.Content.ViewModels
{
    /// <summary>
    /// Base of page view models: title, busy state with its step text, and toasts.
    /// </summary>
    public class ContentPageViewModelBase : PropertyChangedBase
    {
        private bool _IsBusy;
        private string _Message;
        private string _Title;

        #region Public properties

        /// <summary>
        /// True between <see cref="WorkStart"/> and <see cref="WorkEnded"/>; pages show their busy
        /// layer while it is true.
        /// </summary>
        public bool IsBusy
        {
            get => _IsBusy;
            private set => SetField(ref _IsBusy, value);
        }

        /// <summary>
        /// Text of the current work step, shown on the busy layer.
        /// </summary>
        public string Message
        {
            get => _Message;
            private set => SetField(ref _Message, value);
        }

        public string Title
        {
            get => _Title;
            set => SetField(ref _Title, value);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Starts busy work with the given step text. Calling it again while busy only changes
        /// the text.
        /// </summary>
        public void WorkStart(string message)
        {
            Message = message;
            IsBusy = true;
        }

        /// <summary>
        /// Ends busy work; Message becomes the given text, or none.
        /// </summary>
        public void WorkEnded(string message = null)
        {
            IsBusy = false;
            Message = message;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Shows the message as a dark red toast (see <see cref="SnackBarFeedback"/>).
        /// </summary>
        protected void ShowErrorToast(string message)
        {
            SnackBarFeedback.Show(message, Color.DarkRed);
        }

        /// <summary>
        /// Shows the message as a dark grey toast, for information (see <see cref="SnackBarFeedback"/>).
        /// </summary>
        protected void ShowMessageToast(string message)
        {
            SnackBarFeedback.Show(message, Color.FromHex("#323232"));
        }

        #endregion
    }
}
