/*
 * Turns raw touch and generic motion events on a GestureView into swipe and tap calls on the
 * element. Both event streams feed one GestureDetector, which drives a CustomGestureListener. The
 * listener's swipe and tap events are forwarded to the matching method on the current Element.
 * Subscriptions are added when an element first attaches and removed when it detaches.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using MelreVio.App.Content.Controls;
using LoyaltyApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(GestureView), typeof(GestureViewRenderer))]
namespace LoyaltyApp.Droid.Renderers
{
    public class GestureViewRenderer : ViewRenderer
    {
        /// <summary>
        /// One listener and one detector live as long as the renderer, so the handlers added on
        /// attach are the same ones removed on detach.
        /// </summary>
        private readonly CustomGestureListener _Listener;
        private readonly GestureDetector _Detector;

        public GestureViewRenderer(Context context) : base(context)
        {
            _Listener = new CustomGestureListener();
            _Detector = new GestureDetector(_Listener);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            //Handles Detaching
            if (e.NewElement == null)
            {
                // On detach both the view events and the listener events are unhooked, so no later
                // gesture reaches an element that is gone.
                GenericMotion -= HandleGenericMotion;
                Touch -= HandleTouch;
                _Listener.OnSwipeLeft -= HandleOnSwipeLeft;
                _Listener.OnSwipeRight -= HandleOnSwipeRight;
                _Listener.OnSwipeTop -= HandleOnSwipeTop;
                _Listener.OnSwipeDown -= HandleOnSwipeDown;
                _Listener.OnTapped -= HandleOnTapped;
            }

            //Handles Attaching
            if (e.OldElement == null)
            {
                // When one element replaces another, neither block runs and the existing
                // subscriptions stay, since the handlers read Element only when they fire.
                GenericMotion += HandleGenericMotion;
                Touch += HandleTouch;
                _Listener.OnSwipeLeft += HandleOnSwipeLeft;
                _Listener.OnSwipeRight += HandleOnSwipeRight;
                _Listener.OnSwipeTop += HandleOnSwipeTop;
                _Listener.OnSwipeDown += HandleOnSwipeDown;
                _Listener.OnTapped += HandleOnTapped;
            }
        }

        private void HandleTouch(object sender, TouchEventArgs e)
        {
            _Detector.OnTouchEvent(e.Event);
        }

        private void HandleGenericMotion(object sender, GenericMotionEventArgs e)
        {
            _Detector.OnTouchEvent(e.Event);
        }

        /// <summary>
        /// Element is cast at call time, and these handlers stay subscribed only while an element
        /// is attached.
        /// </summary>
        private void HandleOnSwipeLeft(object sender, EventArgs e)
        {
            ((GestureView)Element).OnSwipeLeft();
        }

        private void HandleOnSwipeRight(object sender, EventArgs e)
        {
            ((GestureView)Element).OnSwipeRight();
        }

        private void HandleOnSwipeTop(object sender, EventArgs e)
        {
            ((GestureView)Element).OnSwipeTop();
        }

        private void HandleOnSwipeDown(object sender, EventArgs e)
        {
            ((GestureView)Element).OnSwipeDown();
        }

        private void HandleOnTapped(object sender, EventArgs e)
        {
            ((GestureView)Element).OnTapped();
        }
    }
}
