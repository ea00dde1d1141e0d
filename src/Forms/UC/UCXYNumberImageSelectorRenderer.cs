/*
 * Android renderer that shows a UCXYNumberImageSelector's image bytes in a stretched ImageView and
 * forwards touches to the element. Coordinates are divided by screen density and truncated before
 * they are passed, so the element receives device-independent units: a touch at pixel 301 on a
 * density-2.0 screen arrives as 150. The image is decoded when an element is attached and again
 * whenever the image property changes, and empty arrays are skipped both times.
 */
using Android.Graphics;
using Android.Widget;
using ARC.Forms.UC;
using SharedForms.Android;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(UCXYNumberImageSelector), typeof(UCXYNumberImageSelectorRenderer))]
namespace ARC.Forms.UC
{
    public class UCXYNumberImageSelectorRenderer : ViewRenderer<UCXYNumberImageSelector, Android.Widget.ImageView>
    {
        public UCXYNumberImageSelectorRenderer() : base(MainActivity.Instance)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCXYNumberImageSelector> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(new Android.Widget.ImageView(global::SharedForms.Android.MainActivity.Instance));
            }

            if (e.OldElement != null)
            {
                // Unhooks the handler added for the previous element; otherwise the reused control
                // would deliver each touch twice after the next subscription.
                Control.Touch -= progress_Touch;
            }

            if (e.NewElement != null)
            {
                Control.SetScaleType(ImageView.ScaleType.FitXy);
                Control.Touch += progress_Touch;
                if (Element.SetImageBGData.Length > 0)
                {
                    // The bitmap is needed only while it is handed to the ImageView, so it is
                    // wrapped in using.
                    using (var bitmap = BitmapFactory.DecodeByteArray(Element.SetImageBGData, 0, Element.SetImageBGData.Length))
                    {
                        Control.SetImageBitmap(bitmap);
                    }
                }
            }
        }

        private void progress_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case Android.Views.MotionEventActions.Down:
                    // Stops parent scroll containers from stealing the drag until Up or Cancel
                    // gives the gesture back.
                    this.Parent.RequestDisallowInterceptTouchEvent(true);
                    Element.BindableTouchDown((int)((float)e.Event.GetX() / Resources.DisplayMetrics.Density), (int)((float)e.Event.GetY() / Resources.DisplayMetrics.Density));
                    break;
                case Android.Views.MotionEventActions.Move:
                    Element.BindableTouchMove((int)((float)e.Event.GetX() / Resources.DisplayMetrics.Density), (int)((float)e.Event.GetY() / Resources.DisplayMetrics.Density));
                    break;
                case Android.Views.MotionEventActions.Up:
                // A cancelled gesture is handled like a lift, so the element's drag always closes.
                case Android.Views.MotionEventActions.Cancel:
                    Element.BindableTouchUp((int)((float)e.Event.GetX() / Resources.DisplayMetrics.Density), (int)((float)e.Event.GetY() / Resources.DisplayMetrics.Density));
                    this.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;

            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Ignores property changes that arrive while no element or native control is present.
            if (Element == null || Control == null) return;

            if (e.PropertyName == UCXYNumberImageSelector.ImageBGDataProperty.PropertyName)
            {
                if (Element.SetImageBGData.Length > 0)
                {
                    using (var bitmap = BitmapFactory.DecodeByteArray(Element.SetImageBGData, 0, Element.SetImageBGData.Length))
                    {
                        Control.SetImageBitmap(bitmap);
                    }
                }
            }
        }
    }
}
