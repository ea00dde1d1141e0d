/*
 * An Android renderer that draws UCNumberSelector as a centered TextView and feeds raw touches
 * back to it. On element change, it copies Text, BackgroundColor and ForeColor from the Forms
 * element to the native view. On property change, it copies only the property that changed. Touch
 * events become integer view-relative coordinates and are passed to the element's
 * BindableTouchDown, BindableTouchMove and BindableTouchUp, where the drag logic lives. The touch
 * handler is moved from the old element to the new one when the element is replaced.
 */
using Android.Content;
using ARC.Forms.UC;
using SharedForms.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(UCNumberSelector), typeof(UCNumberSelectorRenderer))]
namespace ARC.Forms.UC
{
    public class UCNumberSelectorRenderer : ViewRenderer<UCNumberSelector, Android.Widget.TextView>
    {
        /// <summary>
        /// MainActivity.Instance serves as the Android context, so it must already be set when the
        /// renderer is created.
        /// </summary>
        public UCNumberSelectorRenderer() : base(MainActivity.Instance)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCNumberSelector> e)
        {
            base.OnElementChanged(e);

            // The native TextView is created once and is reused when the renderer is given a new
            // element.
            if (Control == null)
            {
                SetNativeControl(new Android.Widget.TextView(MainActivity.Instance));
            }

            if (e.OldElement != null)
            {
                // Removing the handler before adding it for the new element keeps the handler from
                // being attached twice to the same TextView.
                Control.Touch -= progress_Touch;
            }

            if (e.NewElement != null)
            {
                Control.Text = Element.Text;
                Control.Gravity = Android.Views.GravityFlags.Center;
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                Control.SetTextColor(Element.ForeColor.ToAndroid());
                Control.Touch += progress_Touch;
            }
        }

        private void progress_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            // Actions other than down, move, up and cancel (such as a second finger going down)
            // are ignored.
            switch (e.Event.Action)
            {
                default:
                    break;

                case Android.Views.MotionEventActions.Down:
                    // GetX and GetY are float pixels relative to the view; the cast truncates
                    // them, so 12.9 becomes 12.
                    Element.BindableTouchDown((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;

                case Android.Views.MotionEventActions.Move:
                    Element.BindableTouchMove((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;

                case Android.Views.MotionEventActions.Up:
                // Cancel is handled like Up, so the element ends its drag even when the gesture is
                // taken away from this view.
                case Android.Views.MotionEventActions.Cancel:
                    Element.BindableTouchUp((int)e.Event.GetX(), (int)e.Event.GetY());
                    break;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes can arrive when no element or native control is present, and then
            // nothing is updated.
            if (this.Element == null || this.Control == null)
            { return; }

            if (e.PropertyName == UCNumberSelector.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }

            if (e.PropertyName == UCNumberSelector.BackgroundColorProperty.PropertyName)
            {
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            }

            if (e.PropertyName == UCNumberSelector.ForeColorProperty.PropertyName)
            {
                Control.SetTextColor(Element.ForeColor.ToAndroid());
            }
        }
    }
}
