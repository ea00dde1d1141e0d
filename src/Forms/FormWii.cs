/*
 * A page that acts as an on-screen Wii remote. Each of its buttons starts a configured script on
 * the ScriptManager executor named by the form title, and a timer polls the device accelerometer
 * every 100 ms. Home toggles tracking and starts the matching tracking start or stop script. While
 * tracking, tilt either drives two servos directly or, with servo mode off, starts the
 * accelerometer script when Functions.Diff reports enough change on an axis. With servo mode off,
 * X and Y are also written to script variables on every tick, tracking or not. The accelerometer
 * and timer exist only between OnAppearing and OnDisappearing.
 */
using System;
using Xamarin.Forms;
using ARC.Config;
using ARC.Forms.UIHelpers;
using System.Timers;
using TALBEREL;
using ARC.Scripting;

namespace ARC.Forms
{
    public class FormWii : FormMaster
    {
        ConfigurationFormV2 _cf;
        UIButton btnA;
        UIButton btnB;
        UIButton btnMinus;
        UIButton btnPlus;
        UIButton btnHome;
        UIButton btnOne;
        UIButton btnTwo;
        UILabel lblDetails;

        /// <summary>
        /// Started in OnAppearing and disposed in OnDisappearing. Each timer tick reads X and Y
        /// from it.
        /// </summary>
        Accel _accel;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
        /// label updates in the tick are posted to the main thread.
        /// </summary>
        Timer _timer;

        /// <summary>
        /// The accelerometer is started before the timer so the first tick has a sensor to read.
        /// After that, the whole layout rotates a quarter turn (-90 degrees) over 500 ms.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _accel = new Accel();
            _accel.Start();

            _timer = new Timer();
            _timer.Elapsed += _timer_Elapsed;
            _timer.Interval = 100;
            _timer.Start();

            await mainLayout.RotateTo(-90, 500);

        }



        /// <summary>
        /// The timer is stopped before the accelerometer is released, because every tick reads
        /// _accel.
        /// </summary>
        protected override void OnDisappearing()
        {
            _timer.Stop();
            _timer.Dispose();
            _timer = null;

            _accel.Dispose();
            _accel = null;

            base.OnDisappearing();
        }

        /// <summary>
        /// Only Home toggles this flag. It gates servo output and the accelerometer script in the
        /// timer, but not the variable writes.
        /// </summary>
        bool _isTracking = false;

        public FormWii(ConfigurationFormV2 cf)
        {
            _cf = cf;
            this.BackgroundColor = Color.FromHex("442E5F");

            mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var lbl = new UILabel(_cf.Title, NamedSize.Medium)
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            mainLayout.Children.Add(lbl);

            var btnBack = new UIButton(" Back ") { HorizontalOptions = LayoutOptions.Center, BorderColor= Constants.COLOR_BLUE, BorderWidth=1 };
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            lblDetails = new UILabel("Accel details", NamedSize.Small) 
            { HorizontalOptions = LayoutOptions.Center, TextColor=Color.Red };
            mainLayout.Children.Add(lblDetails);

            btnA = new UIButton("A") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnA.Clicked += btnA_Click;
            mainLayout.Children.Add(btnA);

            btnB = new UIButton("B") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnB.Clicked += btnB_Click;
            mainLayout.Children.Add(btnB);

            mainLayout.Children.Add(new UC.UCJoystickWithButtons());



            StackLayout sl = new StackLayout();

            sl.Orientation = StackOrientation.Horizontal;
            sl.HorizontalOptions = LayoutOptions.Center;
            mainLayout.Children.Add(sl);

            btnMinus = new UIButton("-") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnMinus.Clicked += btnMinus_Click;
            sl.Children.Add(btnMinus);

            btnHome = new UIButton(" home ") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnHome.BackgroundColor = Color.Red;
            btnHome.Clicked += btnHome_Click;
            sl.Children.Add(btnHome);

            btnPlus = new UIButton("+") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnPlus.Clicked += btnPlus_Click;
            sl.Children.Add(btnPlus);

            btnOne = new UIButton("1") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnOne.Clicked += btnOne_Click;
            mainLayout.Children.Add(btnOne);

            btnTwo = new UIButton("2") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BorderWidth = 1 };
            btnTwo.Clicked += btnTwo_Click;
            mainLayout.Children.Add(btnTwo);

            ScrollView sv = new ScrollView();
            sv.HorizontalOptions = LayoutOptions.FillAndExpand;
            sv.VerticalOptions = LayoutOptions.FillAndExpand;
            sv.Content = mainLayout;


            this.Content = sv;

        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        void btnTwo_Click(object sender, EventArgs e)
        {
            // Each button handler follows this pattern: it starts its configured WiiRemote script
            // asynchronously on the executor keyed by the form title, without waiting for it.
            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiButton2);
        }

        void btnOne_Click(object sender, EventArgs e)
        {
            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiButton1);
        }

        void btnPlus_Click(object sender, EventArgs e)
        {
            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiButtonPlus);
        }

        /// <summary>
        /// Flips tracking. The label and Home button turn green while tracking and red when not,
        /// and the matching start or stop script runs.
        /// </summary>
        void btnHome_Click(object sender, EventArgs e)
        {

            _isTracking = !_isTracking;

            if (_isTracking)
            {
                lblDetails.TextColor = Color.Green;
                btnHome.BackgroundColor = Color.Green;
                ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiTrackingStart);
            }
            else
            {
                lblDetails.TextColor = Color.Red;
                btnHome.BackgroundColor = Color.Red;
                ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiTrackingStop);
            }

        }

        void btnMinus_Click(object sender, EventArgs e)
        {
            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiButtonMinus);
        }

        void btnB_Click(object sender, EventArgs e)
        {
            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiButtonB);
        }

        void btnA_Click(object sender, EventArgs e)
        {
            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiButtonA);
        }

        /// <summary>
        /// These hold the value at the last script trigger for each axis, not the last sample. Both
        /// start at 0 and are updated only when the accelerometer script is started.
        /// </summary>
        decimal _lastAccelX = 0;
        decimal _lastAccelY = 0;

        /// <summary>
        /// Serialises tick bodies, since System.Timers can raise Elapsed again before a previous
        /// call has finished.
        /// </summary>
        private object _syncLock = new object();

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            decimal x;
            decimal y;

            lock (_syncLock)
            {
                // The readings are copied into locals so the lambda queued for the UI thread shows
                // this tick's values.
                x = _accel.X;
                y = _accel.Y;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Three decimal places, e.g. 0.12345 is shown as "0.123".
                    lblDetails.Text = string.Format("x = {0:0.000}, y = {1:0.000}", x, y);
                });

                // In script mode the variables update on every tick, even while tracking is off.
                if (_cf.WiiRemote.WiiUseAccelerometerServos == false)
                {
                    VariableManager.SetVariable(_cf.WiiRemote.WiiAccelVariableX, x);
                    VariableManager.SetVariable(_cf.WiiRemote.WiiAccelVariableY, y);
                }

                // In servo mode this is true on every tracking tick. Otherwise X must differ from
                // the value at the last trigger, and Diff, given the sensitivity, then decides
                // whether to fire. Each comparison is against that stored value, not the previous
                // tick.
                if ((_cf.WiiRemote.WiiUseAccelerometerServos || _lastAccelX != x) && _isTracking)
                {
                    if (_cf.WiiRemote.WiiUseAccelerometerServos)
                    {
                        // Maps tilt in the range -1 to 1 onto the servo's range. In this mode
                        // there is no change test, so the servo is sent a position on every
                        // tick while tracking.
                        TALBERELManager.SetServoPositionScalar(_cf.WiiRemote.ServoWiiX, -1, 1, (float)x);
                    }
                    else
                    {
                        if (Functions.Diff(_cf.WiiRemote.WiiAccelSensitivity, x, _lastAccelX))
                        {
                            _lastAccelX = x;
                            // X and Y start the same ScriptWiiAccel script, so a tick where both
                            // axes pass the test starts it twice.
                            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiAccel);
                        }
                    }
                }

                // Mirrors the X branch, using ServoWiiY and the Y axis's own stored trigger value.
                if ((_cf.WiiRemote.WiiUseAccelerometerServos || _lastAccelY != y) && _isTracking)
                {
                    if (_cf.WiiRemote.WiiUseAccelerometerServos)
                    {
                        TALBERELManager.SetServoPositionScalar(_cf.WiiRemote.ServoWiiY, -1, 1, (float)y);
                    }
                    else
                    {
                        if (Functions.Diff(_cf.WiiRemote.WiiAccelSensitivity, y, _lastAccelY))
                        {
                            _lastAccelY = y;
                            ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.WiiRemote.ScriptWiiAccel);
                        }
                    }

                }
            }

        }

    }

}
