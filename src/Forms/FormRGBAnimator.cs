/*
 * Shows a page that lists a form's RGB animator actions as buttons, sorted by title, beside a
 * joystick control, and lets other code drive the same actions through control commands.
 * RGBAnimator objects are kept in a static list shared across pages and looked up by form title.
 * An animator is created on first use against the first EZB, with the I2C address from the
 * configuration. Button clicks and SendCommand both go through that lookup, so one animator serves
 * each title. ClearRGBAnimatorList disposes every cached animator and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using TALBEREL;
using TALBEREL.Classes;
using Xamarin.Forms;

namespace ARC.Forms
{
	public class FormRGBAnimator : FormMaster
	{
		#region Static methods
		/// <summary>
		/// Cache of animators, one per form title compared without case; entries are added by
		/// getRGBAnimator and removed only by ClearRGBAnimatorList.
		/// </summary>
		static volatile  List<RGBAnimator> _rgbAnimators = new List<RGBAnimator>();
		#endregion

		ConfigurationFormV2 _cf;
		public FormRGBAnimator(ConfigurationFormV2 cf)
		{
			_cf = cf;

			UILabel lblTitle = new UILabel(_cf.Title,  Xamarin.Forms.NamedSize.Large);
			lblTitle.FontAttributes = FontAttributes.Bold;
			lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
			mainLayout.Children.Add(lblTitle);

			UIButton btnBack = new UIButton("Back");
			btnBack.HorizontalOptions = LayoutOptions.Start;
			btnBack.Clicked += btnBack_Clicked;
			mainLayout.Children.Add(btnBack);

			StackLayout slMain = new StackLayout();
			slMain.HorizontalOptions = LayoutOptions.FillAndExpand;
			slMain.VerticalOptions = LayoutOptions.FillAndExpand;
			slMain.Orientation = StackOrientation.Horizontal;
			slMain.Children.Add(new UCJoystickWithButtons());

			WrapLayout wl = new WrapLayout();
			wl.Children.Clear();

			UIButton btnStop = new UIButton("Stop •");
			btnStop.BackgroundColor = Color.White;
			btnStop.TextColor = Color.Red;
			btnStop.Clicked += btnStop_Clicked;
			wl.Children.Add(btnStop);

			foreach (RGBAnimatorAction a in _cf.RGBAnimator.RGBAnimatorConfig.Actions.OrderBy(m => m.Title))
			{
				UIButton bt = new UIButton(a.Title + " •");
				bt.BackgroundColor = Color.White;
				bt.TextColor = Constants.COLOR_BLUE;
				// The action's GUID is kept in the button's Name so bt_Clicked can find the action
				// again.
				bt.Name = a.GUID;
				bt.Clicked += bt_Clicked;
				wl.Children.Add(bt);
			}

			ScrollView sv = new ScrollView { Content = wl };

			slMain.Children.Add(sv);
			mainLayout.Children.Add(slMain);
			this.Content = mainLayout;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		void btnStop_Clicked(object sender, System.EventArgs e)
		{
			getRGBAnimator(_cf).Stop();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}



		void bt_Clicked(object sender, EventArgs e)
		{
			UIButton b = (UIButton)sender;
			// Resolves the action from the GUID stored in Name when the button was built, then
			// runs it on this title's animator.
			getRGBAnimator(_cf).ExecAction(_cf.RGBAnimator.RGBAnimatorConfig.GetActionByGUID(b.Name));
		}

		void btnBack_Clicked(object sender, EventArgs e)
		{
			Navigation.PopAsync();
		}

		public static void ClearRGBAnimatorList()
		{
			foreach (var a in _rgbAnimators)
				a.Dispose();
			_rgbAnimators.Clear();
		}

		/// <summary>
		/// Linear search by name, ignoring case. When none matches, a new animator is made for
		/// EZBs[0], given the I2C address parsed from the configured hex string, added to the cache
		/// and returned.
		/// </summary>
		static RGBAnimator getRGBAnimator(ConfigurationFormV2 cf)
		{
			foreach (RGBAnimator rgba in _rgbAnimators)
			{
				if (rgba.Name.Equals(cf.Title, StringComparison.OrdinalIgnoreCase))
					return rgba;
			}

			RGBAnimator newRGBA = new RGBAnimator(TALBERELManager.EZBs[0], cf.Title);
			newRGBA.I2CAddress = Common.GetValueFromHexString(cf.RGBAnimator.I2CAddress);
			_rgbAnimators.Add(newRGBA);
			return newRGBA;
		}

		public static void SendCommand(ConfigurationFormV2 cf, string windowCommand, params string[] values)
		{
			try
			{
				RGBAnimator rgbAnim = getRGBAnimator(cf);
				// Commands are compared without case. Stop halts the animator. Action needs
				// exactly one value, the action title, which is looked up by title rather than by
				// GUID.
				if (windowCommand.Equals(ControlCommands.AutoPositionStop, StringComparison.OrdinalIgnoreCase))
				{
					rgbAnim.Stop();
				}
				else if (windowCommand.Equals(ControlCommands.AutoPositionAction, StringComparison.OrdinalIgnoreCase))
				{
					if (values.Length != 1)
					{
						throw new Exception("AutoPositionAction command requires the Action name as a parameter");
					}
					string actionName = values[0];
					rgbAnim.ExecAction(cf.RGBAnimator.RGBAnimatorConfig.GetActionByTitle(actionName));
				}
				else
				{
					throw new Exception("Unsupported command: " + windowCommand);
				}
			}
			catch (Exception ex)
			{
				// Errors, including an unknown command or a wrong argument count, are logged with
				// their message and not passed on to the caller.
				TALBERELManager.Log("RGB Eyes AutoPosition Control Error: {0}", ex.Message);
			}
		}

		/// <summary>
		/// Returns the stop command plus one entry per configured action: the action command, a
		/// comma, then the title in double quotes. Entries follow the configuration's order, not
		/// the sorted order of the buttons.
		/// </summary>
		public static object[] GetSupportedControlCommands(ConfigurationFormV2 config)
		{
			List<object> commands = new List<object>();
			commands.Add(ControlCommands.AutoPositionStop);
			foreach (RGBAnimatorAction a in config.RGBAnimator.RGBAnimatorConfig.Actions)
			{
				commands.Add(String.Format("{0}, \"{1}\"", ControlCommands.AutoPositionAction, a.Title));
			}
			return commands.ToArray();
		}
	}
}
