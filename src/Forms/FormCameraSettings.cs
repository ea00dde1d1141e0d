/*
 * A page that shows a live camera view next to a tracking-type picker and one settings panel for
 * each tracking mode. Choosing a picker entry sends the matching camera control command through
 * UCCameraViewPort.SendCommand for the shared configuration, then updateSettingPage leaves only
 * the matching panel visible. On appearing, the picker is set from the configuration's tracking
 * flags before the camera starts, and the camera stops when the page disappears. Both camera
 * tracking events update a coloured status label on the main thread. Whenever the horizontal row
 * resizes, the camera view is resized to half the row's width at a 16:9 ratio.
 */
using System;
using ARC.Forms.CameraSettings;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormCameraSettings : FormMaster
    {
        /// <summary>
        /// Configuration shared with the camera viewport, all four settings panels and every
        /// SendCommand call; it also supplies the tracking flags and the maximum frame count.
        /// </summary>
        ARC.Config.ConfigurationFormV2 _cf;

        UCCameraViewPort _camera;
        /// <summary>
        /// Its items carry TrackingTypeEnum values, and SelectedValue is cast back to that enum in
        /// two places, so every item added must be an enum value.
        /// </summary>
        UILabelPickerRow _trackingType;

        ColorTracking _settingColorTracking;
        FaceTracking _settingFaceTracking;
        GlyphTracking _settingGlyphTracking;
        MultiColorTracking _settingMultiColorTracking;
        UILabel _lblTracking;


        public FormCameraSettings(ARC.Config.ConfigurationFormV2 cf)
            : base()
        {
            _cf = cf;

            UIButton btnBack = new UIButton("Back")
            {
                HorizontalOptions = LayoutOptions.Start
            };
            btnBack.Clicked += btnBack_Clicked;
            this.mainLayout.Children.Add(btnBack);

            StackLayout slHorizontal = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Runs on every size change of the row, so the camera's size follows rotation and
            // window resizes.
            slHorizontal.SizeChanged += SlHorizontal_SizeChanged;
            this.mainLayout.Children.Add(slHorizontal);

            StackLayout slCamera = new StackLayout()
            {
                Orientation = StackOrientation.Vertical, 
            };
            slHorizontal.Children.Add(slCamera);

            _camera = new UCCameraViewPort(cf.Title, cf, false);
            _camera.OnTrackingStatus += _camera_OnTrackingStatus;
            _camera.OnTrackingCountStatus += _camera_OnTrackingCountStatus;
            slCamera.Children.Add(_camera);

            _lblTracking = new UILabel(string.Empty, NamedSize.Default);
            // Calling the handler directly sets the label to "Not Tracking (0)" in black before
            // the camera raises any event.
            _camera_OnTrackingStatus(false);
            slCamera.Children.Add(_lblTracking);


            StackLayout slRow = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                Orientation = StackOrientation.Vertical
            };
            slHorizontal.Children.Add(slRow);

            _trackingType = new UILabelPickerRow("Tracking Type:", NamedSize.Default);
            _trackingType.Picker.SelectedIndexChanged += trackingType_SelectedIndexChanged;
            // Enum.GetValues returns values sorted by value, so the picker lists None, Color,
            // Face, MultiColor, Glyph in declaration order.
            foreach (TrackingTypeEnum ttype in Enum.GetValues(typeof(TrackingTypeEnum)))
            {
                _trackingType.Picker.AddItem(ttype.ToString(), ttype);
            }
            slRow.Children.Add(_trackingType);

            // All panels are added visible; updateSettingPage decides which one stays shown.
            _settingColorTracking = new ColorTracking(_cf);
            slRow.Children.Add(_settingColorTracking);

            _settingFaceTracking = new FaceTracking(_cf);
            slRow.Children.Add(_settingFaceTracking);

            _settingGlyphTracking = new GlyphTracking(_cf);
            slRow.Children.Add(_settingGlyphTracking);

            _settingMultiColorTracking = new MultiColorTracking(_cf);
            slRow.Children.Add(_settingMultiColorTracking);

            this.Content = this.mainLayout;
        }


        /// <summary>
        /// The label is only changed inside a call posted to the main thread, whichever thread
        /// raised the camera event.
        /// </summary>
        void updateTrackingStatus(bool isTracking, int frameCnt)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (isTracking)
                {
                    _lblTracking.Text = string.Format("Tracking ({0})", frameCnt);
                    _lblTracking.TextColor = Color.Green;
                }
                else
                {
                    _lblTracking.Text = string.Format("Not Tracking ({0})", frameCnt);
                    _lblTracking.TextColor = Color.Black;
                }
            });
        }

        /// <summary>
        /// This event carries only a frame count, so the tracking state is read from the viewport
        /// itself.
        /// </summary>
        void _camera_OnTrackingCountStatus(int foundFrameCount)
        {
            updateTrackingStatus(_camera.IsTracking, foundFrameCount);
        }

        /// <summary>
        /// When tracking starts, the label shows the configured maximum frame count; for example, a
        /// maximum of 5 gives a green "Tracking (5)". When tracking is lost, the label shows "Not
        /// Tracking (0)".
        /// </summary>
        void _camera_OnTrackingStatus(bool isTracking)
        {
            if (isTracking)
                updateTrackingStatus(isTracking, _cf.CameraDevice.CameraScriptFrameCountMax);
            else
                updateTrackingStatus(isTracking, 0);
        }

        void trackingType_SelectedIndexChanged(object sender, EventArgs e)
        {
            TrackingTypeEnum type = (TrackingTypeEnum)_trackingType.Picker.SelectedValue;

            // Each non-None value maps to its own tracking command, and None disables tracking;
            // the panels are refreshed in every case.
            if (type == TrackingTypeEnum.None)
            {
                UCCameraViewPort.SendCommand(_cf, ARC.Scripting.ControlCommands.CameraDisableTracking);
            }
            else if (type == TrackingTypeEnum.Color)
            {
                UCCameraViewPort.SendCommand(_cf, ARC.Scripting.ControlCommands.CameraColorTracking);
            }
            else if (type == TrackingTypeEnum.Face)
            {
                UCCameraViewPort.SendCommand(_cf, ARC.Scripting.ControlCommands.CameraFaceTracking);
            }
            else if (type == TrackingTypeEnum.Glyph)
            {
                UCCameraViewPort.SendCommand(_cf, ARC.Scripting.ControlCommands.CameraGlyphTracking);
            }
            else if (type == TrackingTypeEnum.MultiColor)
            {
                UCCameraViewPort.SendCommand(_cf, ARC.Scripting.ControlCommands.CameraMultiColorTracking);
            }

            updateSettingPage();
        }

        void SlHorizontal_SizeChanged(object sender, EventArgs e)
        {
            StackLayout sl = (StackLayout)sender;
            // Example: a row 800 units wide gives a camera 400 wide and 400 × 0.5625 = 225 high,
            // which is a 16:9 ratio.
            _camera.WidthRequest = sl.Width / 2;
            _camera.HeightRequest = (_camera.WidthRequest) * .5625;
        }

        protected override void OnAppearing()
        {
            // The checks run in a fixed order: Color, custom colour (shown as MultiColor), Face,
            // then Glyph. If several flags are set, the first one wins; for example, Color and
            // Face both true selects Color. If no flag is set, None is chosen.
            if (_cf.CameraDevice.CameraTrackingColor)
                _trackingType.Picker.SelectedValue = TrackingTypeEnum.Color;
            else if (_cf.CameraDevice.CameraTrackingCustomColor)
                _trackingType.Picker.SelectedValue = TrackingTypeEnum.MultiColor;
            else if (_cf.CameraDevice.CameraTrackingFace)
                _trackingType.Picker.SelectedValue = TrackingTypeEnum.Face;
            else if (_cf.CameraDevice.CameraTrackingGlyph)
                _trackingType.Picker.SelectedValue = TrackingTypeEnum.Glyph;
            else
                _trackingType.Picker.SelectedValue = TrackingTypeEnum.None;

            // Called here so the visible panel matches the picker before the camera starts.
            updateSettingPage();

            _camera.StartCamera();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Stops the camera whenever the page leaves the screen; OnAppearing starts it again.
            _camera.StopCamera();

            base.OnDisappearing();
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Hides all four panels, then shows at most one. None matches no branch, so it leaves
        /// every panel hidden.
        /// </summary>
        void updateSettingPage()
        {
            TrackingTypeEnum type = (TrackingTypeEnum)_trackingType.Picker.SelectedValue;

            _settingColorTracking.IsVisible = false;
            _settingFaceTracking.IsVisible = false;
            _settingGlyphTracking.IsVisible = false;
            _settingMultiColorTracking.IsVisible = false;

            if (type == TrackingTypeEnum.Color)
            {
                _settingColorTracking.IsVisible = true;
            }
            else if (type == TrackingTypeEnum.Face)
            {
                _settingFaceTracking.IsVisible = true;
            }
            else if (type == TrackingTypeEnum.Glyph)
            {
                _settingGlyphTracking.IsVisible = true;
            }
            else if (type == TrackingTypeEnum.MultiColor)
            {
                _settingMultiColorTracking.IsVisible = true;
            }
        }

        /// <summary>
        /// Values run from 0 to 4. Their declared order sets the picker order, and each value is
        /// checked by name elsewhere.
        /// </summary>
        enum TrackingTypeEnum : int
        {
            None,
            Color,
            Face,
            MultiColor,
            Glyph
        }
    }
}
