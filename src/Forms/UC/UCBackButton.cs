/*
 * An image button that pops the current page off its navigation stack when clicked, showing the
 * image given through ImageStopped on a transparent background.
 */
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCBackButton : ImageButton, IDisposable
    {
        bool _disposed = false;

        /// <summary>
        /// Write-only: assigning an image sets the button source and clears the background, so only
        /// the image shows.
        /// </summary>
        public Xamarin.Forms.ImageSource ImageStopped
        {
            set
            {
                base.Source = value;
                BackgroundColor = Color.Transparent;
            }
        }

        public string Name = string.Empty;

        public UCBackButton(string name)
            : base()
        {
            Aspect = Aspect.Fill;
            
            Name = name;

            Clicked += UCBackButton_Clicked;
        }

        async void UCBackButton_Clicked(object sender, EventArgs e)
        {
            // Uses the navigation stack of the page that hosts the button, so a click returns to
            // the previous page.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Dispose it
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose it
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Clears the gesture recognizers only once; the Clicked handler stays attached.
            if (disposing)
            {
                if (!_disposed)
                {
                    GestureRecognizers.Clear();

                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }
    }

}
