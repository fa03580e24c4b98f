using System;
using Android.Views;

namespace LoyaltyApp.Droid.Renderers
{
    /// <summary>
    /// Turns the GestureDetector's flings and single taps into the swipe and tap events that
    /// GestureViewRenderer relays to its GestureView.
    /// </summary>
    public class CustomGestureListener : GestureDetector.SimpleOnGestureListener
    {
        public event EventHandler OnSwipeLeft;
        public event EventHandler OnSwipeRight;
        public event EventHandler OnSwipeTop;
        public event EventHandler OnSwipeDown;
        public event EventHandler OnTapped;

        /// <summary>
        /// Takes every gesture from its start; otherwise the detector reports no fling or tap.
        /// </summary>
        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// Raises the swipe of the fling's main direction: the axis it moved farther along, with
        /// screen Y growing downwards.
        /// </summary>
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            var diffX = e2.GetX() - e1.GetX();
            var diffY = e2.GetY() - e1.GetY();

            if (Math.Abs(diffX) > Math.Abs(diffY))
            {
                if (diffX > 0)
                    OnSwipeRight?.Invoke(this, EventArgs.Empty);
                else
                    OnSwipeLeft?.Invoke(this, EventArgs.Empty);
            }
            else if (diffY > 0)
                OnSwipeDown?.Invoke(this, EventArgs.Empty);
            else
                OnSwipeTop?.Invoke(this, EventArgs.Empty);

            return true;
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            OnTapped?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
