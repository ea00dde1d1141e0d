/*
 * Shows a page that starts and stops a form's script and prints what the script reports. The
 * script runs on the executor ScriptManager returns for the form title, so the page, SendCommand
 * and any other caller using that title share one executor. OnAppearing subscribes to the
 * executor's result and error events and OnDisappearing removes them, so output reaches the log
 * label only while the page is shown. SendCommand lets other code start the script asynchronously,
 * start it blocking, or stop it.
 */
using ARC.Config;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using Xamarin.Forms;

namespace ARC.Forms
{
	public class FormScript : FormMaster
	{
		ConfigurationFormV2 _cf;
		UIButton _btnStartStop;
		UILabel _lblLog;

		public FormScript(ConfigurationFormV2 cf)
		{
			_cf = cf;
			UILabel lblTitle = new UILabel(_cf.Title, Xamarin.Forms.NamedSize.Large);
			lblTitle.FontAttributes = FontAttributes.Bold;
			lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
			mainLayout.Children.Add(lblTitle);

			UIButton btnBack = new UIButton("Back");
			btnBack.HorizontalOptions = LayoutOptions.Start;
			btnBack.Clicked += btnBack_Clicked;
			mainLayout.Children.Add(btnBack);

			// Text and colours are filled in by updateBtnStatus, first when the page appears.
			_btnStartStop = new UIButton(string.Empty);
			_btnStartStop.Clicked += _btnStartStop_Clicked;

			mainLayout.Children.Add(_btnStartStop);

			_lblLog = new UILabel(string.Empty, NamedSize.Medium);
			_lblLog.VerticalOptions = LayoutOptions.StartAndExpand;
			_lblLog.HorizontalOptions = LayoutOptions.FillAndExpand;
			ScrollView scrollView = new ScrollView { Content = _lblLog };
			mainLayout.Children.Add(scrollView);

			this.Content = mainLayout;
		}

		/// <summary>
		/// Chooses stop or start from the executor's current state, then refreshes the button from
		/// the state it reads afterwards.
		/// </summary>
		void _btnStartStop_Clicked(object sender, System.EventArgs e)
		{
			var tmpCompiler = ScriptManager.GetExecutor(_cf.Title);
			if (tmpCompiler.IsScriptRunning)
			{
				tmpCompiler.StopScript();
			}
			else
			{
				tmpCompiler.StartScriptASync(_cf.Script.ScriptDefinition);
			}
			updateBtnStatus();
		}

		/// <summary>
		/// Appends each error as its own line through a call queued to the main thread; the log is
		/// never cleared while the page object lives.
		/// </summary>
		void TmpCompiler_OnError(string compilerName, string errorMessage)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				_lblLog.Text += errorMessage;
				_lblLog.Text += System.Environment.NewLine;
			});
		}

		/// <summary>
		/// Same as the error handler, for result text.
		/// </summary>
		void TmpCompiler_OnResult(string compilerName, string resultTxt)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				_lblLog.Text += resultTxt;
				_lblLog.Text += System.Environment.NewLine;
			});
		}

		protected override void OnAppearing()
		{
			var tmpCompiler = ScriptManager.GetExecutor(_cf.Title);
			tmpCompiler.OnResult += TmpCompiler_OnResult;
			tmpCompiler.OnError += TmpCompiler_OnError;

			updateBtnStatus();

			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			var tmpCompiler = ScriptManager.GetExecutor(_cf.Title);
			tmpCompiler.OnResult -= TmpCompiler_OnResult;
			tmpCompiler.OnError -= TmpCompiler_OnError;

			base.OnDisappearing();
		}

		/// <summary>
		/// Takes the executor now but reads IsScriptRunning inside the queued action, so the button
		/// shows the state at the moment the main thread runs it: red Stop while running, green
		/// Start otherwise.
		/// </summary>
		void updateBtnStatus()
		{
			Executor tmpCompiler = ScriptManager.GetExecutor(_cf.Title);
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				if (tmpCompiler.IsScriptRunning == true)
				{
					_btnStartStop.BackgroundColor = Color.Red;
					_btnStartStop.TextColor = Color.White;
					_btnStartStop.Text = "Stop";
				}
				else
				{
					_btnStartStop.BackgroundColor = Color.Green;
					_btnStartStop.TextColor = Color.White;
					_btnStartStop.Text = "Start";
				}
			});
		}

		void btnBack_Clicked(object sender, System.EventArgs e)
		{
			Navigation.PopAsync();
		}

		/// <summary>
		/// Commands are compared without case and unknown commands are ignored. Stop calls
		/// StopScript only when a script is running.
		/// </summary>
		public static void SendCommand(ConfigurationFormV2 cf, string windowCommand, params string[] values)
		{
			Executor tmpCompiler = ScriptManager.GetExecutor(cf.Title);
			if (windowCommand.Equals(ControlCommands.ScriptStart, System.StringComparison.OrdinalIgnoreCase))
			{
				tmpCompiler.StartScriptASync(cf.Script.ScriptDefinition);
			}
			else if (windowCommand.Equals(ControlCommands.ScriptStartWait, System.StringComparison.OrdinalIgnoreCase))
			{
				tmpCompiler.StartScriptBlocking(cf.Script.ScriptDefinition);
			}
			else if (windowCommand.Equals(ControlCommands.ScriptStop, System.StringComparison.OrdinalIgnoreCase))
			{
				if (tmpCompiler.IsScriptRunning)
					tmpCompiler.StopScript();
			}
		}

		/// <summary>
		/// The three script commands SendCommand handles.
		/// </summary>
		public static object[] GetSupportedControlCommands()
		{
			return new object[]
		{
			ControlCommands.ScriptStart,
			ControlCommands.ScriptStartWait,
			ControlCommands.ScriptStop,
		};
		}
	}
}
