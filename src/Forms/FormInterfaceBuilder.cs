/*
 * Builds a full-screen page from a stored custom interface configuration, placing one control per
 * configured object on an absolute layout scaled from the design size to the screen size. The
 * constructor sizes the layout to the screen and sets its background color. Each time the page
 * appears, loadUI creates the controls, and each time it disappears, unloadUI disposes the
 * recognised control types and empties the layout, so every appearance rebuilds from an empty
 * layout. A failure while building is logged and shown in an alert rather than thrown, leaving any
 * controls added before the failure in place.
 */
using System;
using ARC.Forms.UC;
using TALBEREL;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ARC.Config;
using ARC.Config.Sub;

namespace ARC.Forms
{
    public class FormInterfaceBuilder : ContentPage
    {
        /// <summary>
        /// The configuration the page is built from: the constructor reads its background color,
        /// and loadUI reads its design width and height and its list of interface objects.
        /// </summary>
        ConfigurationFormV2 _cf = null;
        /// <summary>
        /// The single layout every control is placed in; its WidthRequest and HeightRequest hold
        /// the screen size and are the target that the design coordinates are scaled to.
        /// </summary>
        AbsoluteLayout _layoutInterface;

        public FormInterfaceBuilder(ConfigurationFormV2 cf)
        {
            _cf = cf;
            // With the navigation bar hidden, the page has no built-in way back, which is why
            // loadUI adds a fallback back icon when the design has no back-button object.
            NavigationPage.SetHasNavigationBar(this, false);
            
            var ScrollViewContent = new StackLayout();
            ScrollViewContent.Orientation = StackOrientation.Vertical;
            ScrollViewContent.Padding = new Thickness(0);

            _layoutInterface = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };

            _layoutInterface.BackgroundColor = ColorHelper.FromRgba(_cf.InterfaceBuilderCfg.BGColor);
            // loadUI reads these requested sizes back, not the measured Width and Height, because
            // the measured values are not set until the first layout pass.
            _layoutInterface.WidthRequest = FormMainMenu._SCREEN_SIZE.Width;
            _layoutInterface.HeightRequest = FormMainMenu._SCREEN_SIZE.Height;

            // add the layout to the scrollview content
            ScrollViewContent.Children.Add(_layoutInterface);

            // set scrollview content with our contents
            this.Content = ScrollViewContent;
        }

        protected override void OnAppearing()
        {
            try
            {
                // loadUI adds to the layout without clearing it first, so it relies on
                // OnDisappearing having emptied the layout; otherwise each appearance would stack
                // a second copy of every control.
                loadUI();
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Error rendering custom interface: {0}", ex);

                // The alert is posted to the main thread and not awaited, so base.OnAppearing
                // still runs straight after a failure.
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("Interface Error", ex.Message, "Ok"));
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Controls are disposed and removed on every disappearance, so coming back to the page
            // builds fresh controls from the configuration.
            unloadUI();
            base.OnDisappearing();
        }

        /// <summary>
        /// Disposes all controls
        /// </summary>
        void unloadUI()
        {
            // Dispatch compares exact runtime types, so an instance of a subclass of a listed type
            // is not disposed; children of other types, such as the background image and the
            // fallback back icon, are only removed by the Clear below.
            foreach (var c in _layoutInterface.Children)
            {
                if (c.GetType() == typeof(UCButtonConnectionStatus))
                {
                    ((UCButtonConnectionStatus)c).Dispose();
                }
                else if (c.GetType() == typeof(UCButtonCSharp))
                {
                    ((UCButtonCSharp)c).Dispose();
                }
                else if (c.GetType() == typeof(UCCameraViewPort))
                {
                    ((UCCameraViewPort)c).Dispose();
                }
                else if (c.GetType() == typeof(UCImageButtonCSharp))
                {
                    ((UCImageButtonCSharp)c).Dispose();
                }
                else if (c.GetType() == typeof(UCBackButton))
                {
                    ((UCBackButton)c).Dispose();
                }
                else if (c.GetType() == typeof(UCLabelCSharp))
                {
                    ((UCLabelCSharp)c).Dispose();
                }
                else if (c.GetType() == typeof(UCLabelScript))
                {
                    ((UCLabelScript)c).Dispose();
                }
                else if (c.GetType() == typeof(UCTrackBarCSharpScript))
                {
                    ((UCTrackBarCSharpScript)c).Dispose();
                }
                else if (c.GetType() == typeof(UCServoPositionSelector))
                {
                    ((UCServoPositionSelector)c).Dispose();
                }
                else if (c.GetType() == typeof(UCServoSlide))
                {
                    ((UCServoSlide)c).Dispose();
                }
                else if (c.GetType() == typeof(CheckboxScript))
                {
                    ((CheckboxScript)c).Dispose();
                }
                else if (c.GetType() == typeof(UCServoPad))
                {
                    ((UCServoPad)c).Dispose();
                }
                else if (c.GetType() == typeof(UCJoystickPad))
                {
                    ((UCJoystickPad)c).Dispose();
                }
                else if (c.GetType() == typeof(UCCombobox))
                {
                    ((UCCombobox)c).Dispose();
                }
            }

            // Clearing happens after the loop rather than inside it, because removing children
            // during the foreach would change the collection being enumerated.
            _layoutInterface.Children.Clear();
        }

        void loadUI()
        {
            // The screen-width-to-design-width ratio scales X and width; the height ratio scales Y
            // and height. Example: a 400-wide design on a 1200-wide layout gives 3, so Left 50
            // becomes 150.
            float widthRatio = Functions.GetScalarFromRange((int)_layoutInterface.WidthRequest, _cf.Width, 0);
            float heightRatio = Functions.GetScalarFromRange((int)_layoutInterface.HeightRequest, _cf.Height, 0);

            // load any images into the background
            if(_cf.InterfaceBuilderCfg.BGImage.Length> 0)
            {
                // The background image is added before any configured object, so every control
                // placed later is drawn on top of it; the stream lambda builds a new MemoryStream
                // over the stored bytes each time the source is loaded.
                var image = new Xamarin.Forms.Image();
                image.Aspect = Aspect.Fill;
                image.Source = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(_cf.InterfaceBuilderCfg.BGImage));
                // The requested size, as for the ratios: Width and Height are still -1 before the
                // first layout pass.
                _layoutInterface.Children.Add(image, new Xamarin.Forms.Rectangle(0,0,this._layoutInterface.WidthRequest,this._layoutInterface.HeightRequest));
            }

            // record if we found a back button:
            // this will prevent the default back button from being displayed
            bool didFindBackButton = false;

            // Each object's box is scaled by the two ratios and truncated to whole numbers: with
            // widthRatio 3 and heightRatio 2, Left 10, Top 20, Width 100, Height 40 becomes (30,
            // 40, 300, 80). An object whose type matches no branch below is skipped without a
            // message.
            foreach(var cfg in _cf.InterfaceBuilderCfg.InterfaceBuilderCfgObjects)
            {
                // fix any ratio difference
                var layoutRectangle = new Xamarin.Forms.Rectangle((int)(cfg.Left * widthRatio), (int)(cfg.Top * heightRatio), (int)(cfg.Width * widthRatio), (int)(cfg.Height * heightRatio));

                #region Button
                if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Button)
                {
                    var btn = new UCButtonCSharp(cfg.GUID);
                    btn.Text = cfg.Text;
                    btn.ColorBGStopped = ColorHelper.FromRgba(cfg.BGColor);
                    btn.ColorFGStopped = ColorHelper.FromRgba(cfg.FGColor);
                    // The stopped and running colors are kept on the button; the visible
                    // background and text colors set next start out equal to the stopped pair.
                    btn.ColorBGRunning = ColorHelper.FromRgba(cfg.BGRunningColor);

                    btn.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    btn.TextColor = ColorHelper.FromRgba(cfg.FGColor);
                    btn.BorderColor = ColorHelper.FromRgba(cfg.BorderColor);
                    btn.CornerRadius = cfg.BorderRadius;
                    btn.BorderWidth = cfg.BorderWidth;
                    // Font sizes scale by heightRatio alone, so FontSize 12 with a height ratio of
                    // 1.5 gives 18 regardless of the width ratio.
                    btn.Font = Xamarin.Forms.Font.SystemFontOfSize((cfg.FontSize * heightRatio));
                    btn.Script = cfg.ScriptOnClickDef;
                    _layoutInterface.Children.Add(btn, layoutRectangle);
                }
                #endregion
                #region Image Button
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.ImageButton)
                {
                    var btn = new UCImageButtonCSharp(cfg.GUID);
                    btn.Script = cfg.ScriptOnClickDef;

                    // Both images are read from the object's stored byte arrays, each load opening
                    // a new MemoryStream over those bytes.
                    btn.ImageRunning = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(cfg.ImageRunning));
                    btn.ImageStopped = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(cfg.ImageStopped));
                  
                    _layoutInterface.Children.Add(btn, layoutRectangle);
                }
                #endregion
                #region Back Button
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Back)
                {
                    var btn = new UCBackButton(cfg.GUID);
                    btn.ImageStopped = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(cfg.ImageStopped));

                    _layoutInterface.Children.Add(btn, layoutRectangle);

                    // A design that places its own back button suppresses the fallback icon added
                    // after the loop.
                    didFindBackButton = true;
                }
                #endregion
                #region Slider
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Slider)
                {
                    var trk = new UCTrackBarCSharpScript(cfg.GUID);
                    trk.Maximum = cfg.MaxValue;
                    trk.Minimum = cfg.MinValue;
                    // SliderValue is set from DefaultValue after the bounds, giving the slider its
                    // starting position inside the configured range.
                    trk.SliderValue = cfg.DefaultValue;
                    trk.VariableName = cfg.VariableName;
                    trk.Script = cfg.ScriptOnChangeDef;
                    trk.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    _layoutInterface.Children.Add(trk, layoutRectangle);
                }
                #endregion
                #region Label
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Label)
                {
                    var btn = new UCLabelCSharp(cfg.GUID);
                    btn.Text = cfg.Text;
                    btn.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    btn.TextColor = ColorHelper.FromRgba(cfg.FGColor);
                    btn.FontSize = cfg.FontSize * heightRatio;
                    _layoutInterface.Children.Add(btn, layoutRectangle);
                }
                #endregion
                #region ScriptLabel
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.ScriptLabel)
                {
                    var scriptLabel = new UCLabelScript(cfg.GUID);
                    // For a script label the object's Text is used as the script rather than as
                    // display text; UpdateDisplay is called once before the control is added, and
                    // RefreshMS sets its Interval.
                    scriptLabel.Script = cfg.Text;
                    scriptLabel.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    scriptLabel.TextColor = ColorHelper.FromRgba(cfg.FGColor);
                    scriptLabel.FontSize = cfg.FontSize * heightRatio;
                    scriptLabel.Interval = cfg.RefreshMS;
                    scriptLabel.UpdateDisplay();
                    _layoutInterface.Children.Add(scriptLabel, layoutRectangle);
                }
                #endregion
                #region ConnectionStatus
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.ConnectionStatus)
                {
                    var btn = new UCButtonConnectionStatus(cfg.GUID);
                    btn.Text = cfg.Text;
                    // RefreshMS also sets this status button's Interval, as it does for the script
                    // label.
                    btn.Interval = cfg.RefreshMS;
                    btn.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    btn.TextColor = ColorHelper.FromRgba(cfg.FGColor);
                    btn.Font = Xamarin.Forms.Font.SystemFontOfSize((cfg.FontSize * heightRatio));
                    _layoutInterface.Children.Add(btn, layoutRectangle);
                }
                #endregion
                #region Camera
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Camera)
                {
                    // The camera control named by CameraTitle is used for the viewport, else the
                    // project's first.
                    if (FormMainMenu.DoesConfigurationFormTypeExist("CameraDevice"))
                    {
                        var cameras = FormMainMenu.GetConfigurationFormByType("CameraDevice");
                        var cc = Array.Find(cameras, m => m.Title.Equals(cfg.CameraTitle, StringComparison.InvariantCultureIgnoreCase)) ?? cameras[0];
                        var ucCameraViewPort = new UCCameraViewPort(cfg.GUID, cc, true);

                        _layoutInterface.Children.Add(ucCameraViewPort, layoutRectangle);

                        // for auto start feature; this will auto start the camera if it's connected
                        if(TALBERELManager.EZBs[0].IsConnected)
                        {
                            // The camera starts only if the first connection is already connected
                            // when the interface loads; otherwise the viewport is added without
                            // being started.
                            ucCameraViewPort.StartCamera();
                        }
                    }
                    else
                    {
                        // In this case no viewport is added at all, so the object's box stays
                        // empty.
                        TALBERELManager.Log("There is a Camera added to the mobile interface but there is no Camera Control in the project.");
                    }
                }
                #endregion
                #region Servo
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Servo)
                {
                    var positionSelector = new UCServoPositionSelector(cfg.GUID, cfg);
                    _layoutInterface.Children.Add(positionSelector, layoutRectangle);
                }
                #endregion
                #region ServoSlide
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.ServoSlide)
                {
                    var servoSlide = new UCServoSlide(cfg.GUID, cfg.MinValue, cfg.MaxValue);
                    servoSlide.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    // The slide takes its port from the object's second servo setting, and its
                    // range from the object's minimum and maximum values.
                    servoSlide.ServoPort = cfg.ServoPort2.Port;

                    // Rotation turns the control about its centre, so width and height are swapped
                    // and the box is moved to keep its centre, to make the rotated slider fill the
                    // designed box.
                    if (cfg.Orientation == InterfaceBuilderCfgObject.OrientiationEnum.Vertical)
                    {
                        // rotate the object and then swap it's width and height
                        servoSlide.Rotation = -90;

                        var w = layoutRectangle.Width;
                        var h = layoutRectangle.Height;

                        // Example: a vertical box at X 100, Y 50, 40 wide and 200 tall becomes X
                        // 20, Y 130, 200 wide and 40 tall; both boxes centre on (120, 150), so the
                        // slider rotated by -90 degrees covers the designed box.
                        layoutRectangle.X += (w - h) / 2;
                        layoutRectangle.Y += (h - w) / 2;
                        layoutRectangle.Width = h;
                        layoutRectangle.Height = w;
                       
                    }

                    _layoutInterface.Children.Add(servoSlide, layoutRectangle);
                }
                #endregion
                #region Checkbox
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Checkbox)
                {
                    var checkbox = new CheckboxScript(cfg);

                    _layoutInterface.Children.Add(checkbox, layoutRectangle);
                }
                #endregion
                #region ServoPad
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.ServoPad)
                {
                    // The servo pad and joystick pad receive both ratios so they can scale their
                    // own contents; the other controls get only the scaled outer box.
                    var pad = new UCServoPad(cfg, widthRatio, heightRatio);

                    _layoutInterface.Children.Add(pad, layoutRectangle);
                }
                #endregion
                #region JoystickPad
                else if (cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.JoystickPad)
                {
                    var pad = new UCJoystickPad(cfg, widthRatio, heightRatio);

                    _layoutInterface.Children.Add(pad, layoutRectangle);
                }

                #endregion
                #region Combobox
                else if(cfg.InterfaceBuilderCfgObjectType == InterfaceBuilderCfgObject.InterfaceBuilderCfgObjectTypeEnum.Combobox)
                {
                    // The combobox takes its other settings from the whole object and gets its two
                    // colors set here.
                    var combobox = new UCCombobox(cfg);
                    combobox.BackgroundColor = ColorHelper.FromRgba(cfg.BGColor);
                    combobox.TextColor = ColorHelper.FromRgba(cfg.FGColor);
                    _layoutInterface.Children.Add(combobox, layoutRectangle);
                }
                #endregion
            }

            // add a back button to all interfaces 
            // so the user can go back without a navigationbar
            if(didFindBackButton == false)
            {
                // create a back button and set the click event to back
                var img = new Xamarin.Forms.Image();
                img.VerticalOptions = LayoutOptions.Start;
                img.HorizontalOptions = LayoutOptions.Start;
                // The icon is loaded from an embedded resource by name rather than from the
                // configuration.
                img.Source = Xamarin.Forms.ImageSource.FromResource("ARC.backIcon.png");
                img.Aspect = Aspect.Fill;
                img.IsOpaque = true;
                img.Opacity = 0.7;
                img.Margin = new Thickness(0);
                img.WidthRequest = 30;
                img.HeightRequest = 30;
                // Tapping the icon pops this page, which triggers OnDisappearing and so disposes
                // the controls.
                img.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => await Navigation.PopAsync()) });
                // The icon is added last at the top-left corner with its own 30 by 30 requested
                // size, so it is drawn above any control placed in that corner.
                _layoutInterface.Children.Add(img,new Point(0,0));
            }
        }
    }
}
