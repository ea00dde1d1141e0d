/*
 * Android renderer that shows a UCHardwareImage as a stretched ImageView. When an element is
 * attached, it first shows a JPEG read from an embedded resource in the assembly that holds
 * FormMainMenu. After that, each change of the element's JPEG property decodes the new bytes and
 * replaces the bitmap.
 */
using System;
using Android.Graphics;
using Android.Widget;
using ARC.Forms.UC;
using SharedForms.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(UCHardwareImage), typeof(UCHardwareImageRenderer))]
namespace ARC.Forms.UC
{
    public class UCHardwareImageRenderer : ViewRenderer<UCHardwareImage, ImageView>
    {
        public UCHardwareImageRenderer() : base(MainActivity.Instance)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<UCHardwareImage> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(new ImageView(global::SharedForms.Android.MainActivity.Instance));
            }

            if (e.OldElement != null)
            {
            }

            if (e.NewElement != null)
            {
                Control.SetScaleType(ImageView.ScaleType.FitXy);

                // The resource is copied into a MemoryStream because BitmapFactory.DecodeByteArray
                // needs the whole image as one byte array.
                using (System.IO.Stream stream = typeof(FormMainMenu).Assembly.GetManifestResourceStream("ARC.CameraStub.jpg"))
                {
                    using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
                    {
                        stream.CopyTo(memStream);
                        byte[] bmpData = memStream.ToArray();
                        using (var bitmap = BitmapFactory.DecodeByteArray(bmpData, 0, bmpData.Length))
                        {
                            Control.SetImageBitmap(bitmap);
                        }
                    }
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Property changes can arrive before the native control exists or after the element is
            // detached, and both cases are ignored.
            if (Element == null || Control == null) return;

            if (e.PropertyName == UCHardwareImage.JPEGDataProperty.PropertyName)
            {
                // An empty array, including the default, is skipped, so the picture already shown
                // (at first the embedded one) stays in place.
                if (Element.SetJPEGData.Length > 0)
                {
                    using (var bitmap = BitmapFactory.DecodeByteArray(Element.SetJPEGData, 0, Element.SetJPEGData.Length))
                    {
                        Control.SetImageBitmap(bitmap);
                    }
                }
            }
        }

    }
}
