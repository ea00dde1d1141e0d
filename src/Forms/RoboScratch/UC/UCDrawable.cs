/*
 * Defines a view that carries a bindable DrawFeatures value, together with its Android renderer,
 * which paints a dark background, the feature's connection lines and its running rectangle. When
 * DrawFeatures changes, the renderer scales the points and the rectangle by the display's scaled
 * density into cached fields and queues an invalidate on the main thread. OnDraw then paints from
 * those cached fields only. The assembly attribute ties the view type to this renderer.
 */
using Android.Content;
using ARC.Forms.RoboScratch.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ARC.Forms.RoboScratch.UC.UCDrawable), typeof(ARC.Forms.RoboScratch.UC.UCDrawableRenderer))]
namespace ARC.Forms.RoboScratch.UC
{
    public class UCDrawable : View
    {
        /// <summary>
        /// The default value is a single UCDrawableFeatures instance created along with the
        /// property, and changes flow one way, into the view.
        /// </summary>
        public static readonly BindableProperty DrawFeaturesProperty = BindableProperty.Create("DrawFeatures", typeof(UCDrawableFeatures), typeof(UCDrawable), new UCDrawableFeatures(), BindingMode.OneWay);
        public bool _disposed;
        public string Name = string.Empty;
        public object Param = new object();
        public UCDrawable(string name)
        {
            this.Name = name;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Sets _disposed once and suppresses finalization; it releases nothing else.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
            }
            System.GC.SuppressFinalize(this);
        }

        public UCDrawableFeatures DrawFeatures
        {
            get { return (UCDrawableFeatures)GetValue(DrawFeaturesProperty); }
            set { SetValue(DrawFeaturesProperty, value); }
        }
    }

    public class UCDrawableRenderer : ViewRenderer<UCDrawable, Android.Widget.ImageView>
    {
        /// <summary>
        /// Flat x,y values passed to Canvas.DrawLines, which draws one segment for each four
        /// floats, so consecutive points pair up as segment ends.
        /// </summary>
        private float[] _drawPath = new float[] { };
        private Android.Graphics.Rect _drawRect = new Android.Graphics.Rect();
        private Android.Graphics.Paint _paintLines = new Android.Graphics.Paint() { Color = Android.Graphics.Color.Green, AntiAlias = true, StrokeWidth = 8.0f };
        private Android.Graphics.Paint _paintRunningRect = new Android.Graphics.Paint() { Color = Android.Graphics.Color.Yellow, AntiAlias = true, StrokeWidth = 4.0f };

        public UCDrawableRenderer() : base(SharedForms.Android.MainActivity.Instance)
        {
            // Lets Android call OnDraw for this view group.
            this.SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCDrawable> e)
        {
            base.OnElementChanged(e);

            if (base.Control == null)
            {
                base.SetNativeControl(new Android.Widget.ImageView(SharedForms.Android.MainActivity.Instance));
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            canvas.DrawRect(0, 0, canvas.Width, canvas.Height, new Android.Graphics.Paint { Color = Android.Graphics.Color.Rgb(32, 32, 32) });

            if (_drawPath.Length > 0)
            {
                canvas.DrawLines(_drawPath, _paintLines);
            }

            // A rectangle with zero or negative width is skipped, so an empty RunningRect is not
            // drawn.
            if (_drawRect.Width() > 0)
            {
                canvas.DrawRect(_drawRect, _paintRunningRect);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (this.Element == null || this.Control == null)
                return;

            try
            {
                // Width and height changes return early; only a DrawFeatures change rebuilds the
                // cached drawing data.
                if (e.PropertyName == VisualElement.WidthProperty.PropertyName)
                {
                    return;
                }
                else if (e.PropertyName == VisualElement.HeightProperty.PropertyName)
                {
                    return;
                }
                else if (e.PropertyName == UCDrawable.DrawFeaturesProperty.PropertyName)
                {
                    System.Collections.Generic.List<float> lines = new System.Collections.Generic.List<float>();
                    foreach (var point in Element.DrawFeatures.ConnectionLines)
                    {
                        // Converts units to pixels: with a scaled density of 2, a point at (10, 5)
                        // becomes (20, 10).
                        lines.Add((float)point.X * Resources.DisplayMetrics.ScaledDensity);
                        lines.Add((float)point.Y * Resources.DisplayMetrics.ScaledDensity);
                    }
                    _drawPath = lines.ToArray();
                    _drawRect.Left = (int)(Element.DrawFeatures.RunningRect.X * Resources.DisplayMetrics.ScaledDensity);
                    _drawRect.Top = (int)(Element.DrawFeatures.RunningRect.Top * Resources.DisplayMetrics.ScaledDensity);
                    _drawRect.Right = (int)(Element.DrawFeatures.RunningRect.Right * Resources.DisplayMetrics.ScaledDensity);
                    _drawRect.Bottom = (int)(Element.DrawFeatures.RunningRect.Bottom * Resources.DisplayMetrics.ScaledDensity);

                    // The invalidate is queued on the main thread, so the redraw request is made
                    // from the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.Invalidate();
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged, not rethrown.
                ARC.TALBERELManager.Log("Drawable Renderer Error: {0}", ex);
            }
        }
    }
}
