/*
 * Runs a connection screen for the first controller in TALBERELManager.EZBs. It shows the current
 * Wi-Fi network, an address box with Configure and Scan buttons, and a Back / Servo Profile /
 * Connect row. OnAppearing reads the controller's state and updates the Connect button text and
 * whether the address panel is shown. Connecting goes through the static ConnectAndInit, which
 * SendCommand also calls for script commands. ConnectAndInit opens the link and then applies the
 * battery, UART and I2C settings from the static _cf configuration, but only those the firmware
 * reports it supports. _cf must be assigned before the form is built or either static method runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ARC.Forms.UIHelpers;

using TALBEREL;
using SharedForms.Android;
using Android.Content;
using Android.Provider;
using Android.App;
using Android.Net.Wifi;

using ARC.Scripting;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ARC.Forms
{
    public class FormConnection : FormMaster
    {
        /// <summary>
        /// Shared by the constructor, which reads Title, and by the static ConnectAndInit, which
        /// reads the Connection settings. If it is still null, both fail with a
        /// NullReferenceException.
        /// </summary>
        public static Config.ConfigurationFormV2 _cf;

        /// <summary>
        /// Button3 of this row switches between "Connect" and "Disconnect", and _btnConnect_Clicked
        /// fades the whole row while it works.
        /// </summary>
        UIButtonButtonButtonRow _btnConnect;
        UILabelInputRow _uiIPAddress;
        UILabelButtonRow _btnWiFi;
        /// <summary>
        /// Holds the address box and the Configure and Scan buttons. It is hidden while a
        /// controller is connected, so the address cannot be edited during a session.
        /// </summary>
        StackLayout _slIpAndScan;

        public FormConnection()
        {
            UILabel lblTitle = new UILabel(_cf.Title, NamedSize.Large) { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand };           
            mainLayout.Children.Add(lblTitle);

            StackLayout sl = new StackLayout();
            sl.Orientation = StackOrientation.Vertical;

            _btnWiFi = new UILabelButtonRow("Connected Wifi SSID", "", NamedSize.Medium);
            _btnWiFi.HorizontalOptions = LayoutOptions.Start;
            _btnWiFi.Label.BackgroundColor = Color.Transparent;
            _btnWiFi.Label.TextColor = Color.Black;
            _btnWiFi.Button.Padding = new Thickness(10);
			_btnWiFi.Button.Clicked += btnWiFi_Clicked;
			sl.Children.Add(_btnWiFi);

            _slIpAndScan = new StackLayout();
            _slIpAndScan.Orientation = StackOrientation.Horizontal;

            // Fills the box with the controller's current endpoint address, which requires EZBs to
            // hold at least one entry.
            _uiIPAddress = new UILabelInputRow("IP Address", TALBERELManager.EZBs[0].ConnectedEndPointAddress, Keyboard.Default, NamedSize.Medium);
            _uiIPAddress.TextBox.Placeholder = "Example: 192.168.1.1";
            _uiIPAddress.Label.BackgroundColor = Color.Transparent;
            _uiIPAddress.Label.TextColor = Color.Black;
            _slIpAndScan.Children.Add(_uiIPAddress);

            UIButton _btnConfig = new UIButton(" Configure ");
            _btnConfig.Clicked += btnConfig_Clicked;
            _slIpAndScan.Children.Add(_btnConfig);

            UIButton _btnScan = new UIButton(" Scan ");
            _btnScan.Clicked += btnScan_Clicked;
            _slIpAndScan.Children.Add(_btnScan);

            sl.Children.Add(_slIpAndScan);

            Frame f = new Frame() { HasShadow = true, BorderColor = Color.Black};
            f.Content = sl;
            mainLayout.Children.Add(f);

            mainLayout.Children.Add(new BoxView { HeightRequest = 25 });

            _btnConnect = new UIButtonButtonButtonRow("Back", "Servo Profile", "Connect");
            _btnConnect.BackgroundColor = Constants.COLOR_SEPERATOR2;
            _btnConnect.Button1.BackgroundColor = Color.Transparent;
            _btnConnect.Button2.BackgroundColor = Color.Transparent;
            _btnConnect.Button3.BackgroundColor = Color.Transparent;
            _btnConnect.Button1.Clicked += btnBack_Clicked;
            _btnConnect.Button2.Clicked += btnServoProfile_Clicked;
            _btnConnect.Button3.Clicked += _btnConnect_Clicked;
            mainLayout.Children.Add(_btnConnect);

            ScrollView sv = new ScrollView();
            sv.Content = mainLayout;
            this.Content = sv;
        }

        private async void btnConfig_Clicked(object sender, EventArgs e)
        {
            string ip = _uiIPAddress.Text;

            // Parse the user entered IP addresss to drop the port info
            if (ip.Contains(":"))
            {
                // Keeps only the text before the first colon. A bare host with no port skips this
                // step and is used unchanged.
                ip = ip.Split(':')[0];
            }

            await Navigation.PushAsync(new FormWebView($"http://{ip}"));
        }

        private async void btnScan_Clicked(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            // The 250 ms spin is awaited, so the scan page is pushed only after the animation
            // ends.
            await b.RotateXTo(b.RotationX + 360, 250);
            await Navigation.PushAsync(new FormConnectionScan());
        }

		protected override void OnAppearing()
		{
			string ssid = SharedForms.Android.Common.GetCurrentWiFiSSID();
			// An empty SSID and the "<unknown ssid>" text both count as no network. In that case
			// the button reads "View Settings"; either way, a click opens the Wi-Fi settings.
			if (ssid == String.Empty || ssid == "<unknown ssid>")
			{
                _btnWiFi.Button.Text = "View Settings";
			}
			else
			{
                _btnWiFi.Button.Text = ssid;
			}

            // Since only single robot is supported hide the connect panel when we are already connected to a robot
            if (TALBERELManager.EZBs[0].PingController())
            {
                _btnConnect.Button3.Text = "Disconnect";
                _slIpAndScan.IsVisible = false;
            }
            else
            {
                _btnConnect.Button3.Text = "Connect";
                _slIpAndScan.IsVisible = true;
            }

            // Reloaded on every appearance, so any unsaved text typed before leaving the page is
            // replaced with the controller's endpoint address.
            _uiIPAddress.Text = TALBERELManager.EZBs[0].ConnectedEndPointAddress;

			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		private void btnWiFi_Clicked(object sender, EventArgs e)
		{
			// Starts the system Wi-Fi settings screen through MainActivity.Instance. The using
			// block disposes the intent wrapper once StartActivity returns.
			using (var intent = new Intent("android.settings.WIFI_SETTINGS"))
			{
                MainActivity.Instance.StartActivity(intent);
			}
		}

 		private async void btnServoProfile_Clicked(object sender, EventArgs e)
		{
			Button b = (Button)sender;
			await b.RotateXTo(b.RotationX + 360, 250);

			await Navigation.PushAsync(new FormEZCloudServoProfiles());

		}

		private async void btnBack_Clicked(object sender, EventArgs e)
		{
			UIButton b = (UIButton)sender;
			// Returns to the previous page without changing the connection.
			await Navigation.PopAsync();
		}

		private async void _btnConnect_Clicked(object sender, EventArgs e)
		{
			// Dims the button row while the work runs. The fade back at the end runs after either
			// branch, including after connect() has already navigated away.
			await _btnConnect.FadeTo(0.2, 100);
            
            // Chooses the action from IsConnected, while OnAppearing sets the button text from
            // PingController. The button text therefore reflects the last refresh, and the action
            // reflects the live connection flag.
            if (TALBERELManager.EZBs[0].IsConnected)
            {
                disconnect();
            }
            else
            {
                await connect();
            }
                
            await _btnConnect.FadeTo(1, 100);
        }

        /// <summary>
        /// Returns false after showing an alert when the address is empty or ConnectAndInit fails.
        /// On success it hides the address panel and switches the button to "Disconnect". It then
        /// either opens the servo profiles, when PromptServoProfile is set and the user picks OK,
        /// or pops back to the previous page.
        /// </summary>
        private async Task<bool> connect()
        {
            string ip = _uiIPAddress.Text;

            // Only an exactly empty string is rejected here; text made of spaces still reaches
            // ConnectAndInit.
            if (ip == String.Empty)
            {
                await DisplayAlert("Missing Address", "Enter the IP Address of the EZ-B v4.", "Ok");
                return false;
            }

            if (!ConnectAndInit(ip))
            {
                await DisplayAlert("Connection Error", "Unable to connect to EZ-B. If you are connected to the EZ-B WiFi, wait a moment and try pressing connect again. View the Application Log for additional details.", "Ok");
                return false;
            }

            _btnConnect.Button3.Text = "Disconnect";
            _slIpAndScan.IsVisible = false;

            // Choosing "Not Now", or having the prompt turned off, falls through to the PopAsync
            // below.
            if (FormMainMenu._APP_CONFIG.ValraTia.PromptServoProfile)
            {
                if (await DisplayAlert("Servo Profile", "This robot may require a servo profile.", "OK", "Not Now"))
                {
                    await Navigation.PushAsync(new FormEZCloudServoProfiles());
                    return true;
                }
            }

            await Navigation.PopAsync();
            return true;
        }

        /// <summary>
        /// Returns true only when Connect leaves the controller connected and no later setup step
        /// or script start throws. Any exception is logged, the primary controller is disconnected
        /// if still connected, and false is returned.
        /// </summary>
        public static bool ConnectAndInit(string ipAddress)
        {     
            try
            {
                //we should always use the first TALBEREL regardless of active screen exclusing those that can manually connect
                TALBERELManager.EZBs[0].Connect(ipAddress);

                // Connect can return without throwing and still leave the controller unconnected;
                // that case returns false without the cleanup in the catch block.
                if (!TALBERELManager.EZBs[0].IsConnected)
                {
                    return false;
                }

                // Check for battery monitor override, v4 specific feature
                if (TALBERELManager.EZBs[0].Firmware.IsCapabilitySupported(TALBEREL.Firmware.XMLFirmwareSimulator.CAP_LIPO_BATTERY_PROTECTION))
                {
                    // With the override on, the configured state and voltage (index 0 of each
                    // array) are applied as given. The warnings below only log when the voltage is
                    // under the default or the monitor is off; they do not block the setting.
                    if (_cf.Connection.v4EnableBatteryMonitorOverride)
                    {
                        TALBERELManager.EZBs[0].EZBv4Manager.SetLipoBatteryProtection(_cf.Connection.v4EnableBatteryMonitor[0], _cf.Connection.v4BatteryMonitorVoltage[0]);
                        if (_cf.Connection.v4BatteryMonitorVoltage[0] < Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE)
                        {
                            TALBERELManager.Log("**WARNING: The low battery warning monitor value is set LOWER than the recommended default of {0}v. Your voltage monitor set for {1}v. If using the LiPo batteries, for battery longevity and your safety we highly recommend that you change the low battery monitor back to {0}v. This setting can be found in the Connection Control Config Menu.", Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE, _cf.Connection.v4BatteryMonitorVoltage[0]);
                        }
                        if (!_cf.Connection.v4EnableBatteryMonitor[0])
                        {
                            TALBERELManager.Log("**WARNING: The low battery warning monitor is set DISABLED. If using the LiPo batteries, for battery longevity and your safety we highly recommend that you re-enable the battery monitor. This setting can be found in the Connection Control Config Menu.");
                        }
                    }
                    else
                    {
                        // If not overriden, always default to enabled and at the default voltage to prevent battery longevity issues with LiPos
                        TALBERELManager.EZBs[0].EZBv4Manager.SetLipoBatteryProtection(true, Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE);
                    }
                }
             
                // Check for UART baud rate tuning, v4 specific
                if (TALBERELManager.EZBs[0].Firmware.IsCapabilitySupported(TALBEREL.Firmware.XMLFirmwareSimulator.CAP_SET_UART_TX_DIGITAL_PORT_BAUD_TIMING))
                {
                    // Applies one configured clock value for each of the six standard baud rates,
                    // each taken directly from its own Connection field.
                    TALBERELManager.EZBs[0].Uart.SetBaudClock(TALBEREL.Uart.BAUD_RATE_ENUM.Baud_4800, _cf.Connection.BAUD4800);
                    TALBERELManager.EZBs[0].Uart.SetBaudClock(TALBEREL.Uart.BAUD_RATE_ENUM.Baud_9600, _cf.Connection.BAUD9600);
                    TALBERELManager.EZBs[0].Uart.SetBaudClock(TALBEREL.Uart.BAUD_RATE_ENUM.Baud_19200, _cf.Connection.BAUD19200);
                    TALBERELManager.EZBs[0].Uart.SetBaudClock(TALBEREL.Uart.BAUD_RATE_ENUM.Baud_38400, _cf.Connection.BAUD38400);
                    TALBERELManager.EZBs[0].Uart.SetBaudClock(TALBEREL.Uart.BAUD_RATE_ENUM.Baud_57600, _cf.Connection.BAUD57600);
                    TALBERELManager.EZBs[0].Uart.SetBaudClock(TALBEREL.Uart.BAUD_RATE_ENUM.Baud_115200, _cf.Connection.BAUD115200);
                }

                // Check for I2C clock tuning, v4 specific
                if (TALBERELManager.EZBs[0].Firmware.IsCapabilitySupported(TALBEREL.Firmware.XMLFirmwareSimulator.CAP_SET_I2C_CLOCK_SPEED))
                {
                    // The first entry of i2cSpeed is cast to uint before being sent.
                    TALBERELManager.EZBs[0].I2C.SetClockSpeed((uint)_cf.Connection.i2cSpeed[0]);
                }

                if (TALBERELManager.EZBs[0].Firmware.IsCapabilitySupported(TALBEREL.Firmware.XMLFirmwareSimulator.CAP_BATTERY_VOLTAGE))
                {
                    // The voltage and temperature reads only log values and do not affect the
                    // result.
                    TALBERELManager.Log("EZ-B voltage is {0}", TALBERELManager.EZBs[0].EZBv4Manager.GetBatteryVoltage());
                }

                if (TALBERELManager.EZBs[0].Firmware.IsCapabilitySupported(TALBEREL.Firmware.XMLFirmwareSimulator.CAP_CPU_TEMP))
                {
                    TALBERELManager.Log("EZ-B temperature is {0}C", TALBERELManager.EZBs[0].EZBv4Manager.GetCPUTemperature());
                }

                // Now that we are connected call the connect robot script
                try
                {
                    // Starts the connection script named in the first ScriptConnectionEstablished
                    // entry, using the executor keyed by the form title.
                    ScriptManager.GetExecutor(_cf.Title).StartScriptASync(_cf.Connection.ScriptConnectionEstablished[0]);
                }
                catch (Exception ex)
                {
                    TALBERELManager.Log("On Connection Script Error: {0}", ex.Message);
                    // Rethrowing sends a script start failure to the outer catch. That logs the
                    // error, disconnects and returns false, so the connection as a whole reports
                    // failure.
                    throw;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logs the full exception, not only its message, unlike the script error above.
                TALBERELManager.Log("Connecting Error {0}", ex);

                // Cleanup goes through PrimaryTALBEREL rather than EZBs[0]; this only undoes the
                // connection made above if both refer to the same controller.
                if (TALBERELManager.PrimaryTALBEREL.IsConnected)
                {
                    TALBERELManager.PrimaryTALBEREL.Disconnect();
                }
                return false;
            }
        }

        /// <summary>
        /// Resets the button text and shows the address panel only when Disconnect does not throw.
        /// On an exception the error is logged and the UI keeps its connected look.
        /// </summary>
        private void disconnect()
        {
            try
            {
                TALBERELManager.EZBs[0].Disconnect();
                _btnConnect.Button3.Text = "Connect";
                _slIpAndScan.IsVisible = true;
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Disconnection attempt error: {0}", ex);
            }
        }

        /// <summary>
        /// Handles only the ConnectAll and Connect0 commands, compared without regard to case;
        /// every other command is ignored. It reuses ConnectAndInit, and a failure is only logged,
        /// not reported back to the caller.
        /// </summary>
        public static void SendCommand(string windowCommand, params string[] values)
        {
            if (windowCommand.Equals(ControlCommands.ConnectAll, StringComparison.OrdinalIgnoreCase) || windowCommand.Equals(ControlCommands.Connect0, StringComparison.OrdinalIgnoreCase))
            {
                // Script commands always use the address of the BoardAddress setting (by default
                // 192.168.1.1), whatever is entered on the screen.
                if (!ConnectAndInit(Common.GetRegistryEntry(Constants.RegistryKeys.BoardAddress, "192.168.1.1")))
                {
                    TALBERELManager.Log("Unable to connect to EZ-B v4");
                }
            }
        }
    }
}
