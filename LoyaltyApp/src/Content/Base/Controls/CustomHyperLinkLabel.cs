/*
 * Label subtype with no added members; its constructor only runs the base.
 */
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    public class CustomHyperLinkLabel : Label
    {        
        public CustomHyperLinkLabel()
        {
        }
    }
}
