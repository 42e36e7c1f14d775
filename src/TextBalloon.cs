/*
 * An image view the user can drag and pinch-zoom. Each touch event first goes to a scale detector
 * whose listener keeps a running, clamped scale factor. When that factor changes, the view's scale
 * is updated and the event ends there; otherwise it is handled as a drag in raw screen
 * coordinates.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.View;


namespace RentaTia
{
	[Activity (Label = "TextBalloon")]			
	public class TextBalloon : ImageView
	{
		/// <summary>
		/// -1 means no pointer is tracked; Up resets it.
		/// </summary>
		private int mActivePointerId = -1;
		private ScaleGestureDetector mScaleDetector;
		private ScaleListener mScaleListener;

		private float mLastTouchX;
		private float mLastTouchY;
		/// <summary>
		/// Running position passed to SetX/SetY; starts at zero.
		/// </summary>
		private float mPosX;
		private float mPosY;
		private float lastScale = 1;
		private bool firstClick = true;

		public TextBalloon (Context context) : base(context) 
		{
			mScaleListener = new ScaleListener ();
			mScaleDetector = new ScaleGestureDetector (context, mScaleListener);
			lastScale = mScaleDetector.ScaleFactor;
		}




		public override bool OnTouchEvent(MotionEvent ev)
		{
			if (firstClick) 
			{
				// Runs once, fixing the layout size to the current pixel size.
				firstClick = false;
				LayoutParameters.Width = this.Width;
				LayoutParameters.Height = this.Height;
			}
			mScaleDetector.OnTouchEvent (ev);

			// Exact float comparison; any scale change consumes the event and skips drag handling.
			if (mScaleListener.mScaleFactor != lastScale) 
			{
				lastScale = mScaleListener.mScaleFactor;

				ScaleX = lastScale;
				ScaleY = lastScale;

				RequestLayout ();
				return true;
			}

			var action =  MotionEventCompat.GetActionMasked (ev);
			switch (action)
			{
			case MotionEventActions.Down:
				{
					PhotoEditActivity.SetTextBalloon (this);
					var pointerIndex = MotionEventCompat.GetActionIndex(ev);
					var x = ev.RawX;
					var y = ev.RawY;

					mLastTouchX = x;
					mLastTouchY = y;
					mActivePointerId = MotionEventCompat.GetPointerId(ev, 0);
					break;
				}

			case MotionEventActions.Move:
				{
					// Moves only while the first pointer is the one recorded on Down.
					if(MotionEventCompat.GetPointerId(ev, 0) == mActivePointerId)
					{
						var pointerIndex = MotionEventCompat.FindPointerIndex(ev, mActivePointerId);

						var x = ev.RawX;
						var y = ev.RawY;

						// Example: last x 100, now 130 gives dx 30, so mPosX grows by 30.
						var dx = x - mLastTouchX;
						var dy = y - mLastTouchY;

						mPosX += dx;
						mPosY += dy;

						float a = this.Rotation ;
						this.SetX (mPosX);
						this.SetY (mPosY);

						mLastTouchX = x;
						mLastTouchY = y;
						
					}

					break;
				}

			case MotionEventActions.Up:
				{
					mActivePointerId = -1;
					break;
				}
			}

			// Returning true consumes every event, so the view keeps receiving the gesture.
			return true;
		}

		private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener 
		{
			public float mScaleFactor = 1.0f;

			public override bool OnScale (ScaleGestureDetector detector)
			{
				mScaleFactor *= detector.ScaleFactor;

				// Clamps to 0.1–10; for example 8 × 1.5 = 12 becomes 10.
				mScaleFactor = Math.Max(0.1f, Math.Min(mScaleFactor, 10.0f));
				return true;
			}
				
		}

	}
}
