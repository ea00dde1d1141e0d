/*
 * Shows a sound board page whose buttons play configured audio clips, and handles the matching
 * script commands. All pages share one static SoundPlayer, which Init creates and Deinit disposes.
 * The click handlers, playFile and SendCommand all use it, so Init must have run first. Clips with
 * empty contents get no button and playFile ignores them, and script commands address clips by
 * their position in the configuration list, which GetSupportedControlCommands publishes as
 * Track_0, Track_1 and so on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ARC.Config;
using ARC.Config.Sub;


namespace ARC.Forms
{
    public partial class FormSoundBoard : FormMaster
    {
        private ARC.Config.ConfigurationFormV2 _cf;
        private static SoundPlayer _player;

        public FormSoundBoard(ARC.Config.ConfigurationFormV2 cf)
        {
            _cf = cf;

            var myLabel = new UIHelpers.UILabel(_cf.Title, NamedSize.Large);
            myLabel.FontAttributes = FontAttributes.Bold;
            myLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(myLabel);

            var btnLocal = new UIHelpers.UIButton("Back");
            btnLocal.HorizontalOptions = LayoutOptions.Start;
            btnLocal.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnLocal);

            StackLayout slCommand = new StackLayout();
            slCommand.HorizontalOptions = LayoutOptions.FillAndExpand;
            slCommand.VerticalOptions = LayoutOptions.FillAndExpand;
            slCommand.Orientation = StackOrientation.Horizontal;

            slCommand.Children.Add(new UC.UCJoystickWithButtons());

            WrapLayout bl = new WrapLayout();

            var bt = new UIHelpers.UIButton("  Stop  ");
            bt.BackgroundColor = Color.White;
            bt.TextColor = Color.Red;
            bt.Clicked += btnStop_Clicked;
            bl.Children.Add(bt);

            // Buttons are sorted by file name, and each keeps its file name in Name; bt_Clicked
            // finds the clip by that name, so the sorting doesn't change which clip plays.
            foreach (SoundBoardConfig csb in _cf.SoundBoard.SoundBoardList.OrderBy(m => m.Filename))
            {
                if (csb.Contents.Length == 0)
                {
                    continue;
                }

                bt = new UIHelpers.UIButton(csb.Filename + " •");
                bt.BackgroundColor = Color.White;
                bt.TextColor = Constants.COLOR_BLUE;
                bt.Name = csb.Filename;
                bt.Clicked += bt_Clicked;
                bl.Children.Add(bt);
            }
            ScrollView s = new ScrollView();
            s.Content = bl;

            slCommand.Children.Add(s);

            mainLayout.Children.Add(slCommand);

            this.Content = mainLayout;
        }

        /// <summary>
        /// This needs to be called every time a new script is loaded, since this class will have all the contents of all tabs
        /// </summary>
        public static void Init()
        {
            // The player is created only when none exists, so repeated calls keep the current one.
            if (_player == null)
            {
                _player = new SoundPlayer();
            }
        }


        /// <summary>
        /// This needs to be called every time a new script is loaded, since this class will have all the contents of all tabs
        /// </summary>
        public static void Deinit()
        {
            if (_player != null)
            {
                _player.Dispose();
                // Setting the field to null after disposing lets a later Init build a new player.
                _player = null;
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void btnStop_Clicked(object sender, EventArgs e)
        {
            // Stops the shared player, which also stops clips that script commands started.
            _player.Stop();
        }

        void bt_Clicked(object sender, EventArgs e)
        {
            UIHelpers.UIButton b = (UIHelpers.UIButton)sender;
            foreach (SoundBoardConfig csb in _cf.SoundBoard.SoundBoardList)
            {
                // The first clip with this file name plays, so a later clip with the same name
                // can't be reached from the page.
                if (csb.Filename == b.Name)
                {
                    playFile(csb);
                    break;
                }
            }
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }

        private static void playFile(SoundBoardConfig csb)
        {
            // Empty clips are skipped here as well, because script commands can pick them by
            // index.
            if (csb.Contents.Length == 0)
            {
                return;
            }

            try
            {
                // Playback errors are logged rather than thrown, so a clip that fails to play
                // doesn't break a button handler or a script.
                _player.Play(csb);
            }
            catch (Exception ex)
            {               
                TALBERELManager.Log("Error playing audio. {0}", ex.Message);
            }
        }

        /// <summary>
        /// Handling the commands for EZ-Script
        /// </summary>
        public static void SendCommand(ARC.Config.ConfigurationFormV2 cf, string windowCommand, params string[] values)
        {
            if (windowCommand.Equals(Scripting.ControlCommands.Track_Random, StringComparison.CurrentCultureIgnoreCase))
            {
                // A random index into the clip list; the chosen clip goes through playFile, so an
                // empty clip plays nothing.
                int sndNum = TALBERELManager.EZBs[0].GetRandomNumber(0, cf.SoundBoard.SoundBoardList.Length);

                List<int> tried = new List<int>();

                SoundBoardConfig csb = cf.SoundBoard.SoundBoardList[sndNum];

                playFile(csb);

            }
            else if (windowCommand.Equals(Scripting.ControlCommands.Stop, StringComparison.CurrentCultureIgnoreCase))
            {
                _player.Stop();
            }
            else if (windowCommand.ToLower().StartsWith("track_"))
            {
                // The rest of the lowercased command is the index, so "Track_2" plays the third
                // entry of the list in configuration order, not in the sorted button order.
                int sndNum = Convert.ToInt32(windowCommand.ToString().ToLower().Replace("track_", string.Empty));

                // An index past the end of the list is ignored.
                if (sndNum >= cf.SoundBoard.SoundBoardList.Length)
                {
                    return;
                }

                SoundBoardConfig csb = cf.SoundBoard.SoundBoardList[sndNum];

                playFile(csb);
            }
        }


        public static object[] GetSupportedControlCommands(ARC.Config.ConfigurationFormV2 config)
        {
            List<object> ret = new List<object>();

            ret.Add(Scripting.ControlCommands.Stop);
            ret.Add(Scripting.ControlCommands.Track_Random);

            // One Track_N entry per clip, empty clips included, numbered by list position to match
            // the parsing in SendCommand.
            for (int i = 0; i < config.SoundBoard.SoundBoardList.Length; i++)
            {
                SoundBoardConfig csb = config.SoundBoard.SoundBoardList[i];

                ret.Add(string.Format("Track_{0}", i));
            }
            
            return ret.ToArray();
        }
    }
}
