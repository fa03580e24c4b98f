// Stand-in for Rg.Plugins.Popup's PopupNavigation: the app-wide stack of open popups. The last
// page of PopupStack is the one on top; the device stand-in shows it and its back closes it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _PopupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _PopupStack.AsReadOnly();

        /// <summary>
        /// Puts the page on top. A page can be on the stack only once. The page joins the
        /// application's tree so that its resources and styles resolve.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_PopupStack.Contains(page))
                throw new InvalidOperationException("The page has already been pushed");
            page.Parent = Application.Current;
            _PopupStack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_PopupStack.Count == 0)
                throw new IndexOutOfRangeException("No page in PopupStack");
            return RemovePageAsync(_PopupStack[_PopupStack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_PopupStack.Count == 0)
                throw new IndexOutOfRangeException("No page in PopupStack");
            while (_PopupStack.Count > 0)
                await PopAsync(animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_PopupStack.Remove(page))
                throw new InvalidOperationException("The page is not in PopupStack");
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
