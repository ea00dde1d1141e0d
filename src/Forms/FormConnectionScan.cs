/*
 * Listens on UDP port 4242 for broadcast packets that announce devices, and lists each newly seen
 * device as a row the user can select. When the page appears, it binds a socket that allows
 * broadcasts and shared addresses, then starts an asynchronous receive. Each completed receive
 * runs getBroadcasts, which parses the packet, records a new device in _devices, queues its row
 * onto the UI thread and starts the next receive. Closing the page closes the socket, which ends
 * that loop, and choosing a row whose type starts with "EZ-B" stores its text on the first EZ-B
 * and returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;

using System.Net.Sockets;

using System.Net;


namespace ARC.Forms
{
    public partial class FormConnectionScan : FormMaster
    {
        /// <summary>
        /// One parsed announcement, holding the four fields taken from a broadcast in the order
        /// type, name, address, port, as read in getBroadcasts.
        /// </summary>
        private class TALBERELInstance
        {
            public string Type;
            public string IPAddress;
            public int Port;
            public string Name;

            public override string ToString()
            {
                return string.Format("{0} ({1}:{2}) (Type: {3})", Name, IPAddress, Port, Type);
            }
        }

        private StackLayout _slScan;

        private UdpClient _udp;

        private IPEndPoint _groupEP;

        /// <summary>
        /// Devices already shown. A packet whose address and type both match an entry here adds no
        /// row.
        /// </summary>
        List<TALBERELInstance> _devices = new List<TALBERELInstance>();

        /// <summary>
        /// True while the placeholder label may still be in _slScan, so the first parsed packet
        /// removes it before any device rows are added.
        /// </summary>
        private bool _containsInitMessage = true;

        public FormConnectionScan()
        {
            UIHelpers.UIButtonLabelButtonRow btnRow = new UIHelpers.UIButtonLabelButtonRow("Cancel", "Device Discovery", "Clear");
            btnRow.BackgroundColor = Constants.COLOR_SEPERATOR2;
            btnRow.Button1.BackgroundColor = Color.Transparent;
            btnRow.Button1.Clicked += btnBack_Clicked;
            btnRow.LabelTitle.BackgroundColor = Color.Transparent;
            btnRow.Button2.BackgroundColor = Color.Transparent;
            btnRow.Button2.Clicked += ButtonClear_Clicked;
            this.mainLayout.Children.Add(btnRow);

            _slScan = new StackLayout();
            _slScan.Orientation = StackOrientation.Vertical;
            this.mainLayout.Children.Add(_slScan);

            UIHelpers.UILabel labelInit = new UIHelpers.UILabel("Listening for EZ-B v4.x/2 devices.\r\n\r\n*Note: This feature is compatible with v4.x/2 and higher.", NamedSize.Medium);
            _slScan.Children.Add(labelInit);
            _containsInitMessage = true;

            // mainLayout, holding the button row and the scan list, is wrapped in a scroll view so
            // a long device list stays reachable.
            ScrollView sv = new ScrollView();

            sv.Content = mainLayout;

            this.Content = sv;
        }

        private void ButtonClear_Clicked(object sender, EventArgs e)
        {
            // Forgets the known devices and removes every row, including the placeholder text if
            // it is still there, so devices already seen are listed again on their next broadcast.
            _devices.Clear();
            _slScan.Children.Clear();
        }

        protected override void OnAppearing()
        {
            // Any local address on port 4242, so broadcasts sent to that port are received.
            _groupEP = new IPEndPoint(IPAddress.Any, 4242);
            _udp = new UdpClient();
            _udp.EnableBroadcast = true;
            // Address reuse is set before Bind, because socket options set after binding don't
            // apply to it; it lets other sockets share port 4242.
            _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udp.ExclusiveAddressUse = false;
            _udp.Client.Bind(_groupEP);
            // Starts the receive loop; getBroadcasts starts it again after each packet.
            _udp.BeginReceive(new AsyncCallback(getBroadcasts), null);

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Closing ends the pending receive, whose callback then throws
            // ObjectDisposedException or a SocketException, and either stops the loop.
            _udp.Close();
            base.OnDisappearing();
        }

        private void getBroadcasts(IAsyncResult res)
        {
            try
            {
                // EndReceive also overwrites _groupEP with the endpoint of the sender.
                byte[] received = _udp.EndReceive(res, ref _groupEP);
                string str = Encoding.ASCII.GetString(received);

                // Fields are separated by "||" and empty fields are dropped, so a packet
                // "T||N||A||23" yields Type "T", Name "N", IPAddress "A" and Port 23. Fields past
                // the fourth are ignored, and a packet with fewer than four is skipped without a
                // row.
                string[] strSplit = str.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                if (strSplit.Length >= 4)
                {
                    if (_containsInitMessage)
                    {
                        // This runs on the socket's callback thread, so the change to the UI goes
                        // through BeginInvokeOnMainThread.
                        Device.BeginInvokeOnMainThread(() => { _slScan.Children.Clear(); });
                        _containsInitMessage = false;
                    }

                    // A non-numeric port throws; the catch logs it and starts the next receive.
                    TALBERELInstance talberelInstance = new TALBERELInstance() { Type = strSplit[0], Name = strSplit[1], IPAddress = strSplit[2], Port = Convert.ToInt32(strSplit[3]) };

                    bool foundDevice = false;

                    foreach (TALBERELInstance i in _devices)
                    {
                        // A device is identified by address and type together, so a repeat with
                        // another name or port is ignored and the first row stays.
                        if (i.IPAddress == talberelInstance.IPAddress && i.Type == talberelInstance.Type)
                        {
                            foundDevice = true;
                            break;
                        }
                    }

                    if (!foundDevice)
                    {
                        UIHelpers.UIButtonLabelRow btnRow = new UIHelpers.UIButtonLabelRow(
                            string.Format("{0}:{1}", talberelInstance.IPAddress, talberelInstance.Port), 
                            string.Format("{0} ({1})", talberelInstance.Name,talberelInstance.Type));
                        // The type travels on the button so the click handler can turn away
                        // devices that aren't an EZ-B; the row's first text is address:port.
                        btnRow.Button1.CommandParameter = talberelInstance.Type;
                        btnRow.Button1.Clicked += ButtonSelect_Clicked;

                        _devices.Add(talberelInstance);

                        // Only render controls on UI thread
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _slScan.Children.Add(btnRow);
                        });
                    }
                } 

                // Starts the receive for the next packet; this runs for parsed and skipped packets
                // alike.
                _udp.BeginReceive(new AsyncCallback(getBroadcasts), null);
            }
            catch (ObjectDisposedException)
            { 
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("EZ-B Broadcast Listner Error: {0}", ex.Message);
                // A packet that can't be read is skipped; a socket error, as when the socket is
                // closed, ends the listening.
                if (!(ex is SocketException))
                    _udp.BeginReceive(new AsyncCallback(getBroadcasts), null);
            }
        }

        private async void ButtonSelect_Clicked(object sender, EventArgs e)
        {
            Button b = (Button)sender;

            string type = b.CommandParameter.ToString();

            // Only types beginning with "EZ-B" are accepted; any other type shows an alert and
            // leaves the page open.
            if (!type.StartsWith("EZ-B"))
            {
                await DisplayAlert("Incorrect Device", "Select an EZ-B. You have selected a " + type, "Ok");
                return;
            }

            // The clicked button's text becomes the endpoint address of the first EZ-B slot, and
            // the page then closes.
            TALBERELManager.EZBs[0].ConnectedEndPointAddress = b.Text;
            await Navigation.PopAsync();
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
