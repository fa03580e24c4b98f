using System;
using Xamarin.Forms;

namespace MelreVio.App.Content.Controls
{
    /// <summary>
    /// A view that reports swipes and taps: the platform renderer calls the On… methods, which
    /// raise the matching events.
    /// </summary>
    public class GestureView : ContentView
    {
        public event EventHandler SwipeLeft;
        public event EventHandler SwipeRight;
        public event EventHandler SwipeTop;
        public event EventHandler SwipeDown;
        public event EventHandler Tapped;

        public void OnSwipeLeft() => SwipeLeft?.Invoke(this, EventArgs.Empty);
        public void OnSwipeRight() => SwipeRight?.Invoke(this, EventArgs.Empty);
        public void OnSwipeTop() => SwipeTop?.Invoke(this, EventArgs.Empty);
        public void OnSwipeDown() => SwipeDown?.Invoke(this, EventArgs.Empty);
        public void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    }
}
