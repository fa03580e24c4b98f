/*
 * Page that routes Content into the XAML-defined ContentContainer, so pages set their body inside
 * this shared layout.
 */
using Xamarin.Forms;
using Syncfusion.SfBusyIndicator.XForms;

namespace LoyaltyApp.Content.Base
{
    public partial class LoyaltyGeneralContentPage : ContentPage
    {
        public LoyaltyGeneralContentPage()
        {
            InitializeComponent();
        }

        public View InnerContent
        {
            get { return ContentContainer.Content; }
            set { ContentContainer.Content = value; }
        }

        /// <summary>
        /// The new modifier only hides ContentPage.Content, so code holding this page as a
        /// ContentPage replaces the whole layout.
        /// </summary>
        public new View Content
        {
            get { return InnerContent; }
            set { InnerContent = value; }
        }
    }
}
