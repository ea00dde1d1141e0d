/*
 * An Android renderer that draws UCServoPositionSelector as a centered TextView and sends its
 * touches to the element's drag methods. It copies Text, BackgroundColor and ForeColor from the
 * Forms element when the element changes. After that, it copies only the property that changed.
 * Touch down, move and up/cancel are passed on as integer view-relative coordinates. From touch
 * down until up or cancel, the parent view is asked not to intercept touches, so an enclosing
 * scroll container does not take over a drag meant to move the servo.
 */
using Android.Content;
using ARC.Forms.UC;
using SharedForms.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(UCServoPositionSelector), typeof(UCServoPositionSelectorRenderer))]
namespace ARC.Forms.UC
{
    public class UCServoPositionSelectorRenderer : ViewRenderer<UCServoPositionSelector, Android.Widget.TextView>
    {
        /// <summary>
        /// MainActivity.Instance serves as the Android context and must already be set when the
        /// renderer is created.
        /// </summary>
        public UCServoPositionSelectorRenderer() : base(MainActivity.Instance)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCServoPositionSelector> e)
        {
            base.OnElementChanged(e);

            // Created once and reused when a new element is assigned.
            if (Control == null)
            {
                SetNativeControl(new Android.Widget.TextView(MainActivity.Instance));
            }

            if (e.OldElement != null)
            {
                // The handler is detached here and attached again below, so a replaced element
                // never leaves two handlers on one TextView.
                Control.Touch -= progress_Touch;
            }

            if (e.NewElement != null)
            {
                // Copies the initial values here; later changes arrive through
                // OnElementPropertyChanged.
                Control.Text = Element.Text;
                Control.Gravity = Android.Views.GravityFlags.Center;
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                Control.SetTextColor(Element.ForeColor.ToAndroid());
                Control.Touch += progress_Touch;
            }
        }

        private void progress_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                default:
                    break;

                case Android.Views.MotionEventActions.Down:
                    // Set before the element begins adjusting, so the parent and its ancestors
                    // leave the following move events to this view.
                    Parent.RequestDisallowInterceptTouchEvent(true);
                    Element.BindableTouchDown((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;

                case Android.Views.MotionEventActions.Move:
                    // The float coordinates are truncated to whole pixels before the element
                    // compares them with its one-pixel threshold.
                    Element.BindableTouchMove((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;

                case Android.Views.MotionEventActions.Up:
                case Android.Views.MotionEventActions.Cancel:
                    Element.BindableTouchUp((int)e.Event.GetX(), (int)e.Event.GetY());
                    // Cleared after the element ends its drag. Cancel goes through the same path,
                    // so the parent gets interception back however the gesture ends.
                    Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes can arrive without an element or native control, and then nothing
            // is copied.
            if (this.Element == null || this.Control == null)
            { return; }

            // These names match the element's own bindable properties, including the
            // BackgroundColor that hides the inherited one.
            if (e.PropertyName == UCServoPositionSelector.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }

            if (e.PropertyName == UCServoPositionSelector.BackgroundColorProperty.PropertyName)
            {
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            }

            if (e.PropertyName == UCServoPositionSelector.ForeColorProperty.PropertyName)
            {
                Control.SetTextColor(Element.ForeColor.ToAndroid());
            }
        }
    }
}
