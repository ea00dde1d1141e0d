using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ARC.Config;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using TALBEREL;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;
using Size = Xamarin.Forms.Size;

namespace ARC.Forms
{
	/// <summary>
	/// Start page that loads a project, sets up the static control panels for it and hands script
	/// control commands to the matching screen. Most state is static, so every other screen reads
	/// the loaded project through this class.
	/// </summary>
	public class FormMainMenu : FormMainMenuFrame
	{
		//interface components
		private StackLayout _stackTitle, _stackAppDetailsCol,
			_stackLayoutGetStartedCol;
		private Image _imgAppThumb;
		private UILabel _lblProjectName, _lblAuthorName;
		private UIButton _btnStart; // shows the home page

		//static
		public static Size _SCREEN_SIZE; // size of the screen. scaled.
		public static Size _SCREEN_SIZE_ORIGINAL; // size of the screen. not scaled.
		/// <summary>
		/// Projects saved by a version older than this are rejected in loadProject.
		/// </summary>
		public static readonly Version _MININUM_VERSION = new Version(2014, 5, 7);

		//used to determine which control to go to
		public enum ActionTypesEnum
		{
			NA,
			LoadProject
		}

		/// <summary>
		/// Read once in OnAppearing and then reset to NA, so a project loads only on the first
		/// appearance after it is requested.
		/// </summary>
		public static ActionTypesEnum _ActionType = ActionTypesEnum.NA;

		//config
		public static ConfigurationV2 _APP_CONFIG;

		//FORMS
		public static UnanimatedNavigationPage _NavigationPage;

		/// <summary>
		/// Stays -1 when no project is selected; the thumbnail tap and the load-on-appear path both
		/// check for -1.
		/// </summary>
		public static int _FileId = -1; //if there was a file loaded before the application

		public static string _VERSION;

		//constructor
		public FormMainMenu() : base(SelectedPageEnum.Main)
		{
			TALBERELManager.Log("ARC Mobile v" + _VERSION);
			TALBERELManager.Log("Project Folder: {0}", Constants.DEFAULT_FOLDER);
			TALBERELManager.Log("Display Size: {0}", _SCREEN_SIZE);
			TALBERELManager.Log("Display Size Original: {0}", _SCREEN_SIZE_ORIGINAL);


			//handle the movement manager for variable $Direction
			TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
			// Seeds $Direction with "Stop" so scripts can read the variable before any movement
			// event has fired.
			MovementManager_OnMovement2(MovementManager.MovementDirectionEnum.Stop, 0, 0);

			//handle $TALBERELPlayingAudio
			TALBERELManager.EZBs[0].SoundV4.OnStartPlaying += SoundV4_OnStartPlaying;
			TALBERELManager.EZBs[0].SoundV4.OnStopPlaying += SoundV4_OnStopPlaying;
			// Seeds $TALBERELPlayingAudio as false in the same way, so it exists from startup.
			SoundV4_OnStopPlaying();


			//define the interface
			var bkgrd = new StackLayout
			{
				Padding = new Thickness(10),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Orientation = StackOrientation.Vertical
			};
			{
				//the title stack
				_stackTitle = new StackLayout
				{
					Padding = new Thickness(0, 5, 0, 2),
					BackgroundColor = Color.FromHex("442E5F"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};
				bkgrd.Children.Add(_stackTitle);

				{
					var title = new UILabel("ARC Mobile", NamedSize.Large)
					{
						FontAttributes = FontAttributes.Bold,
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center
					};
					_stackTitle.Children.Add(title);
				}

				//main stack
				// Create the "Get Started" layout with the image above the button
				_stackLayoutGetStartedCol = new StackLayout
				{
					Padding = new Thickness(2, 20, 20, 0),
					HorizontalOptions = LayoutOptions.Fill,
					Orientation = StackOrientation.Vertical
				};

				// Add image with fixed width
				var getStartedImage = new Image
				{
					Source = ImageSource.FromResource("ARC.get_Started.png"),
					Aspect = Aspect.AspectFit,
					WidthRequest = 200,
					HeightRequest = 120,
				};
				_stackLayoutGetStartedCol.Children.Add(getStartedImage);

				// Add a spacer and the button below the image
				_stackLayoutGetStartedCol.Children.Add(new StackLayout {HeightRequest = 20});
				var btnGetStarted = new UIButton("  Get Started  ")
				{
					HorizontalOptions = LayoutOptions.Center,
					BackgroundColor = Color.FromHex("442E5F"),
					BorderWidth = 0f,
					TextColor = Color.FromHex("943287"),
				};
				btnGetStarted.Clicked += btnGetStarted_Clicked;
				btnGetStarted.HorizontalOptions = LayoutOptions.Fill;
				_stackLayoutGetStartedCol.Children.Add(btnGetStarted);

				bkgrd.Children.Add(_stackLayoutGetStartedCol);

				// The project details layout
				_stackAppDetailsCol = new StackLayout
				{
					Padding = new Thickness(10, 20, 10, 0),
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.StartAndExpand,
					IsVisible = false
				};

				// gets reset to visible in loadproject method
				{
					{
						// Create a row layout for the project information
						var columnLayout = new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							HorizontalOptions = LayoutOptions.Fill,
							Padding = new Thickness(0, 0, 0, 10)
						};
						_stackAppDetailsCol.Children.Add(columnLayout);

						{
							_imgAppThumb = new Image
							{
								WidthRequest = 140,
								HeightRequest = 80,
								Aspect = Aspect.AspectFill
							};
							// The command wraps the async tap handler so the flip animation and
							// the page push are awaited in order.
							_imgAppThumb.GestureRecognizers.Add(new TapGestureRecognizer
							{
								Command = new Command(async () => await _imgAppThumb_Tap())
							});

							var imageFrame = new Frame
							{
								HasShadow = true,
								BorderColor = Color.Black,
								Content = _imgAppThumb
							};
							// Add the frame to the row layout
							columnLayout.Children.Add(imageFrame);

							//column next to it
							var columnNextToLayout = new StackLayout
							{
								Orientation = StackOrientation.Vertical,
								HorizontalOptions = LayoutOptions.Fill,
								VerticalOptions = LayoutOptions.StartAndExpand,
								Padding = new Thickness(10, 0, 0, 0)
							};
							columnLayout.Children.Add(columnNextToLayout);

							_lblProjectName = new UILabel("n/a", NamedSize.Medium);
							_lblProjectName.HorizontalOptions = LayoutOptions.Start;
							_lblProjectName.VerticalOptions = LayoutOptions.StartAndExpand;
							_lblProjectName.FontAttributes = FontAttributes.Bold;
							columnNextToLayout.Children.Add(_lblProjectName);

							// Placeholder text only; loadProject replaces it with the project
							// owner.
							_lblAuthorName = new UILabel("By Jordan Miller", NamedSize.Medium);
							_lblAuthorName.HorizontalOptions = LayoutOptions.Start;
							columnNextToLayout.Children.Add(_lblAuthorName);

							_btnStart = new UIButton("Open App")
							{
								HorizontalOptions = LayoutOptions.FillAndExpand,
								FontAttributes = FontAttributes.Bold,
								FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
								TextColor = Color.White,
							};
							_btnStart.BackgroundColor = Constants.COLOR_GREEN_LIGHT;
							_btnStart.Padding = new Thickness(10);
							_btnStart.CornerRadius = 0;

							_btnStart.Clicked += _btnStart_Clicked;
							columnNextToLayout.Children.Add(_btnStart);

							//push it to the main page
							bkgrd.Children.Add(_stackAppDetailsCol);
						}
					}
				}

				ScrollViewContent.Content = bkgrd;
			}
		}

		public NavigationPage GetAsNavigationPage()
		{
			// Kept in a static field so other pages can reach the same navigation stack.
			_NavigationPage = new UnanimatedNavigationPage(this);
			return _NavigationPage;
		}

		/// <summary>
		/// Runs every time the page is shown. The folder check, the terms check and a pending load
		/// each return early, and base.OnAppearing is then skipped.
		/// </summary>
		protected override async void OnAppearing()
		{
			try
			{
				// If the folders cannot be created, the alert is shown and nothing else on the
				// page runs.
				Constants.InitFolderStructure();
			}
			catch (Exception ex)
			{
				await
					DisplayAlert("Error creating folder", ex.Message + " ARC Mobile will shut down now. If this problem continues, notify on the forum at https://tortarex.example", "Ok");
				return;
			}

			// Until the terms are accepted, the terms page is pushed on every appearance and no
			// project is loaded.
			if (!Common.GetRegistryEntry(Constants.RegistryKeys.AgreeTermsOfUseV4, false))
			{
				await Navigation.PushAsync(new FormTermsOfUse());
				return;
			}

			//load a project if needed
			if (_ActionType == ActionTypesEnum.LoadProject && _FileId != -1)
			{
				// Reset before the await so that the page reappearing during the load does not
				// start a second load.
				_ActionType = ActionTypesEnum.NA;
				await loadProject(_FileId);
				if (_APP_CONFIG != null)
				{
					await showHome();
					return;
				}
			}

			//show or hide the the project stack
			if (_APP_CONFIG == null)
			{
				_stackAppDetailsCol.IsVisible = false;
				_stackLayoutGetStartedCol.IsVisible = true;
			}

			//animate the title stack, growing it while it fades in
			await Task.WhenAll(_stackTitle.ScaleTo(1.4, 500), _stackTitle.FadeTo(1, 500));

			base.OnAppearing();
		}

		private async Task showHome()
		{
			await Navigation.PushAsync(new FormHomeMenu());
		}

		protected override void OnDisappearing()
		{
			//reset the scale and hide the title for the next animation
			_stackTitle.Scale = 1;
			// Opacity 0 is the starting state for the FadeTo in OnAppearing.
			_stackTitle.Opacity = 0;

			base.OnDisappearing();
		}

		/// <summary>
		///     Handles the OnStopPlaying event of the SoundV4 control.
		/// </summary>
		public static void SoundV4_OnStopPlaying()
		{
			VariableManager.SetVariable("$TALBERELPlayingAudio", false);
		}

		/// <summary>
		///     Handles the SoundV4_OnStartPlaying event of the TALBEREL control.
		/// </summary>
		private void SoundV4_OnStartPlaying()
		{
			VariableManager.SetVariable("$TALBERELPlayingAudio", true);
		}


		/// <summary>
		///     This is used to update the $Direction variable
		/// </summary>
		/// <param name="direction">The direction.</param>
		/// <param name="speedLeft">The speed left.</param>
		/// <param name="speedRight">The speed right.</param>
		private void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
		{
			VariableManager.SetVariable("$Direction", direction.ToString());
		}

		/// <summary>
		///     Does the control for the FormType string exist?
		/// </summary>
		/// <param name="typename">Name of the type.</param>
		/// <returns></returns>
		public static bool DoesConfigurationFormTypeExist(params string[] typename)
		{
			// Returns true if any one of the given type names has at least one form. It returns
			// false with no names or no loaded project.
			if (_APP_CONFIG == null)
				return false;

			foreach (var t in typename)
			{
				var controlDetail = GetConfigurationFormByType(t);
				if (controlDetail.Length > 0)
					return true;
			}

			return false;
		}

		/// <summary>
		///     Gets the configuration form by type.
		/// </summary>
		/// <param name="typename">Name of the type.</param>
		/// <returns></returns>
		public static ConfigurationFormV2[] GetConfigurationFormByType(string typename)
		{
			// An empty array instead of null, so callers can check Length without a null check.
			if (_APP_CONFIG == null)
				return new ConfigurationFormV2[0];

			// The type match ignores case, unlike the exact match in GetActivityPage(string).
			return _APP_CONFIG.ConfigurationFormList.Where(m => m.FormType.Equals(typename, StringComparison.InvariantCultureIgnoreCase)).ToArray();
		}

		/// <summary>
		///     Gets the configuration form by name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		/// <exception cref="System.Exception"></exception>
		public static ConfigurationFormV2 GetConfigurationFormByName(string name)
		{
			// Assumes a project is loaded; with no configuration this fails before the search.
			// Titles match without regard to case, and the first match wins when titles repeat.
			foreach (var cf in _APP_CONFIG.ConfigurationFormList)
			{
				if (cf.Title.Equals(name, StringComparison.InvariantCultureIgnoreCase))
					return cf;
			}

			throw new Exception("Unknown Control by name: " + name);
		}

		/// <summary>
		/// Uses the first form whose type matches exactly, with case counted. With no match it
		/// returns a placeholder page built on an empty configuration.
		/// </summary>
		public static ContentPage GetActivityPage(string type)
		{
			foreach (var cf in _APP_CONFIG.ConfigurationFormList)
			{
				if (cf.FormType == type)
					return GetActivityPage(cf);
			}

			return new FormNotImplemented(new ConfigurationFormV2());
		}

		/// <summary>
		///     Gets the page for this form.
		/// </summary>
		/// <param name="cf">The cf.</param>
		/// <returns>ContentPage.</returns>
		public static ContentPage GetActivityPage(ConfigurationFormV2 cf)
		{
			ContentPage frm = null;

			// Type names that are not listed fall through to FormNotImplemented, so every known
			// type maps to a page. Some pages take the form config and others read static state
			// set up in loadProject.
			switch (cf.FormType)
			{
				case "Connection":
					frm = new FormConnection();
					break;

				case "AutoPosition":
					frm = new FormAutoPositionMovement();
					break;

				case "AutoPositionNoMovement":
					frm = new FormAutoPositionNoMovement(cf);
					break;

				case "RGBAnimator":
					frm = new FormRGBAnimator(cf);
					break;

				case "RGB8x8Animator":
					frm = new FormRGB8x8Animator(cf);
					break;

				case "HBridgeMovementPanel":
					frm = new FormHBridgeMovementPanel();
					break;

				case "HBridgePWMMovementPanel":
					frm = new FormHBridgePWMMovementPanel();
					break;

				case "ModifiedServoMovementPanel":
					frm = new FormModifiedServoMovementPanel();
					break;

				case "Script":
					frm = new FormScript(cf);
					break;

				case "WiiRemote":
					frm = new FormWii(cf);
					break;

				case "Soundboardv4":
					frm = new FormSoundBoardEZBv4(cf);
					break;

				case "CameraDevice":
					frm = new FormCameraSettings(cf);
					break;


				case "Mic":
					frm = new FormMic(cf);
					break;

				case "InterfaceBuilder":
					frm = new FormInterfaceBuilder(cf);
					break;

				case "VariableWatch":
					frm = new FormVariableWatcher(cf);
					break;

				case "ScriptMonitor":
					frm = new FormScriptMonitor(cf);
					break;

				case "CustomMovementPanel":
					frm = new FormCustomMovementPanel();
					break;

				case "MovementScript":
					frm = new FormMovementScript();
					break;

				case "Notes":
					frm = new FormNotepad(cf);
					break;

				case "Soundboard":
					frm = new FormSoundBoard(cf);
					break;


				default:
					frm = new FormNotImplemented(cf);
					break;
			}

			return frm;
		}

		/// <summary>
		///     Method to load a project file.
		/// </summary>
		/// <param name="id">The project id.</param>
		private async Task loadProject(int id)
		{
			try
			{
				//deinit the controls
				FormHBridgePWMMovementPanel.Deinit();
				FormAutoPositionMovement.Deinit();
				FormHBridgeMovementPanel.Deinit();
				FormModifiedServoMovementPanel.Deinit();
				FormCustomMovementPanel.Deinit();
				FormMovementScript.Deinit();

				var talberel = TALBERELManager.EZBs[0];

				//reset the talberel console
				talberel.ClearLog();

				FormAutoPositionNoMovement.ClearAutoPositionList();
				FormRGBAnimator.ClearRGBAnimatorList();
				FormRGB8x8Animator.ClearRGBAnimatorList();
				FormSoundBoard.Deinit();
				FormSoundBoardEZBv4.Deinit();
				RoboScratch.FormRoboScratch._STATE_HISTORY.Clear();
				Blockly.FormBlockly._XML_FILESHEET = string.Empty;

				//clear the servo tune
				talberel.Servo.ResetServoFineTune();

				//clear the servo min/max
				talberel.Servo.ResetServoMinLimits();
				talberel.Servo.ResetServoMaxLimits();

				//stop any sounds
				talberel.SoundV4.Stop();

				//clear all the executors
				ScriptManager.ClearAllExecutors();

				//clear all variables
				VariableManager.ClearVariables();


				// Project details such as name, owner and thumbnail come from the id argument.
				var details = ProjectStorageManager.GetDetails(id);

				TALBERELManager.Log("Loading: {0}", details.Filename);
				_APP_CONFIG = ProjectStorageManager.GetConfiguration(_FileId);

				// Compares major.minor.build with the minimum version. For example, 2014.5.6 is
				// rejected and 2014.5.7 is accepted. A rejected project is not kept in _APP_CONFIG.
				if (new Version(
					_APP_CONFIG.EZBuilderVersionMajor,
					_APP_CONFIG.EZBuilderVersionMinor,
					_APP_CONFIG.EZBuilderVersionBuild) < _MININUM_VERSION)
				{
					TALBERELManager.Log("The file you are attempting to open is too old for this version of ARC Mobile. The file must be resaved with a new version of ARC Windows");
					_APP_CONFIG = null;
					await
						DisplayAlert("Incompatible Project Version", "The project that you are attempting to load is not compatible with this ARC version. Check log file.", "Ok");
					return;
				}

				// Switches the view only after the version check passes.
				_stackLayoutGetStartedCol.IsVisible = false;
				_stackAppDetailsCol.IsVisible = true;

				//load the project details
				_lblProjectName.Text = details.Filename;
				_lblAuthorName.Text = "By " + details.OwnerUsername;
				_imgAppThumb.Source = ImageSource.FromFile(ProjectStorageManager.GetTitleAsFilePath(id));

				//config the expectations
				foreach (var cf in _APP_CONFIG.ConfigurationFormList)
				{
					//handle all the various control types that need an init method
					switch (cf.FormType)
					{
						case "Connection":
							FormConnection._cf = cf;
							break;

						case "HBridgePWMMovementPanel":
							FormHBridgePWMMovementPanel.Init(cf);
							break;

						case "HBridgeMovementPanel":
							FormHBridgeMovementPanel.Init(cf);
							break;

						case "ModifiedServoMovementPanel":
							FormModifiedServoMovementPanel.Init(cf);
							break;

						case "AutoPosition":
							FormAutoPositionMovement.Init(cf);
							break;

						case "AutoPositionNoMovement":
							// Creates the frame, action and running variables with empty or false
							// values, so scripts can read them before the control runs.
							VariableManager.SetVariable(cf.AutoPositioner.AutoPositionConfig.VariableFrame, "");
							VariableManager.SetVariable(cf.AutoPositioner.AutoPositionConfig.VariableAction, "");
							VariableManager.SetVariable(cf.AutoPositioner.AutoPositionConfig.VariableIsRunning, false);
							break;

						case "MovementScript":
							FormMovementScript.Init(cf);
							break;

						case "CustomMovementPanel":
							FormCustomMovementPanel.Init(cf);
							break;

						case "Soundboardv4":
							FormSoundBoardEZBv4.Init();
							break;

						case "Soundboard":
							FormSoundBoard.Init();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				TALBERELManager.Log("Error loading File Id {0}: {1}", id, ex);
				_APP_CONFIG = null;
				// The alert is sent to the main thread because this catch may run after an await
				// on another thread.
				Device.BeginInvokeOnMainThread(async () =>
					await DisplayAlert("Error", "Error loading this project. Check the Log for more details. If problem continues, notify on the forum at https://tortarex.example", "Ok"));
			}
		}

		/// <summary>
		///     Sends a controller command to a form
		/// </summary>
		/// <param name="controlWindowName">Name of the control window.</param>
		/// <param name="windowControlCommand">The window control command.</param>
		/// <param name="parameters">The parameters.</param>
		public static void SendFormCommand(string controlWindowName, string windowControlCommand, params string[] parameters)
		{
			var info = GetConfigurationFormByName(controlWindowName);

			switch (info.FormType)
			{
				case "AutoPosition":
					FormAutoPositionMovement.SendCommand(info, windowControlCommand, parameters);
					break;

				case "AutoPositionNoMovement":
					FormAutoPositionNoMovement.SendCommand(info, windowControlCommand, parameters);
					break;

				case "Script":
					FormScript.SendCommand(info, windowControlCommand, parameters);
					break;

				case "Soundboardv4":
					FormSoundBoardEZBv4.SendCommand(info, windowControlCommand, parameters);
					break;

				case "RGBAnimator":
					FormRGBAnimator.SendCommand(info, windowControlCommand, parameters);
					break;

				case "RGB8x8Animator":
					FormRGB8x8Animator.SendCommand(info, windowControlCommand, parameters);
					break;

				case "Mic":
					FormMic.SendCommand(info, windowControlCommand, parameters);
					break;

				case "Connection":
					// This control is the only one whose handler does not take the form config.
					FormConnection.SendCommand(windowControlCommand, parameters);
					break;

				case "CameraDevice":
					UC.UCCameraViewPort.SendCommand(info, windowControlCommand, parameters);
					break;

				case "Soundboard":
					FormSoundBoard.SendCommand(info, windowControlCommand, parameters);
					break;

				default:
					TALBERELManager.Log("ControlCommand {1} for {0} is not supported on mobile", controlWindowName, windowControlCommand);
					break;
			}
		}

		private async void _btnStart_Clicked(object sender, EventArgs e)
		{
			var btn = (UIButton)sender;
			// Each click adds 360 degrees, so the button turns a full flip from wherever it is,
			// and the page opens only after the 250 ms animation ends.
			await btn.RotateXTo(btn.RotationX + 360, 250);
			await showHome();
		}

		/// <summary>
		/// This is the event that the file thumbnail is clicked
		/// </summary>
		private async Task _imgAppThumb_Tap()
		{
			// The animation plays even when no file is selected.
			await _imgAppThumb.RotateXTo(_imgAppThumb.RotationX + 360, 250);

			if (_FileId == -1) // no file selected?
				return;

			var details = ProjectStorageManager.GetDetails(_FileId);
			var frm = new FormEZCloudFileDetails(details, false);
			await Navigation.PushAsync(frm);
		}

		private async void btnGetStarted_Clicked(object sender, EventArgs e)
		{
			var btn = (UIButton)sender;
			await btn.RotateXTo(btn.RotationX + 360, 250);

			Common.OpenWebBrowserTo("https://tortarex.example/Products/Controls/User-Interface/Interface-Builder-16063");
		}
	}
}
