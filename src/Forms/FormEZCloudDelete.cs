/*
 * Shows a countdown page for one stored project and then deletes that project. Appearing starts a
 * repeating two-second timer. Each tick grows the title and spins the status label. The third tick
 * deletes the project by its Id, clears the main menu's loaded-project fields if they point at it,
 * and returns to the navigation root. Pressing Cancel before that tick stops the timer and pops
 * the page, and disappearing stops and disposes the timer.
 */
using System;
using Xamarin.Forms;


using ARC;
using ARC.Forms.UIHelpers;

namespace ARC.Forms
{
    public class FormEZCloudDelete : FormMaster
    {
        private ProjectStorageManager.ProjectStorageDetails _pd = null;

        private string _email = String.Empty;
        private string _password = String.Empty;

        private System.Timers.Timer _timer;
        private UILabel _lblDeleting;
        private UILabel _lblTitle;

        /// <summary>
        /// Counts timer ticks. Deletion happens only when it reads 2, which is the third tick,
        /// about six seconds after appearing; any later ticks just keep incrementing it.
        /// </summary>
        private int _cntr = 0;
        private UIButton _btnCancel;

        public FormEZCloudDelete(ProjectStorageManager.ProjectStorageDetails pd)
            : base()
        {
            _pd = pd;

            _lblTitle = new UILabel(pd.Filename, NamedSize.Large);
            _lblTitle.FontAttributes = FontAttributes.Bold;
            _lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(_lblTitle);

            _lblDeleting = new UILabel(String.Empty, NamedSize.Large);
            _lblDeleting.Text = "Uninstalling...";
            _lblDeleting.HorizontalOptions = LayoutOptions.CenterAndExpand;
            _lblDeleting.VerticalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(_lblDeleting);

            _btnCancel = new UIButton("Cancel");
            _btnCancel.HorizontalOptions = LayoutOptions.Start;
            _btnCancel.Clicked += Cancel_Clicked;
            mainLayout.Children.Add(_btnCancel);

            Content = mainLayout;
        }

        protected override void OnAppearing()
        {
            // A new timer is created on every appearance, and OnDisappearing disposes it, so each
            // appearance owns exactly one timer.
            _timer = new System.Timers.Timer();
            _timer.Elapsed += _timer_Elapsed;
            _timer.Interval = 2000;
            _timer.AutoReset = true;
            _timer.Start();

            _lblDeleting.RotateXTo(_lblDeleting.RotationX + 360, 1000, Easing.Linear);
            base.OnAppearing();
        }

        /// <summary>
        /// Runs on a timer thread, so every UI change goes through Device.BeginInvokeOnMainThread,
        /// while the deletion itself runs directly on this thread.
        /// </summary>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Each tick adds 0.2 to the title scale, animated over the 2000 ms interval, so
                // after two ticks the scale is 1.4.
                _lblTitle.ScaleTo(_lblTitle.Scale + .2, (uint)_timer.Interval);
                _lblDeleting.RotateXTo(_lblDeleting.RotationX + 360, 1000, Easing.Linear);
            });

            if (_cntr == 2)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Hidden before deleting so the page can no longer be cancelled once removal
                    // has begun.
                    _btnCancel.IsVisible = false;
                });

                ProjectStorageManager.DeleteProject(_pd.Id);

                // If the removed project is the one the main menu has loaded, its config is
                // cleared, its file Id is set to -1 and its action type is set to NA.
                if (FormMainMenu._FileId == _pd.Id)
                {
                    FormMainMenu._APP_CONFIG = null;
                    FormMainMenu._FileId = -1;
                    FormMainMenu._ActionType = FormMainMenu.ActionTypesEnum.NA;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await FormMainMenu._NavigationPage.PopToRootAsync();
                });
            }
            _cntr++;
        }

        protected override void OnDisappearing()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            base.OnDisappearing();
        }

        void Cancel_Clicked(object sender, EventArgs e)
        {
            // Stopping the timer before the pop keeps the third tick, and with it the deletion,
            // from firing.
            _timer.Stop();

            Button btn = (Button)sender;
            btn.RotateXTo(360, 500);

            Navigation.PopAsync();
        }
    }
}
