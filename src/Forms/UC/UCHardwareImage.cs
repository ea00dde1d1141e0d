/*
 * Xamarin.Forms view that holds a JPEG byte array in a one-way bindable property, empty by
 * default, which its Android renderer decodes and displays.
 */
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCHardwareImage : View
    {
        public UCHardwareImage()
        {
        }

        public static readonly BindableProperty JPEGDataProperty = BindableProperty.Create(
            "SetJPEGData", typeof(byte[]), typeof(UCHardwareImage), defaultValue: new byte[0], defaultBindingMode: BindingMode.OneWay);
        public byte[] SetJPEGData
        {
            get { return (byte[])GetValue(JPEGDataProperty); }
            set { SetValue(JPEGDataProperty, value); }
        }
    }
}
