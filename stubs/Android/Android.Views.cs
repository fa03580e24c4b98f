// Stand-in for Mono.Android's Android.Views (GestureDetector's listener base, MotionEvent): the members
// that CustomGestureListener calls. The device stand-in raises no touch events.
namespace Android.Views
{
    public class GestureDetector
    {
        /// <summary>
        /// Claims no gesture until a subclass says otherwise, as Android's does.
        /// </summary>
        public class SimpleOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }
    }

    /// <summary>
    /// A touch event's position on the screen; Android creates it, the app only reads it.
    /// </summary>
    public sealed class MotionEvent
    {
        readonly float _X, _Y;

        MotionEvent(float x, float y)
        {
            _X = x;
            _Y = y;
        }

        public float GetX() => _X;

        public float GetY() => _Y;
    }
}
