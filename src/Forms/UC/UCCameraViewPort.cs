/*
 * Streams JPEG frames from the first connected board into this image view and, when any supported
 * detector is enabled in the shared camera configuration, analyses frames on a background thread.
 * Each frame is shown on the main thread. The first frame that arrives while no tracker thread is
 * marked running is handed to threadTracker, which decodes it, recomputes the thirds grid, runs
 * the enabled detectors, then sorts and caps the results and publishes them as script variables.
 * The first detection after sorting then drives servo or locomotion tracking, and a found/lost
 * frame counter raises tracking events and optional scripts. The configuration object _cf is
 * shared state: the static SendCommand changes its flags and every view bound to it acts on the
 * change at its next analysed frame.
 */
using ARC.Config;
using ARC.Config.Sub;
using ARC.Scripting;
using ARC.Scripting.EZScript;
using TALBEREL;
using TALBEREL.CameraDetection;
using TALBEREL.Classes;
using NanoJpeg;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using static ARC.Scripting.EZScript.Helper;

namespace ARC.Forms.UC
{
    /// <summary>
    /// A view that can be tapped to start the camera or open its settings. Dispose detaches it from
    /// the video source, stops the video and marks the camera inactive.
    /// </summary>
    public class UCCameraViewPort : UCHardwareImage, IDisposable
    {
        #region Events

        /// <summary>
        /// Signature for OnTrackingStatus, which gets true when tracking is confirmed and false
        /// when it is dropped.
        /// </summary>
        public delegate void OnTrackingStatusHandler(bool isTracking);
        /// <summary>
        /// Raised on the tracker thread or on the video frame callback, with no marshalling to the
        /// UI thread, so handlers that touch views must post to the main thread themselves.
        /// </summary>
        public event OnTrackingStatusHandler? OnTrackingStatus;

        /// <summary>
        /// Signature for OnTrackingCountStatus. Its argument counts up while a target is being
        /// confirmed and counts down while a confirmed target is missing.
        /// </summary>
        public delegate void OnTrackingCountStatusHandler(int foundFrameCount);
        /// <summary>
        /// While acquiring, the argument is the found-frame count. With a CameraScriptFrameCountMax
        /// of 5, it reports 1, 2, 3, 4 and 5, and tracking starts at 5. While tracking, it is the
        /// number of frames left before loss: two empty frames report 4 and then 3.
        /// </summary>
        public event OnTrackingCountStatusHandler? OnTrackingCountStatus;

        #endregion

        #region Fields and Properties

        /// <summary>
        /// When false, tapping a running camera does nothing. When true, the tap stops the camera
        /// and opens the settings page.
        /// </summary>
        bool _allowCameraSettings = false;

        /// <summary>
        /// Reflects the confirmed found/lost state from the frame counters, not whether the latest
        /// frame contained anything.
        /// </summary>
        public bool IsTracking => _currentlyTracking;
        /// <summary>
        /// Set once from the constructor argument. Nothing else in this class reads it.
        /// </summary>
        public string Name = string.Empty;

        /// <summary>
        /// cf must not be null, because its CameraDevice is read immediately. Each view gets its
        /// own set of detector instances but shares cf with anything else holding the same object.
        /// </summary>
        public UCCameraViewPort(string name, ConfigurationFormV2 cf, bool allowCameraSettings)
        {
            _cf = cf;
            _allowCameraSettings = allowCameraSettings;
            _colorDetection = new ColorDetection();
            _glyphDetection = new GlyphDetection();
            _customColorDetection = new CustomColorDetection();
            _customColorCbCrDetection = new CustomYCbCrColorDetection();
            _faceDetection = new FaceDetection();
            _video = new EZBv4Video();
            _video.OnImageDataReady += _video_OnImageDataReady;
            _video.OnStop += _video_OnStop;

            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Xamarin.Forms.Command(() => Click())
            });

            Name = name;

            // Resets every published camera variable to a neutral value (false, 0 or empty) so
            // scripts that read them before the first analysed frame see defined values.
            // Per-object variables with a numeric suffix are not reset here.
            VariableManager.SetVariable(cf.CameraDevice.VariableTrackingStatus, false);
            VariableManager.SetVariable(cf.CameraDevice.VariableCenterX, 0);
            VariableManager.SetVariable(cf.CameraDevice.VariableCenterY, 0);
            VariableManager.SetVariable(_cf.CameraDevice.VariableWidth, 0);
            VariableManager.SetVariable(_cf.CameraDevice.VariableHeight, 0);
            VariableManager.SetVariable(_cf.CameraDevice.VariableQRCode, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableHorizontalQuadrant, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableVerticalQuadrant, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableColor, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableObjectName, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableQRCode, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableTrackingType, "");
            VariableManager.SetVariable(_cf.CameraDevice.VariableCameraActive, false);
            VariableManager.SetVariable(_cf.CameraDevice.VariableObjectCount, 0);
            VariableManager.SetVariable(_cf.CameraDevice.VariableGlyphNumber, 0);

            // Mirroring is done with view rotation rather than by changing the pixels. Flipping on
            // Y turns the view 180 degrees about its horizontal axis, flipping on X turns it about
            // the vertical axis, and XY does both. Any other RotateFlipType value leaves the view
            // as it is.
            if (_cf.CameraDevice.Rotate == RotateFlipType.RotateNoneFlipY)
            {
                RotationX = 180;
            }
            else if (_cf.CameraDevice.Rotate == RotateFlipType.RotateNoneFlipX)
            {
                RotationY = 180;
            }
            else if (_cf.CameraDevice.Rotate == RotateFlipType.RotateNoneFlipXY)
            {
                RotationY = 180;
                RotationX = 180;
            }
        }

        #endregion
        #region Functions


        /// <summary>
        /// Confirmed tracking state. It becomes true after CameraScriptFrameCountMax found frames
        /// and false after the same number of consecutive empty frames, or at once when every
        /// detector is switched off.
        /// </summary>
        bool _currentlyTracking = false;
        /// <summary>
        /// Set whenever movement tracking handles a detection, even if no movement command was
        /// issued. Read once the detections disappear so that a single GoStop is sent.
        /// </summary>
        bool _weMoved = false;
        /// <summary>
        /// Consecutive empty frames while tracking. Any frame with a detection resets it to 0.
        /// </summary>
        int _missFrameCnt = 0;
        /// <summary>
        /// Frames with detections seen while not tracking. An empty frame in that phase does not
        /// reset it, so with a maximum of 3 the sequence found, empty, found, found starts tracking
        /// on the fourth frame. It is cleared when tracking is lost or switched off.
        /// </summary>
        int _foundFrameCnt = 0;
        /// <summary>
        /// Set at the start of threadTracker and cleared in its finally block. The frame handler
        /// reads it to decide whether a frame is analysed or only displayed.
        /// </summary>
        bool _isThreadTrackerRunning = false;
        /// <summary>
        /// The last glyph whose script logic ran. It is not reset when glyphs leave the view, so
        /// the same glyph leaving and returning does not start its script again.
        /// </summary>
        ObjectLocation.GlyphEnum _lastGlyph = ObjectLocation.GlyphEnum.None;

        /// <summary>
        /// Any detector threadTracker handles: colour, glyph, custom colour, YCbCr and face.
        /// </summary>
        private bool IsTrackingSet
        {
            // Only these five flags start the tracker thread. Motion, QR code, object and custom
            // Haar tracking, which SendCommand can switch on, do not count here, so on their own
            // they leave frames unanalysed.
            get
            {
                return (_cf.CameraDevice.CameraTrackingColor ||
                        _cf.CameraDevice.CameraTrackingGlyph ||
                        _cf.CameraDevice.CameraTrackingCustomColor ||
                        _cf.CameraDevice.CameraTrackingCustomCbCrColor ||
                        _cf.CameraDevice.CameraTrackingFace);
            }
        }

        /// <summary>
        /// async void because it awaits page navigation from a gesture command. Exceptions thrown
        /// after the await are not returned to a caller.
        /// </summary>
        async void Click()
        {
            // _video is null after Dispose, so a tap on a disposed view is ignored.
            if (_video == null) return;
            if (!_video.IsRunning)
            {
                StartCamera();
            }
            else
            {
                // The camera is stopped before the settings page is pushed. It is not restarted
                // here when that page closes.
                if (_allowCameraSettings)
                {
                    StopCamera();
                    await Navigation.PushAsync(new FormCameraSettings(_cf));
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every viewport. The first view of any kind to receive a frame
        /// saves it and clears the flag for all of them.
        /// </summary>
        public static bool SaveNextImage = false;
        /// <summary>
        /// Created in the constructor and set to null by Dispose.
        /// </summary>
        private EZBv4Video _video;
        /// <summary>
        /// Counts every frame received since construction. Together with _startTime, it gives the
        /// average rate logged in Dispose.
        /// </summary>
        int _cameraCnt = 0;
        /// <summary>
        /// Reset on each successful StartCamera, while _cameraCnt keeps counting, so the logged
        /// average divides all frames by the time since the latest start.
        /// </summary>
        DateTime _startTime = DateTime.Now;


        #region Video Events

        /// <summary>
        /// Once disposed, the handler returns at once, so a stop arriving late does not touch
        /// variables or the view.
        /// </summary>
        private void _video_OnStop()
        {
            if (_disposed) return;
            VariableManager.SetVariable(_cf.CameraDevice.VariableCameraActive, false);
            Device.BeginInvokeOnMainThread(() =>
            {
                // The placeholder image is read from the embedded resource on every stop and
                // copied into a byte array, because SetJPEGData takes the whole JPEG as bytes.
                using (Stream stream = typeof(FormMainMenu).Assembly.GetManifestResourceStream("ARC.CameraStub.jpg"))
                {
                    using (MemoryStream memstream = new MemoryStream())
                    {
                        stream.CopyTo(memstream);
                        byte[] data = memstream.ToArray();
                        SetJPEGData = (data);
                        return;
                    }
                }
            });
        }
        /// <summary>
        /// Clears the active variable even when the video is not running, so scripts see the camera
        /// as inactive after any call.
        /// </summary>
        public void StopCamera()
        {
            VariableManager.SetVariable(_cf.CameraDevice.VariableCameraActive, false);
            if (_video.IsRunning) _video.Stop();
        }
        /// <summary>
        /// Returns early if the video is already running, so repeated taps or CameraStart commands
        /// do not restart it.
        /// </summary>
        public void StartCamera()
        {
            if (_video.IsRunning) return;
            // Always uses the first board in TALBERELManager.EZBs. This read happens outside the
            // try block, so only failures thrown by Start itself are logged below.
            var endpoint = TALBERELManager.EZBs[0].ConnectedEndPointAddress;
            try
            {
                _video.Start(TALBERELManager.EZBs[0], endpoint, 24);
                _startTime = DateTime.Now;
                VariableManager.SetVariable(_cf.CameraDevice.VariableCameraActive, true);
            }
            catch (Exception ex)
            {
                // A failed start is logged and swallowed. The active variable and _startTime keep
                // their previous values.
                TALBERELManager.Log(string.Format("Unable to connect to camera at {0} because {1}", endpoint, ex.Message));
            }
        }

        /// <summary>
        /// Called for every received frame. The steps run in this order: an optional snapshot, the
        /// frame count, the display update, and then either a tracker start or a reset of tracking
        /// state. The same byte array goes to the display and to the tracker thread.
        /// </summary>
        private void _video_OnImageDataReady(byte[] data)
        {
            if (_disposed) return;
            try
            {
                // A snapshot is taken from the next frame after SaveNextImage is set by the
                // CameraSnapshot command.
                if (SaveNextImage)
                {
                    try
                    {
                        if (!Directory.Exists(Constants.MY_PICTURES_FOLDER))
                            Directory.CreateDirectory(Constants.MY_PICTURES_FOLDER);


                        // The file name is the current DateTime ticks, so each snapshot gets a new
                        // name in the pictures folder, which is created when missing.
                        File.WriteAllBytes(Path.Combine(Constants.MY_PICTURES_FOLDER, string.Format("{0}.jpg", DateTime.Now.Ticks)), data);
                    }
                    catch (Exception ex)
                    {
                        TALBERELManager.Log(string.Format("Snapsnot error: {0}", ex.ToString()));
                    }


                    // Cleared whether or not the write succeeded, so a failed snapshot is not
                    // retried on the next frame.
                    SaveNextImage = false;
                }

                // Counted before display and tracking, so frames that are only displayed still add
                // to the rate logged in Dispose.
                _cameraCnt++;

                // The display update is posted to the main thread and does not wait, so analysis
                // of the same frame can start before the image is shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetJPEGData = (data);
                    return;
                });


                // A new thread is created for each analysed frame. Frames arriving while a tracker
                // thread is marked running are displayed but never analysed, so the analysed rate
                // depends on how long detection and movement delays take.
                if (IsTrackingSet && !_isThreadTrackerRunning)
                {
                    ParameterizedThreadStart threadTrackerStart = new ParameterizedThreadStart(threadTracker);
                    var trackerThread = new Thread(threadTrackerStart);
                    trackerThread.Name = "Thread Tracker";
                    trackerThread.Start(data);
                }
                else if (!IsTrackingSet && _currentlyTracking)
                {
                    VariableManager.SetVariable(_cf.CameraDevice.VariableTrackingStatus, false);
                    _missFrameCnt = 0;
                    _foundFrameCnt = 0;
                    _currentlyTracking = false;
                    OnTrackingStatus?.Invoke(_currentlyTracking);
                }
            }
            catch (Exception ex)
            {
                // Any exception in this handler, including from the display post or thread start,
                // is logged and that frame is skipped.
                TALBERELManager.Log("Video image error from OnImageDataready: {0}", ex);
            }
        }

        /// <summary>
        /// Index 0 writes the base variable name, and later objects get a numeric suffix. For a
        /// variable X, object 0 writes X, object 1 writes X_1 and object 2 writes X_2.
        /// </summary>
        void setVariable(int index, string variable, object value)
        {
            if (index == 0)
                VariableManager.SetVariable(variable, value);
            else
                VariableManager.SetVariable(string.Format("{0}_{1}", variable, index), value);
        }

        /// <summary>
        /// Runs on its own thread with one JPEG frame as its argument. It decodes the frame, finds
        /// and publishes objects, updates found/lost state, and then moves servos or the robot
        /// toward the first object. Any exception is logged, and the running flag is always cleared
        /// so the next frame can be analysed.
        /// </summary>
        private void threadTracker(object o)
        {

            try
            {
                _isThreadTrackerRunning = true;
                // The argument is always the byte array passed by _video_OnImageDataReady.
                byte[] data = (byte[])o;
                List<ObjectLocation> objectLocations = new List<ObjectLocation>();

                using (var njImage = new NJImage())
                {
                    // The decoded image supplies the width and height used for the grid, servo
                    // ranges and speed remapping. Face detection receives the raw bytes instead.
                    njImage.Decode(data);
                    // The thirds grid is recomputed from each frame's size and written into the
                    // shared configuration, where GetHorizontalLocation and GetVerticalLocation
                    // read it. For a 320 by 240 frame, left is 106 and right is 214, while top is
                    // 80 and bottom is 160.
                    _cf.CameraDevice.CameraLeftQuad2 = njImage.Width / 3;
                    _cf.CameraDevice.CameraRightQuad2 = njImage.Width - _cf.CameraDevice.CameraLeftQuad2;
                    _cf.CameraDevice.CameraTopQuad2 = njImage.Height / 3;
                    _cf.CameraDevice.CameraBottomQuad2 = njImage.Height - _cf.CameraDevice.CameraTopQuad2;

                    // Detector results are concatenated in this order: glyph, colour, custom
                    // colour, YCbCr and face. That order is what remains when no sort is chosen.
                    if (_cf.CameraDevice.CameraTrackingGlyph)
                    {
                        objectLocations.AddRange(_glyphDetection.GetGlyphDetection(this, njImage));
                    }

                    // The configured brightness is cast to byte before being passed to the colour
                    // detector.
                    if (_cf.CameraDevice.CameraTrackingColor)
                        objectLocations.AddRange(_colorDetection.GetObjectLocationByColor(this, njImage,
                            _cf.CameraDevice.CameraColorTrackColor,
                            _cf.CameraDevice.CameraColorTrackSize,
                            (byte)_cf.CameraDevice.CameraColorTrackBrightness));

                    if (_cf.CameraDevice.CameraTrackingCustomColor)
                    {
                        // Each enabled custom colour configuration is run separately and can add
                        // several objects. Disabled ones are skipped.
                        foreach (var config in _cf.CameraDevice.CustomColorConfigs)
                        {
                            if (!config.Enabled) continue;
                            objectLocations.AddRange(_customColorDetection.GetObjectLocationByColor(this, njImage, config));
                        }
                    }
                    if (_cf.CameraDevice.CameraTrackingCustomCbCrColor)
                    {
                        foreach (var config in _cf.CameraDevice.CustomYCbCrColorConfigs)
                        {
                            if (!config.Enabled) continue;
                            objectLocations.AddRange(_customColorCbCrDetection.GetObjectLocationByColor(this, njImage, config));
                        }
                    }
                    // Face detection works from the JPEG bytes rather than from the decoded
                    // njImage.
                    if (_cf.CameraDevice.CameraTrackingFace)
                        objectLocations.AddRange(_faceDetection.GetObjectLocation(this, data));

                    // OrderBy is a stable sort, so objects with equal centres keep their detection
                    // order. In the Reverse variants, ties come out in reversed order.
                    if (_cf.CameraDevice.SortBlobsBy == CameraDevice.SortBlobs.BottomToTop)
                    {
                        // Sorting by descending CenterY puts the lowest object in the frame first,
                        // because image Y grows downward.
                        objectLocations = objectLocations.OrderBy(ol => ol.CenterY).Reverse().ToList();
                    }
                    else if (_cf.CameraDevice.SortBlobsBy == CameraDevice.SortBlobs.TopToBottom)
                    {
                        objectLocations = objectLocations.OrderBy(ol => ol.CenterY).ToList();
                    }
                    else if (_cf.CameraDevice.SortBlobsBy == CameraDevice.SortBlobs.LeftToRight)
                    {
                        objectLocations = objectLocations.OrderBy(ol => ol.CenterX).ToList();
                    }
                    else if (_cf.CameraDevice.SortBlobsBy == CameraDevice.SortBlobs.RightToLeft)
                    {
                        objectLocations = objectLocations.OrderBy(ol => ol.CenterX).Reverse().ToList();
                    }
                    else if (_cf.CameraDevice.SortBlobsBy == CameraDevice.SortBlobs.SmallToLarge)
                    {
                        // SmallToLarge only reverses the list as the detectors produced it and
                        // compares no sizes. Any sort value not handled here keeps the detection
                        // order.
                        objectLocations.Reverse();
                    }

                    // The published count is capped. With 5 detections and a maximum of 3, the
                    // count is 3 and only objects 0 to 2 are written. Suffixed variables from
                    // earlier frames with more objects are not cleared.
                    VariableManager.SetVariable(_cf.CameraDevice.VariableObjectCount,
                        Math.Min(objectLocations.Count, _cf.CameraDevice.CameraObjectCountMax));

                    // When there are no detections or the maximum is 0, nothing is written in this
                    // loop, and every per-object variable keeps the value from the last frame that
                    // had one.
                    for (var i = 0; i < Math.Min(objectLocations.Count, _cf.CameraDevice.CameraObjectCountMax); i++)
                    {
                        var objectLocation = objectLocations[i];
                        // Only the type-specific variable depends on the tracking type. The
                        // location, size and type variables below are written for every object.
                        if (objectLocation.TrackingType == ObjectLocation.TrackingTypeEnum.Glyph)
                        {
                            setVariable(i, _cf.CameraDevice.VariableGlyphNumber, (int)objectLocation.Glyph);
                            // Glyph scripts start only when the glyph differs from _lastGlyph, so
                            // a glyph that stays in view starts its script once and not on every
                            // frame.
                            if (_lastGlyph != objectLocation.Glyph)
                            {
                                _lastGlyph = objectLocation.Glyph;

                                // The script runs only when that glyph has one.
                                if (objectLocation.Glyph == ObjectLocation.GlyphEnum.Glyph_1 && _cf.CameraDevice.ScriptGlyph1.ToString() != string.Empty)
                                {
                                    ARC.Scripting.ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.CameraDevice.ScriptGlyph1);
                                }
                                else if (objectLocation.Glyph == ObjectLocation.GlyphEnum.Glyph_2 && _cf.CameraDevice.ScriptGlyph2.ToString() != string.Empty)
                                {
                                    ARC.Scripting.ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.CameraDevice.ScriptGlyph2);
                                }
                                else if (objectLocation.Glyph == ObjectLocation.GlyphEnum.Glyph_3 && _cf.CameraDevice.ScriptGlyph3.ToString() != string.Empty)
                                {
                                    ARC.Scripting.ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.CameraDevice.ScriptGlyph3);
                                }
                                else if (objectLocation.Glyph == ObjectLocation.GlyphEnum.Glyph_4 && _cf.CameraDevice.ScriptGlyph4.ToString() != string.Empty)
                                {
                                    ARC.Scripting.ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.CameraDevice.ScriptGlyph4);
                                }
                            }
                        }
                        else if (objectLocation.TrackingType == ObjectLocation.TrackingTypeEnum.Object)
                        {
                            // Object detections publish their name. Colour, multi-colour and CbCr
                            // detections below all share the colour variable.
                            setVariable(i, _cf.CameraDevice.VariableObjectName, objectLocation
                                .ObjectName);
                        }
                        else if (objectLocation.TrackingType == ObjectLocation.TrackingTypeEnum.Color)
                        {
                            setVariable(i, _cf.CameraDevice.VariableColor, objectLocation.ColorName);
                        }
                        else if (objectLocation.TrackingType == ObjectLocation.TrackingTypeEnum.MultiColor)
                        {
                            setVariable(i, _cf.CameraDevice.VariableColor, objectLocation.ColorName);
                        }
                        else if (objectLocation.TrackingType == ObjectLocation.TrackingTypeEnum.CbCr)
                        {
                            setVariable(i, _cf.CameraDevice.VariableColor, objectLocation.ColorName);
                        }

                        // The quadrant values are the location enums as reported by the detector.
                        // SetVariable receives the enum value itself, while the tracking type is
                        // converted to a string.
                        setVariable(i, _cf.CameraDevice.VariableHorizontalQuadrant, objectLocation.HorizontalLocation);
                        setVariable(i, _cf.CameraDevice.VariableVerticalQuadrant, objectLocation.VerticalLocation);
                        setVariable(i, _cf.CameraDevice.VariableTrackingType, objectLocation.TrackingType.ToString());

                        // Centre, size and top-left corner come from the detection in image pixel
                        // coordinates.
                        setVariable(i, _cf.CameraDevice.VariableCenterX, objectLocation.CenterX);
                        setVariable(i, _cf.CameraDevice.VariableCenterY, objectLocation.CenterY);
                        setVariable(i, _cf.CameraDevice.VariableWidth, objectLocation.Rect.Width);
                        setVariable(i, _cf.CameraDevice.VariableHeight, objectLocation.Rect.Height);
                        setVariable(i, _cf.CameraDevice.VariableLeft, objectLocation.Rect.X);
                        setVariable(i, _cf.CameraDevice.VariableTop, objectLocation.Rect.Y);
                    }

                    //Call the OnTrackingStatusHandler when we start and stop tracking
                    if (objectLocations.Count == 0 && _currentlyTracking)
                    {
                        // With a maximum of 5, the misses report 4, 3, 2, 1 and 0, and the fifth
                        // miss drops tracking. A maximum of 1 or less drops tracking on the first
                        // empty frame.
                        _missFrameCnt++;
                        OnTrackingCountStatus?.Invoke(_cf.CameraDevice.CameraScriptFrameCountMax - _missFrameCnt);

                        // On loss, the found counter is reset so acquisition starts again from
                        // zero. The lost script runs only if it is non-empty and tracking scripts
                        // are enabled.
                        if (_missFrameCnt >= _cf.CameraDevice.CameraScriptFrameCountMax)
                        {
                            _foundFrameCnt = 0;
                            _currentlyTracking = false;
                            VariableManager.SetVariable(_cf.CameraDevice.VariableTrackingStatus, false);
                            OnTrackingStatus?.Invoke(_currentlyTracking);
                            // The script is started asynchronously on the executor named by the
                            // configuration title, so the tracker thread does not wait for it.
                            if (_cf.CameraDevice.ScriptObjectLost.ToString() != string.Empty &&
                                _cf.CameraDevice.CameraUseTrackingScripts)
                                ARC.Scripting.ScriptManager.GetExecutor(_cf.Title)
                                    .StartScriptASync(_cf.CameraDevice.ScriptObjectLost);
                        }
                    }

                    if (objectLocations.Count != 0)
                    {
                        // Any detection clears the miss count, so a confirmed target survives
                        // isolated empty frames as long as fewer than the maximum come in a row.
                        _missFrameCnt = 0;
                        if (!_currentlyTracking)
                        {
                            // While already tracking, found frames change no counter other than
                            // the miss reset above.
                            _foundFrameCnt++;
                            OnTrackingCountStatus?.Invoke(_foundFrameCnt);

                            // With a maximum of 3, tracking becomes true on the third found frame.
                            // The found script follows the same non-empty and tracking-scripts
                            // rules as the lost script.
                            if (_foundFrameCnt >= _cf.CameraDevice.CameraScriptFrameCountMax)
                            {
                                _currentlyTracking = true;
                                VariableManager.SetVariable(_cf.CameraDevice.VariableTrackingStatus, true);
                                OnTrackingStatus?.Invoke(_currentlyTracking);
                                if (_cf.CameraDevice.ScriptObjectFound.ToString() != string.Empty &&
                                    _cf.CameraDevice.CameraUseTrackingScripts)
                                    ARC.Scripting.ScriptManager.GetExecutor(_cf.Title)
                                        .StartScriptASync(_cf.CameraDevice.ScriptObjectFound);
                            }
                        }
                    }

                    // Servo tracking follows only the first object after sorting, so the sort
                    // setting decides which target is followed.
                    if (objectLocations.Count != 0 && _cf.CameraDevice.CameraServoTracking)
                    {
                        var objectLocation = objectLocations[0];
                        // Position mode passes the object centre together with the 0 to width and
                        // 0 to height ranges, so the horizontal and vertical servos are set from
                        // where the object sits in the frame.
                        if (_cf.CameraDevice.CameraPositionTracking)
                        {
                            TALBERELManager.SetServoPositionScalar(_cf.CameraDevice.CameraServoHorizontal, 0, njImage.Width,
                                objectLocation.CenterX);
                            TALBERELManager.SetServoPositionScalar(_cf.CameraDevice.CameraServoVertical, 0, njImage.Height,
                                objectLocation.CenterY);
                        }
                        else
                        {
                            // Relative mode without grid lines compares against the image centre
                            // with no dead zone. An object left of or above centre gets the
                            // positive increment, and one at or past centre gets the negative
                            // increment, so the servos step on every analysed frame.
                            if (!_cf.CameraDevice.CameraUseGridLines)
                            {
                                var horizontalCenter = njImage.Width / 2;
                                var verticalCenter = njImage.Height / 2;
                                // For a 320 pixel width the centre is 160: a CenterX of 159 steps
                                // positive, while 160 or more steps negative.
                                if (objectLocation.CenterX < horizontalCenter)
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoHorizontal,
                                        _cf.CameraDevice.CameraServoHorizontalIncrement);
                                }
                                else
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoHorizontal,
                                        -_cf.CameraDevice.CameraServoHorizontalIncrement);
                                }

                                if (objectLocation.CenterY < verticalCenter)
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoVertical,
                                        _cf.CameraDevice.CameraServoVerticalIncrement);
                                }
                                else
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoVertical,
                                        -_cf.CameraDevice.CameraServoVerticalIncrement);
                                }
                            }
                            else
                            {
                                // With grid lines, only objects in the outer thirds move the
                                // servos. The Middle location on either axis leaves that servo
                                // where it is.
                                if (objectLocation.HorizontalLocation == ObjectLocation.HorizontalLocationEnum.Left)
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoHorizontal,
                                        _cf.CameraDevice.CameraServoHorizontalIncrement);
                                }
                                else if (objectLocation.HorizontalLocation == ObjectLocation.HorizontalLocationEnum.Right)
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoHorizontal,
                                        -_cf.CameraDevice.CameraServoHorizontalIncrement);
                                }

                                if (objectLocation.VerticalLocation == ObjectLocation.VerticalLocationEnum.Top)
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoVertical, _cf.CameraDevice.CameraServoVerticalIncrement);
                                }
                                else if (objectLocation.VerticalLocation == ObjectLocation.VerticalLocationEnum.Bottom)
                                {
                                    TALBERELManager.SetServoIncrement(_cf.CameraDevice.CameraServoVertical, -_cf.CameraDevice.CameraServoVerticalIncrement);
                                }
                            }
                        }
                    }

                    //Camera Tracking Left Right Forward
                    if (objectLocations.Count != 0 && _cf.CameraDevice.CameraMovementTracking)
                    {
                        // Movement tracking also follows only the first sorted object. Left/right
                        // and forward branches exclude each other for one object because they need
                        // different horizontal locations.
                        var objectLocation = objectLocations[0];
                        // Any movement is remembered, so that it can be stopped when the target
                        // is gone.
                        _weMoved = true;

                        //Track Left and Right
                        if (_cf.CameraDevice.CameraAllowLeftRightMovement)
                        {
                            // An object in the left third turns the robot left. Without speed
                            // control the movement manager's default left turn is used.
                            if (objectLocation.HorizontalLocation == ObjectLocation.HorizontalLocationEnum.Left)
                            {
                                if (_cf.CameraDevice.ControlMovementSpeed)
                                {
                                    if (_cf.CameraDevice.UseDynamicTurnSpeed)
                                    {
                                        // The arguments pair the 0 to CameraLeftQuad2 pixel range
                                        // with the range from the minimum to the full left turning
                                        // speed. The result is cast to int for the comparison
                                        // below and to byte for the wheel speed.
                                        var speed = TALBEREL.Functions.RemapScalar(objectLocation.CenterX, 0, _cf.CameraDevice.CameraLeftQuad2,
                                                                            _cf.CameraDevice.MovementSpeedTurningLeftMin, _cf.CameraDevice.MovementSpeedTurningLeft);
                                        // When the computed speed is not the minimum, the robot
                                        // curves by driving forward with the left wheel at that
                                        // speed and the right wheel at the full turning speed.
                                        // When it equals the minimum, it pivots left at the full
                                        // turning speed.
                                        if ((int)speed != _cf.CameraDevice.MovementSpeedTurningLeftMin)
                                            TALBERELManager.MovementManager.GoForward((byte)speed, _cf.CameraDevice.MovementSpeedTurningLeft);
                                        else
                                            TALBERELManager.MovementManager.GoLeft(_cf.CameraDevice.MovementSpeedTurningLeft);
                                    }
                                    else
                                        TALBERELManager.MovementManager.GoLeft(_cf.CameraDevice.MovementSpeedTurningLeft);
                                }
                                else
                                    TALBERELManager.MovementManager.GoLeft();
                                // With a movement delay, the tracker thread sleeps and then stops.
                                // During the sleep the running flag stays set, so incoming frames
                                // are shown but not analysed.
                                if (_cf.CameraDevice.UseMovementDelay)
                                {
                                    Thread.Sleep(_cf.CameraDevice.CameraMovementTrackingDelay);
                                    TALBERELManager.MovementManager.GoStop();
                                }
                            }
                            else if (objectLocation.HorizontalLocation == ObjectLocation.HorizontalLocationEnum.Right)
                            {
                                if (_cf.CameraDevice.ControlMovementSpeed)
                                {
                                    if (_cf.CameraDevice.UseDynamicTurnSpeed)
                                    {
                                        // The right-side range runs from CameraRightQuad2 to the
                                        // image width and is paired with full speed down to
                                        // minimum, mirroring the left case. Here the right wheel
                                        // gets the computed speed.
                                        var speed = TALBEREL.Functions.RemapScalar(objectLocation.CenterX, _cf.CameraDevice.CameraRightQuad2, njImage.Width,
                                                                            _cf.CameraDevice.MovementSpeedTurningRight, _cf.CameraDevice.MovementSpeedTurningRightMin);
                                        // As on the left, a speed equal to the minimum makes the
                                        // robot pivot right, and any other speed makes it curve
                                        // forward.
                                        if ((int)speed != _cf.CameraDevice.MovementSpeedTurningRightMin)
                                            TALBERELManager.MovementManager.GoForward(_cf.CameraDevice.MovementSpeedTurningRight, (byte)speed);
                                        else
                                            TALBERELManager.MovementManager.GoRight(_cf.CameraDevice.MovementSpeedTurningRight);
                                    }
                                    else
                                        TALBERELManager.MovementManager.GoRight(_cf.CameraDevice.MovementSpeedTurningRight);
                                }
                                else
                                    TALBERELManager.MovementManager.GoRight();
                                if (_cf.CameraDevice.UseMovementDelay)
                                {
                                    Thread.Sleep(_cf.CameraDevice.CameraMovementTrackingDelay);
                                    TALBERELManager.MovementManager.GoStop();
                                }
                            }
                        }

                        //Track Forward
                        if (_cf.CameraDevice.CameraAllowForwardMovement)
                        {
                            // Forward motion only happens when the object is in the middle third
                            // horizontally. Its vertical position is not checked.
                            if (objectLocation.HorizontalLocation == ObjectLocation.HorizontalLocationEnum.Middle)
                            {
                                if (_cf.CameraDevice.ControlMovementSpeed)
                                    TALBERELManager.MovementManager.GoForward(_cf.CameraDevice.MovementSpeedForwardLeftWheel,
                                        _cf.CameraDevice.MovementSpeedForwardRightWheel);
                                else
                                    TALBERELManager.MovementManager.GoForward();
                            }
                        }

                        //Track Up Down
                        if (_cf.CameraDevice.CameraAllowUpDownMovement)
                        {
                            // Up and down movement applies only to the Drone locomotion style.
                            // Other styles ignore the vertical location here.
                            if (TALBERELManager.MovementManager.LocomotionStyle == MovementManager.LocomotionStyleEnum.Drone)
                            {
                                if (objectLocation.VerticalLocation == ObjectLocation.VerticalLocationEnum.Top)
                                {
                                    TALBERELManager.MovementManager.GoUp();
                                    if (_cf.CameraDevice.UseMovementDelay)
                                    {
                                        Thread.Sleep(_cf.CameraDevice.CameraMovementTrackingDelay);
                                        TALBERELManager.MovementManager.GoStop();
                                    }
                                }
                                else if (objectLocation.VerticalLocation == ObjectLocation.VerticalLocationEnum.Bottom)
                                {
                                    TALBERELManager.MovementManager.GoDown();
                                    if (_cf.CameraDevice.UseMovementDelay)
                                    {
                                        Thread.Sleep(_cf.CameraDevice.CameraMovementTrackingDelay);
                                        TALBERELManager.MovementManager.GoStop();
                                    }
                                }
                            }
                        }
                    }
                    // Once detections disappear after movement tracking has handled an object, a
                    // single GoStop is sent and the flag is cleared, so later empty frames send no
                    // further stops.
                    if (objectLocations.Count == 0 && _weMoved)
                    {
                        TALBERELManager.MovementManager.GoStop();
                        _weMoved = false;
                    }
                }
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Camera Tracking Error: {0}", ex);
            }
            finally
            {
                // Cleared in finally so that an exception in decoding, detection or movement does
                // not stop analysis of later frames.
                _isThreadTrackerRunning = false;
            }
        }

        /// <summary>
        /// Uses strict comparisons against the grid from the latest analysed frame. For a 320 pixel
        /// width, x=105 is Left, 106 and 214 are Middle, and 215 is Right. Before any frame is
        /// analysed, the bounds are whatever the configuration already holds.
        /// </summary>
        internal ObjectLocation.HorizontalLocationEnum GetHorizontalLocation(int xPos)
        {
            if (xPos < _cf.CameraDevice.CameraLeftQuad2)
                return ObjectLocation.HorizontalLocationEnum.Left;
            else if (xPos > _cf.CameraDevice.CameraRightQuad2)
                return ObjectLocation.HorizontalLocationEnum.Right;

            return ObjectLocation.HorizontalLocationEnum.Middle;
        }

        /// <summary>
        /// For a 240 pixel height, y=79 is Top, 80 and 160 are Middle, and 161 is Bottom. Because
        /// image Y grows downward, Top means the upper part of the frame.
        /// </summary>
        internal ObjectLocation.VerticalLocationEnum GetVerticalLocation(int yPos)
        {
            if (yPos < _cf.CameraDevice.CameraTopQuad2)
                return ObjectLocation.VerticalLocationEnum.Top;
            else if (yPos > _cf.CameraDevice.CameraBottomQuad2)
                return ObjectLocation.VerticalLocationEnum.Bottom;

            return ObjectLocation.VerticalLocationEnum.Middle;
        }

        /// <summary>
        /// Static and applied to the configuration passed in, so it changes settings for every view
        /// sharing that configuration object. Command names match case-insensitively. The bare
        /// tracking commands select one exclusive detector mode, while the Enable and Disable
        /// variants change a single flag. Unknown commands and bad arguments throw.
        /// </summary>
        public static void SendCommand(ConfigurationFormV2 _cf, string windowCommand, params string[] values)
        {
            // Requires exactly one value. Any result of GetTrueOrFalse other than True turns
            // tracking scripts off.
            if (windowCommand.Equals(ControlCommands.CameraUseTrackingScripts, StringComparison.OrdinalIgnoreCase))
            {
                if (values.Length != 1)
                    throw (new Exception("Expecting 1 parameter (true or false)"));
                if (GetTrueOrFalse(values[0]) == TrueFalseEnum.True)
                    _cf.CameraDevice.CameraUseTrackingScripts = true;
                else
                    _cf.CameraDevice.CameraUseTrackingScripts = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMovementTrackDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraMovementTracking = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMovementTrackEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraMovementTracking = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMovementTrackToggle, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraMovementTracking = !_cf.CameraDevice.CameraMovementTracking;
            }
            else if (windowCommand.Equals(ControlCommands.CameraServoTrackRelativeDisable, StringComparison.OrdinalIgnoreCase))
            {
                // Disabling relative servo tracking switches to position mode, which sets servos
                // from the object position, and enabling it switches back to increment stepping.
                _cf.CameraDevice.CameraPositionTracking = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraServoTrackRelativeEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraPositionTracking = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraServoTrackRelativeToggle, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraPositionTracking = !_cf.CameraDevice.CameraPositionTracking;
            }
            else if (windowCommand.Equals(ControlCommands.CameraServoTrackDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraServoTracking = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraServoTrackEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraServoTracking = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraServoTrackToggle, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraServoTracking = !_cf.CameraDevice.CameraServoTracking;
            }
            else if (windowCommand.Equals(ControlCommands.CameraDisableTracking, StringComparison.OrdinalIgnoreCase))
            {
                // Clears all nine detector flags. If tracking was confirmed, the next frame then
                // drops it at once through the frame handler.
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraColorTracking, StringComparison.OrdinalIgnoreCase))
            {
                // Exclusive colour mode clears every other detector flag before the optional
                // colour argument is read.
                _cf.CameraDevice.CameraTrackingColor = true;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
                // The colour name is matched as red, green or blue in any case. An unknown name
                // throws after the flags have already been changed, so colour mode stays on with
                // the previous colour.
                if (values.Length == 1)
                {
                    if (values[0].ToString().Equals("red", StringComparison.OrdinalIgnoreCase))
                        _cf.CameraDevice.CameraColorTrackColor = ColorDetection.ColorEnum.Red;
                    else if (values[0].ToString().Equals("green", StringComparison.OrdinalIgnoreCase))
                        _cf.CameraDevice.CameraColorTrackColor = ColorDetection.ColorEnum.Green;
                    else if (values[0].ToString().Equals("blue", StringComparison.OrdinalIgnoreCase))
                        _cf.CameraDevice.CameraColorTrackColor = ColorDetection.ColorEnum.Blue;
                    else
                        throw new Exception(string.Format("Unknown color tracking in ControlCommand: {0}", values[0]));
                }
            }
            else if (windowCommand.Equals(ControlCommands.CameraColorTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                // Enables colour tracking alongside any other active detectors. The optional
                // colour follows the same rules as the exclusive command.
                _cf.CameraDevice.CameraTrackingColor = true;
                if (values.Length == 1)
                {
                    if (values[0].ToString().Equals("red", StringComparison.OrdinalIgnoreCase))
                        _cf.CameraDevice.CameraColorTrackColor = ColorDetection.ColorEnum.Red;
                    else if (values[0].ToString().Equals("green", StringComparison.OrdinalIgnoreCase))
                        _cf.CameraDevice.CameraColorTrackColor = ColorDetection.ColorEnum.Green;
                    else if (values[0].ToString().Equals("blue", StringComparison.OrdinalIgnoreCase))
                        _cf.CameraDevice.CameraColorTrackColor = ColorDetection.ColorEnum.Blue;
                    else
                        throw new Exception(string.Format("Unknown color tracking in ControlCommand: {0}", values[0]));
                }
            }
            else if (windowCommand.Equals(ControlCommands.CameraColorTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMotionTracking, StringComparison.OrdinalIgnoreCase))
            {
                // Exclusive motion mode clears the five flags that IsTrackingSet checks, so after
                // this command frames are displayed but not analysed.
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = true;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMotionTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingMotion = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMotionTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingMotion = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraQRCodeTracking, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = true;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraQRCodeTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingQRCode = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraQRCodeTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingQRCode = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraFaceTracking, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = true;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraFaceTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingFace = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraFaceTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingFace = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraGlyphTracking, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = true;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraGlyphTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingGlyph = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraGlyphTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingGlyph = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraObjectTracking, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraObjectTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingObject = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraObjectTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMultiColorTracking, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = true;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMultiColorTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingCustomColor = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMultiColorTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingCustomColor = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraMultiColor_SetColorEnable, StringComparison.OrdinalIgnoreCase))
            {
                // Needs the colour name and a true/false value. Only the first configuration with
                // a matching name, compared case-insensitively, is changed. This does not switch
                // multi-colour tracking itself on.
                if (values.Length != 2)
                    throw (new Exception("Requires two parameters that specifies the name of the multi-color and the true/false status which enables/disables that color"));
                var tf = GetTrueOrFalse(values[1]);
                foreach (var color in _cf.CameraDevice.CustomColorConfigs)
                {
                    // A color with a null ColorName would throw here rather than be skipped.
                    if (color.ColorName.Equals(values[0], StringComparison.OrdinalIgnoreCase))
                    {
                        color.Enabled = (tf == TrueFalseEnum.True ? true : false);
                        return;
                    }
                }
                // Reached only when no configuration matched the name. The method returns early on
                // a match.
                throw (new Exception(string.Format("No multicolor found with the name '{0}'", values[0])));
            }
            else if (windowCommand.Equals(ControlCommands.CameraYCbCrColorTracking, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingColor = false;
                _cf.CameraDevice.CameraTrackingFace = false;
                _cf.CameraDevice.CameraTrackingMotion = false;
                _cf.CameraDevice.CameraTrackingGlyph = false;
                _cf.CameraDevice.CameraTrackingCustomHaar = false;
                _cf.CameraDevice.CameraTrackingQRCode = false;
                _cf.CameraDevice.CameraTrackingCustomColor = false;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = true;
                _cf.CameraDevice.CameraTrackingObject = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraYCbCrColorTrackingEnable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraYCbCrColorTrackingDisable, StringComparison.OrdinalIgnoreCase))
            {
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = false;
            }
            else if (windowCommand.Equals(ControlCommands.CameraYCbCrColor_SetColorEnable, StringComparison.OrdinalIgnoreCase))
            {
                // Same rules as the multi-colour version, applied to the YCbCr configurations.
                if (values.Length != 2)
                    throw (new Exception("Requires two parameters that specifies the name of the YCbCr-color and the true/false status which enables/disables that color"));
                var tf = GetTrueOrFalse(values[1]);
                foreach (var color in _cf.CameraDevice.CustomYCbCrColorConfigs)
                {
                    if (color.ColorName.Equals(values[0], StringComparison.OrdinalIgnoreCase))
                    {
                        color.Enabled = (tf == TrueFalseEnum.True ? true : false);
                        return;
                    }
                }
                throw (new Exception(string.Format("No YCbCr color found with the name '{0}'", values[0])));
            }
            else if (windowCommand.Equals(ControlCommands.CameraSnapshot, StringComparison.OrdinalIgnoreCase))
            {
                // Any file name argument is not read. The next frame is saved under a tick-based
                // name by the frame handler.
                SaveNextImage = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraAutoTracking, StringComparison.OrdinalIgnoreCase))
            {
                // Turns on seven detectors together. Custom Haar and QR code flags are left
                // unchanged.
                _cf.CameraDevice.CameraTrackingColor = true;
                _cf.CameraDevice.CameraTrackingFace = true;
                _cf.CameraDevice.CameraTrackingMotion = true;
                _cf.CameraDevice.CameraTrackingGlyph = true;
                _cf.CameraDevice.CameraTrackingCustomColor = true;
                _cf.CameraDevice.CameraTrackingCustomCbCrColor = true;
                _cf.CameraDevice.CameraTrackingObject = true;
            }
            else if (windowCommand.Equals(ControlCommands.CameraStart, StringComparison.OrdinalIgnoreCase))
            {
                // Starts this control's views on the page showing, e.g. an Interface Builder camera
                // opened before the board connected.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Runs on the main thread and searches only the page currently shown. Views
                    // are matched by reference to the same configuration object, so only cameras
                    // bound to this configuration start, and already running ones are skipped by
                    // StartCamera.
                    foreach (var view in ((IElementController)FormMainMenu._NavigationPage.CurrentPage).Descendants().OfType<UCCameraViewPort>())
                        if (view._cf == _cf)
                            view.StartCamera();
                });
            }
            else
            {
                // The exception message includes the command text so a failing script line can be
                // identified.
                throw new Exception("Unknown command for this window: " + windowCommand);
            }

        }
        /// <summary>
        /// Detectors are created in the constructor, one set per view, and are only used from the
        /// tracker thread.
        /// </summary>
        private ColorDetection? _colorDetection;
        private GlyphDetection? _glyphDetection;
        private CustomColorDetection? _customColorDetection;
        private CustomYCbCrColorDetection? _customColorCbCrDetection;
        private FaceDetection? _faceDetection;
        /// <summary>
        /// The configuration this view reads and writes. SendCommand compares it by reference to
        /// find views bound to the same settings.
        /// </summary>
        internal ConfigurationFormV2? _cf;
        #endregion
        /// <summary>
        /// Set before the video is stopped, so both video callbacks ignore anything that arrives
        /// during or after disposal.
        /// </summary>
        bool _disposed;
        /// <summary>
        /// Public entry point. It always runs the disposing path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// The first call unhooks the frame handler, stops and disposes the video, logs the average
        /// frame rate, marks the camera inactive and drops the video reference. Later calls skip
        /// all of that. The stop handler stays subscribed but returns at once because _disposed is
        /// already set.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    _disposed = true;
                    if (_video != null)
                    {
                        // Unhooked before Stop so that no new frame reaches the handler while
                        // shutting down.
                        _video.OnImageDataReady -= _video_OnImageDataReady;
                        _video.Stop();
                        _video.Dispose();
                        var ts = DateTime.Now.Subtract(_startTime);
                        // Average fps is frames divided by seconds since the last start. For
                        // example, 480 frames over 20 seconds logs 24.00.
                        TALBERELManager.Log(string.Format("Camera {0} frames in {1}. Avg fps: {2:#.00}", _cameraCnt, ts, _cameraCnt / ts.TotalSeconds));
                    }
                    // Runs even when the video was already null, so the active variable always
                    // ends false after the first Dispose.
                    VariableManager.SetVariable(_cf.CameraDevice.VariableCameraActive, false);
                    _video = null;
                }
            }
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Public Static Functions
        /// <summary>
        /// Returns display strings for the command picker. Entries that take arguments appear as
        /// example text, with square brackets for optional values and quotes for a color name.
        /// </summary>
        public static object[] GetSupportedControlCommands()
        {
            return (new object[]
                {
                    ControlCommands.CameraAutoTracking,
                    ControlCommands.CameraColorTracking,
                    string.Format("{0}, [red/green/blue]", ControlCommands.CameraColorTracking),
                    ControlCommands.CameraColorTrackingDisable,
                    ControlCommands.CameraColorTrackingEnable,
                    string.Format("{0}, [red/green/blue]", ControlCommands.CameraColorTrackingEnable),
                    ControlCommands.CameraDisableTracking,
                    ControlCommands.CameraUseTrackingScripts + ", true",
                    ControlCommands.CameraUseTrackingScripts + ", false",
                    ControlCommands.CameraFaceTracking,
                    ControlCommands.CameraFaceTrackingDisable,
                    ControlCommands.CameraFaceTrackingEnable,
                    ControlCommands.CameraClearLastGyph,
                    ControlCommands.CameraMultiColorTracking,
                    ControlCommands.CameraMultiColorTrackingDisable,
                    ControlCommands.CameraMultiColorTrackingEnable,
                    ControlCommands.CameraMultiColor_SetColorEnable + ", \"Color Name\", true/false",
                    ControlCommands.CameraYCbCrColorTracking,
                    ControlCommands.CameraYCbCrColorTrackingDisable,
                    ControlCommands.CameraYCbCrColorTrackingEnable,
                    ControlCommands.CameraYCbCrColor_SetColorEnable + ", \"Color Name\", true/false",
                    ControlCommands.CameraObjectTracking,
                    ControlCommands.CameraObjectTrackingDisable,
                    ControlCommands.CameraObjectTrackingEnable,
                    ControlCommands.CameraGlyphTracking,
                    ControlCommands.CameraGlyphTrackingDisable,
                    ControlCommands.CameraGlyphTrackingEnable,
                    ControlCommands.CameraMotionTracking,
                    ControlCommands.CameraMotionTrackingDisable,
                    ControlCommands.CameraMotionTrackingEnable,
                    ControlCommands.CameraQRCodeTracking,
                    ControlCommands.CameraQRCodeTrackingDisable,
                    ControlCommands.CameraQRCodeTrackingEnable,
                    ControlCommands.CameraMovementTrackDisable,
                    ControlCommands.CameraMovementTrackEnable,
                    ControlCommands.CameraMovementTrackToggle,
                    ControlCommands.CameraServoTrackDisable,
                    ControlCommands.CameraServoTrackEnable,
                    ControlCommands.CameraServoTrackRelativeDisable,
                    ControlCommands.CameraServoTrackRelativeEnable,
                    ControlCommands.CameraServoTrackRelativeToggle,
                    ControlCommands.CameraServoTrackToggle,
                    ControlCommands.CameraSnapshot,
                    ControlCommands.CameraSnapshot + ", [filename]",
                    ControlCommands.CameraTweet,
                    ControlCommands.CameraTweet + ", [message text]",
                    ControlCommands.CameraResetQRCode,
                });
        }
        #endregion
    }
}
