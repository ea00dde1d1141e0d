/*
 * Shows a full-screen editor for one auto-position frame: a snapshot image fills the page, and one
 * servo position selector is placed for each configured servo at its scaled control point. The
 * constructor only builds an empty absolute layout and hides the page. OnAppearing rebuilds
 * everything through loadUI and then fades the page in. loadUI looks up the frame by title, moves
 * to it, and seeds each selector from the frame's Positions. Each drag of a selector writes its
 * value back into that same frame object, and the Back button pops the page.
 */
using System;

using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Services.AutoPosition;

using TALBEREL;

using Xamarin.Forms;

namespace ARC.Forms.RoboScratch
{
    public class FormEditAutoPositionFrame : ContentPage
    {
        private AutoPositionService _autoPosition;
        private AbsoluteLayout _layoutInterface;
        private AutoPositionFrame _autoPositionFrame;
        private Config.ConfigurationFormV2 _cf = null;
        private string _frameName;
        
        private Label _lblHelpDetails;
        private UIButton _btnBack;

        /// <summary>
        /// Becomes true on the first value change, so the help label fades out only once per page
        /// instance.
        /// </summary>
        private bool _modified;

        public FormEditAutoPositionFrame(AutoPositionService autoPosition, Config.ConfigurationFormV2 cf, string frameName)
		{
            _cf = cf;
            _autoPosition = autoPosition;
            _frameName = frameName;

            // With the navigation bar hidden, the Back button added in loadUI is the page's way
            // out.
            NavigationPage.SetHasNavigationBar(this, false);

            var _mainLayout = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(0) };

            _layoutInterface = new AbsoluteLayout() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };

            _mainLayout.Children.Add(_layoutInterface);
            Content = _mainLayout;

            // The page starts transparent. OnAppearing fades it to 1 and OnDisappearing resets it
            // to 0, so every appearance fades in again.
            this.Opacity = 0;
		}

        /// <summary>
        /// If loadUI throws, the error is logged and shown in an alert, and the page still fades
        /// in. base.OnAppearing runs only after the 500 ms fade has finished.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                loadUI();
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Error rendering auto position pose: {0}", ex);
                // The alert is dispatched onto the main thread because DisplayAlert is a UI call.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Pose Interface Error", ex.Message, "Ok");
                });
            }
            await this.FadeTo(1, 500);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            this.Opacity = 0;
            base.OnDisappearing();
        }

        private void loadUI()
        {
            // The layout is cleared first because loadUI runs on every appearance; without this,
            // the image, selectors and buttons would be added again each time.
            _layoutInterface.Children.Clear();

            _layoutInterface.BackgroundColor = Color.White;
            _layoutInterface.WidthRequest = FormMainMenu._SCREEN_SIZE.Width;
            _layoutInterface.HeightRequest = FormMainMenu._SCREEN_SIZE.Height;

            // Scale factors that map control-point coordinates laid out for an 841x511 area onto
            // the requested layout size, since it is not measured yet.
            float w = Functions.GetScalarFromRange((int)_layoutInterface.WidthRequest, 841, 0);
            float h = Functions.GetScalarFromRange((int)_layoutInterface.HeightRequest, 511, 0);
            
            Image img = new Image { Aspect = Aspect.Fill };

            // The auto positioner's own snapshot is used when it has bytes; otherwise the image
            // falls back to the application config snapshot. Each load of the source opens a fresh
            // MemoryStream over the array.
            if(_cf.AutoPositioner.Snapshot.Length != 0)
                img.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(_cf.AutoPositioner.Snapshot); });
            else
                img.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(FormMainMenu._APP_CONFIG.ValraTia.Snapshot); });

            // The image is added first, so every later child is drawn on top of it.
            _layoutInterface.Children.Add(img, new Rectangle(0, 0, _layoutInterface.WidthRequest, _layoutInterface.HeightRequest), AbsoluteLayoutFlags.None);

            // The frame is looked up by the title passed to the constructor, and MoveToFrame is
            // called with that frame's GUID.
            _autoPositionFrame = _autoPosition.Config.GetFrameByTitle(_frameName);
            _autoPosition.MoveToFrame(_autoPositionFrame.GUID, 25, 3, 0);

            // Servos, AutoPositionControlPoints and the frame's Positions are treated as parallel
            // arrays indexed by i. The index string becomes the selector's name, which
            // b_OnValueChanged parses back to find the slot.
            for (int i = 0; i < _cf.AutoPositioner.AutoPositionConfig.Servos.Length; i++)
            {
                var port = _cf.AutoPositioner.AutoPositionConfig.Servos[i];
                var pt = _cf.AutoPositioner.AutoPositionControlPoints[i];
                // Only the position is scaled; every selector box is a fixed 30 by 30.
                var r = new Xamarin.Forms.Rectangle(pt.X * w, pt.Y * h, 30, 30);

                var ucServoPositionSelector = new ARC.Forms.UC.UCServoPositionSelector(i.ToString(), port, Color.Silver, Color.Black);

                ucServoPositionSelector.Value = _autoPositionFrame.Positions[i];

                // The handler is attached after Value is seeded, so the initial assignment cannot
                // mark the page as modified.
                ucServoPositionSelector.OnValueChanged += b_OnValueChanged;
                _layoutInterface.Children.Add(ucServoPositionSelector, r, AbsoluteLayoutFlags.None);
            }


            _btnBack = new UIButton(" Back "); 
            _btnBack.Clicked += btn_Clicked;
            // The Back button sits at the top-left corner, over the image.
            _layoutInterface.Children.Add(_btnBack, new Point(0, 0));

            _lblHelpDetails = new Label();
            _lblHelpDetails.HorizontalOptions = LayoutOptions.Start;
            _lblHelpDetails.BackgroundColor = Color.FromRgb(64, 64, 64);
            _lblHelpDetails.TextColor = Color.Yellow;
            _lblHelpDetails.Text = "Touch a servo value and drag left/right to adjust the degrees";
            _lblHelpDetails.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            // Places the label 10 units to the right of the back button, updated once the button is
            // laid out.
            _layoutInterface.Children.Add(_lblHelpDetails, new Point(_btnBack.Bounds.Right + 10, 0));
            _btnBack.SizeChanged += (s, e) => AbsoluteLayout.SetLayoutBounds(_lblHelpDetails, new Rectangle(_btnBack.Bounds.Right + 10, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        }

        

        /// <summary>
        /// On the first change, the help label fades out over one second. The sender's name is then
        /// parsed as an index and its value is stored in that slot of the frame. For example, the
        /// selector named "2" writes Positions[2].
        /// </summary>
        void b_OnValueChanged(object sender)
        {
            if (!_modified)
            {
                _lblHelpDetails.FadeTo(0, 1000);
                _modified = true;
            }

            ARC.Forms.UC.UCServoPositionSelector tb = (ARC.Forms.UC.UCServoPositionSelector)sender;

            int i = Convert.ToInt32(tb.Name);
            _autoPositionFrame.Positions[i] = tb.Value;
        }

        /// <summary>
        /// Popping the page triggers OnDisappearing, which resets the opacity for the next visit.
        /// </summary>
        private async void btn_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }
    }
}
