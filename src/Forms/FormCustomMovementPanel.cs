/*
 * Shows a page with a title, a back button and a joystick control, and, through static handlers,
 * turns movement events into scripts from the form's configuration. Init stores the configuration
 * in a static field shared by every instance and by the handlers, and subscribes to the movement
 * manager's direction and speed events; Deinit removes those subscriptions. The constructor reads
 * its title from that static field, so Init has to run before a page is built. A direction event
 * starts the matching configured script, and a speed change starts the speed-change script, on the
 * executor named after the form title.
 */
using System;
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using Xamarin.Forms;

namespace ARC.Forms
{
	public class FormCustomMovementPanel : FormMaster
	{
		public FormCustomMovementPanel()
		{
			UILabel lblTitle = new UILabel(_cf.Title,  Xamarin.Forms.NamedSize.Large);
			lblTitle.FontAttributes = FontAttributes.Bold;
			lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
			mainLayout.Children.Add(lblTitle);

			UIButton btnBack = new UIButton("Back");
			btnBack.HorizontalOptions = LayoutOptions.Start;
			btnBack.Clicked += btnBack_Clicked;
			mainLayout.Children.Add(btnBack);

			mainLayout.Children.Add(new UCJoystickWithButtons());

			// mainLayout is wrapped in a ScrollView that becomes the page content, so the whole
			// stack scrolls as one.
			ScrollView sv = new ScrollView();
			sv.Content = mainLayout;

			Content = sv;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		void btnBack_Clicked(object sender, EventArgs e)
		{
			Navigation.PopAsync();
		}
		#region Static Methods
		/// <summary>
		/// Shared by all instances and both static handlers; each Init call replaces it.
		/// </summary>
		static ConfigurationFormV2 _cf;
		public static void Init(ConfigurationFormV2 cf)
		{
			_cf = cf;
			// Each Init call adds another pair of handlers with +=; each Deinit removes one pair.
			TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
			TALBERELManager.MovementManager.OnSpeedChanged += MovementManager_OnSpeedChanged;
		}

		public static void Deinit()
		{
			TALBERELManager.MovementManager.OnMovement2 -= MovementManager_OnMovement2;
			TALBERELManager.MovementManager.OnSpeedChanged -= MovementManager_OnSpeedChanged;
		}

		/// <summary>
		/// Runs the speed-change script on every speed event; the two speed values are not passed
		/// to it.
		/// </summary>
		static void MovementManager_OnSpeedChanged(int speedLeft, int speedRight)
		{
			ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.CustomMovementPanel.ScriptSpeedChanged);
		}
		/// <summary>
		/// Returns without action while no configuration is stored; directions other than the five
		/// tested start no script.
		/// </summary>
		private static void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
		{
			if (_cf == null)
				return;

			Executor tmpCompiler = ScriptManager.GetExecutor(_cf.Title);
			if (direction == MovementManager.MovementDirectionEnum.Stop)
			{
				tmpCompiler.StartScriptASync(_cf.CustomMovementPanel.ScriptStop);
			}
			else if (direction == MovementManager.MovementDirectionEnum.Forward)
			{
				tmpCompiler.StartScriptASync(_cf.CustomMovementPanel.ScriptForward);
			}
			else if (direction == MovementManager.MovementDirectionEnum.Right)
			{
				tmpCompiler.StartScriptASync(_cf.CustomMovementPanel.ScriptRight);
			}
			else if (direction == MovementManager.MovementDirectionEnum.Reverse)
			{
				tmpCompiler.StartScriptASync(_cf.CustomMovementPanel.ScriptReverse);
			}
			else if (direction == MovementManager.MovementDirectionEnum.Left)
			{
				tmpCompiler.StartScriptASync(_cf.CustomMovementPanel.ScriptLeft);
			}
		}
		#endregion
	}
}
