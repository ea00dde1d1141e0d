/*
 * Plays gzip-compressed sound clips from a form's configuration on the first EZB's sound output
 * and runs scripts tied to sample positions in a clip. The page shows a volume slider and one
 * button per non-empty clip, sorted by file name. SendCommand plays a random or numbered clip, or
 * stops playback. playFile passes each script's sample position to PlayData and stores the clip's
 * scripts in a static field. The progress handler subscribed by Init matches each reported
 * position against those scripts and starts the first match on a shared executor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ARC.Config;
using ARC.Config.Sub;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using TALBEREL;
using Xamarin.Forms;

namespace ARC.Forms
{
	public class FormSoundBoardEZBv4 : FormMaster
	{
		#region Static methods

		/// <summary>
		/// Guards Init so the progress handler is subscribed at most once until Deinit clears the
		/// flag.
		/// </summary>
		static bool _alreadyInitialized = false;
		/// <summary>
		/// Scripts of the clip started last, shared by every page and read by
		/// SoundV4_OnPlayProgress; replaced on each playFile call.
		/// </summary>
		static volatile SoundBoardv4Script[] _scripts;

		public static void Init()
		{
			if (_alreadyInitialized) return;
			TALBERELManager.PrimaryTALBEREL.SoundV4.OnPlayProgress += SoundV4_OnPlayProgress;
			_alreadyInitialized = true;
		}

		public static void Deinit()
		{
			_alreadyInitialized = false;
			TALBERELManager.PrimaryTALBEREL.SoundV4.OnPlayProgress -= SoundV4_OnPlayProgress;
		}
		#endregion

		#region Instance methods

		ConfigurationFormV2 _cf;
		Slider _sliderVolume;

		public FormSoundBoardEZBv4(ConfigurationFormV2 cf)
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

			StackLayout sl = new StackLayout();
			sl.VerticalOptions = LayoutOptions.StartAndExpand;
			sl.Orientation = StackOrientation.Vertical;

			_sliderVolume = new Slider();
			// Volume range is 1 to 200; the current EZB volume is truncated to int for the
			// starting position.
			_sliderVolume.Maximum = 200;
			_sliderVolume.Minimum = 1;
			_sliderVolume.Value = (int)TALBERELManager.EZBs[0].SoundV4.Volume;
			_sliderVolume.ValueChanged += _sliderVolume_ValueChanged;
			sl.Children.Add(_sliderVolume);

			WrapLayout wl = new WrapLayout();

			UIButton btnStop = new UIButton("  Stop  ");
			btnStop.BackgroundColor = Color.White;
			btnStop.TextColor = Color.Red;
			btnStop.Clicked += btnStop_Clicked;
			wl.Children.Add(btnStop);

			foreach (SoundBoardv4Config sbl in _cf.SoundBoardv4.SoundBoardList.OrderBy(m => m.Filename))
			{
				// Clips with no stored data get no button.
				if (sbl.ContentsCompressed.Length == 0) continue;

				UIButton bt = new UIButton(sbl.Filename + " •");
				bt.BackgroundColor = Color.White;
				bt.TextColor = Constants.COLOR_BLUE;
				// The clip GUID is kept in Name so bt_Clicked can find the configuration entry.
				bt.Name = sbl.GUID;
				bt.Clicked += bt_Clicked;
				wl.Children.Add(bt);           
			}

			ScrollView sv = new ScrollView { Content = wl };

			sl.Children.Add(sv);
			slMain.Children.Add(sl);
			mainLayout.Children.Add(slMain);
			this.Content = mainLayout;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}
		#endregion

		#region UI EventHandlers
		void btnStop_Clicked(object sender, EventArgs e)
		{
			TALBERELManager.EZBs[0].SoundV4.Stop();
		}

		void bt_Clicked(object sender, EventArgs e)
		{
			UIButton b = (UIButton)sender;
			// Searches the unsorted list by GUID; the first match plays with its scripts, and a
			// GUID with no match does nothing.
			foreach (SoundBoardv4Config sbl in _cf.SoundBoardv4.SoundBoardList)
			{
				if (sbl.GUID == b.Name)
				{
					playFile(sbl, true);
					return;
				}
			}
		}

		void btnBack_Clicked(object sender, EventArgs e)
		{
			Navigation.PopAsync();
		}

		void _sliderVolume_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			// Slider values are doubles; the fractional part is dropped before setting the volume.
			TALBERELManager.EZBs[0].SoundV4.Volume = (int)e.NewValue;
		}
		#endregion

		/// <summary>
		/// Skips empty clips. With executeScripts false, PlayData receives an empty sample list,
		/// yet _scripts still takes the clip's scripts. Failures are logged with their message, not
		/// thrown.
		/// </summary>
		static void playFile(SoundBoardv4Config csb, bool executeScripts)
		{
			if (csb.ContentsCompressed.Length == 0) return;
			try
			{
				List<int> scriptSamples = new List<int>();
				if (executeScripts)
				{
					foreach (SoundBoardv4Script sbs in csb.Scripts)
					{
						scriptSamples.Add(sbs.SamplePosition);
					}
				}
				// Set before playback starts so progress events for this clip are matched against
				// its scripts.
				_scripts = csb.Scripts;
				// The compressed bytes are decompressed as PlayData reads them; both streams are
				// disposed once PlayData returns.
				using (MemoryStream uncompressedStream = new MemoryStream(csb.ContentsCompressed))
				using (GZipStream decompressed = new GZipStream(uncompressedStream, CompressionMode.Decompress))
					TALBERELManager.EZBs[0].SoundV4.PlayData(decompressed, scriptSamples.ToArray());
			}
			catch (Exception ex)
			{
				TALBERELManager.Log("Error playing audio. {0}", ex.Message);
			}
		}

		/// <summary>
		/// Runs only the first script whose position equals the reported sample, on a fixed
		/// executor name rather than the form title.
		/// </summary>
		public static void SoundV4_OnPlayProgress(int samplePosition)
		{
			foreach (SoundBoardv4Script sbs in _scripts)
			{
				if (sbs.SamplePosition == samplePosition)
				{
					ARC.Scripting.ScriptManager.GetExecutor("SoundBoardv4-script-executor").StartScriptASync(sbs.ScriptDefinition);
					return;
				}
			}
		}

		public static void SendCommand(ConfigurationFormV2 cf, string windowCommand, params string[] values)
		{
			// Random picks an index from the EZB's GetRandomNumber with bounds 0 and the list
			// length; an empty clip picked this way is skipped by playFile.
			if (windowCommand.Equals(ControlCommands.Track_Random, StringComparison.OrdinalIgnoreCase))
			{
				int r = TALBERELManager.EZBs[0].GetRandomNumber(0, cf.SoundBoardv4.SoundBoardList.Length);
				SoundBoardv4Config sb = cf.SoundBoardv4.SoundBoardList[r];
				playFile(sb, true);
			}
			else if (windowCommand.Equals(ControlCommands.Stop, StringComparison.OrdinalIgnoreCase))
			{
				TALBERELManager.EZBs[0].SoundV4.Stop();
			}
			else if (windowCommand.ToLower().StartsWith("track_"))
			{
				// The text after "track_" is the list index, so Track_3 plays the fourth clip; an
				// index at or past the list length is ignored. A single value "ignoreScript" plays
				// the clip without its scripts.
				int track = Convert.ToInt32(windowCommand.ToString().ToLower().Replace("track_", String.Empty));
				if (track >= cf.SoundBoardv4.SoundBoardList.Length) return;
				SoundBoardv4Config sb = cf.SoundBoardv4.SoundBoardList[track];

				bool executeScripts = true;
				if (values.Length == 1 && values[0].Equals("ignoreScript", StringComparison.OrdinalIgnoreCase))
					executeScripts = false;

				playFile(sb, executeScripts);
			}
		}

		/// <summary>
		/// Returns Stop, Track_Random, then two entries per clip index, Track_i and Track_i with
		/// "ignoreScript"; two clips give six commands.
		/// </summary>
		public static object[] GetSupportedControlCommands(ConfigurationFormV2 config)
		{
			List<object> commands = new List<object>();
			commands.Add(ControlCommands.Stop);
			commands.Add(ControlCommands.Track_Random);
			for (int i = 0; i < config.SoundBoardv4.SoundBoardList.Length; i++)
			{
				commands.Add(String.Format("Track_{0}", i));
				commands.Add(String.Format("Track_{0}, \"ignoreScript\"", i));
			}
			return commands.ToArray();
		}
	}
}
