/*
 * A button that checks every second whether the first entry in TALBERELManager.EZBs is connected
 * and shows the result. When connected it is green and reads "Disconnect"; otherwise it is red and
 * reads "Connect". The timer raises its ticks off the UI thread, so each tick reads the state
 * there and posts the visual change to the main thread. A click grows and fades the button, pushes
 * FormConnection, and then restores the button's look. Dispose stops and releases the timer.
 */
using TALBEREL;
using System;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCButtonConnectionStatus : Button, IDisposable
    {
        /// <summary>
        /// Unknown is only the starting value; each tick replaces it with Connected or Disconnected
        /// before the switch runs.
        /// </summary>
        private enum StateEnum { Unknown, Connected, Disconnected }

        private bool _disposed;
        /// <summary>
        /// Milliseconds, passed straight to the timer; the getter truncates the timer's double
        /// value to an int.
        /// </summary>
        public int Interval { get { return (int)_timer.Interval; } set { _timer.Interval = value; } }
        public string Name = String.Empty;

        /// <summary>
        /// Raises Elapsed on a thread-pool thread, which is why _timer_Elapsed uses
        /// Device.BeginInvokeOnMainThread.
        /// </summary>
        private Timer _timer = new Timer();

        public UCButtonConnectionStatus(string name)
        {
            // The first update comes after one interval, so until then the button keeps its
            // default text and colors.
            _timer.Interval = 1000;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
            this.Clicked += ButtonConnectionStatus_Clicked;
            this.Name = name;
        }

        private async void ButtonConnectionStatus_Clicked(object sender, EventArgs e)
        {
            // Scaling to ten times the size and fading to 0 run at the same time over 250 ms.
            await Task.WhenAll(
                    this.ScaleTo(10, 250),
                    this.FadeTo(0, 250));

            await this.Navigation.PushAsync(new FormConnection());

            // Runs after PushAsync completes, so the button looks normal again when the user
            // navigates back.
            this.Scale = 1;
            this.Opacity = 1;
        } 

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_disposed == false)
                {
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer.Dispose();
                        _timer = null;
                    }                    

                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A tick already queued can still fire after Dispose, and this check ends it early.
            if (_disposed)            
            { return; }            

            var state = StateEnum.Unknown;
            if (TALBERELManager.EZBs[0].IsConnected)
                state = StateEnum.Connected;
            else
                state = StateEnum.Disconnected;

            Device.BeginInvokeOnMainThread(() =>
            {
                // Any exception from the UI update is dropped, so it does not escape the
                // main-thread callback.
                try
                {
                    switch (state)
                    {
                        case StateEnum.Connected:
                            BackgroundColor = Color.Green;
                            TextColor = Color.White;
                            Text = "Disconnect";
                            break;

                        case StateEnum.Disconnected:
                            BackgroundColor = Color.Red;
                            TextColor = Color.White;
                            Text = "Connect";
                            break;
                    }
                }
                catch { }

                return;
            });
        }
    }
}
