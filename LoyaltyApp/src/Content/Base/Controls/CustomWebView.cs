/*
 * WebView subtype holding a FinishNavigation callback that this class never invokes.
 */
using System;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Base.Controls
{
    public class CustomWebView : WebView
    {
        public Action FinishNavigation { get; set; }

        public CustomWebView()
        {
        }
    }
}
