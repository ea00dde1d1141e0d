/*
 * Shows a full-screen pose view in which one servo position selector per servo sits over a
 * snapshot image, at control points scaled from an 841 by 511 coordinate space. The constructor
 * builds only an empty white absolute layout. Each appearance clears that layout and rebuilds it
 * from the configuration form passed in, then adds a Back button that pops the page. Errors raised
 * while building are logged and shown in an alert, so they do not propagate out of OnAppearing.
 */
using System;
using System.IO;
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using TALBEREL;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormAutoPositionRealtimePose : ContentPage
    {
        AbsoluteLayout _layoutInterface = null;

        /// <summary>
        /// Supplies the snapshot, servo list and control points; loadUI dereferences it with no
        /// null check.
        /// </summary>
        ConfigurationFormV2 _cf = null;

        public FormAutoPositionRealtimePose(ConfigurationFormV2 cf)
        {
            _cf = cf;

            NavigationPage.SetHasNavigationBar(this, false);

            var mainLayout = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(0) };

            _layoutInterface = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };
            mainLayout.Children.Add(_layoutInterface);

            this.Content = mainLayout;
        }

        protected override void OnAppearing()
        {
            try
            {
                loadUI();
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Error rendering auto position pose: {0}", ex);

                // The alert is posted to the main thread. The page stays open with whatever the
                // layout held when the error was raised.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Pose Interface Error", ex.Message, "Ok");
                });
            }


            // The base handler runs after loading, whether loading succeeded or failed.
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void loadUI()
        {

            // Clearing first means repeated appearances replace the controls instead of stacking
            // duplicates.
            _layoutInterface.Children.Clear();

            _layoutInterface.BackgroundColor = Color.White;
            _layoutInterface.WidthRequest = FormMainMenu._SCREEN_SIZE.Width;
            _layoutInterface.HeightRequest = FormMainMenu._SCREEN_SIZE.Height;

            // Control points use an 841 by 511 coordinate space, scaled here to the layout's
            // requested size, since it is not measured yet.
            float scalarW = TALBEREL.Functions.GetScalarFromRange((int)_layoutInterface.WidthRequest, 841, 0);
            float scalarH = TALBEREL.Functions.GetScalarFromRange((int)_layoutInterface.HeightRequest, 511, 0);

            var img = new Image() { Aspect = Aspect.AspectFit };
            // An empty snapshot (Length 0) falls back to the project's snapshot; a null one throws
            // here and is caught in OnAppearing.
            if (_cf.AutoPositioner.Snapshot.Length > 0)
                img.Source = ImageSource.FromStream(() => new MemoryStream(_cf.AutoPositioner.Snapshot));
            else
                img.Source = ImageSource.FromStream(() => new MemoryStream(FormMainMenu._APP_CONFIG.ValraTia.Snapshot));

            _layoutInterface.Children.Add(img, new Rectangle(0, 0, _layoutInterface.WidthRequest, _layoutInterface.HeightRequest));

            for (int i = 0; i < _cf.AutoPositioner.AutoPositionConfig.Servos.Length; i++)
            {
                var p = _cf.AutoPositioner.AutoPositionConfig.Servos[i];
                // Control points share the servo index, so the points array needs at least as many
                // entries as Servos.
                System.Drawing.Point point = _cf.AutoPositioner.AutoPositionControlPoints[i];

                Rectangle rect = new Rectangle(point.X * scalarW, point.Y * scalarH, 30, 30);

                // The selector is labelled with its servo index.
                var ucsps = new UCServoPositionSelector(i.ToString(), p, Color.Silver, Color.Black);
                _layoutInterface.Children.Add(ucsps, rect);
            }

            var btnBack = new UIButton(" Back ");
            btnBack.Clicked += btn_Clicked;
            // The button is added last, so it draws above the image at the top-left corner.
            _layoutInterface.Children.Add(btnBack, new Point(0, 0));
        }

        private void btn_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
