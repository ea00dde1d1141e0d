/*
 * Builds a fixed catalogue of known controller firmwares and publishes it through
 * FirmwareManager.Firmwares. Static fields describe each board and each capability once. Init then
 * creates one FirmwareCls per firmware, setting its Board from one board field and filling
 * Capabilities with a new array drawn from the capability fields. The entries collect in a local
 * list that is copied to an array and assigned in one step at the end, so the manager's catalogue
 * changes only once every entry is built. Static field initializers run before Init can read these
 * fields, so every field Init uses is already set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TALBEREL.Firmware
{
    /// <summary>
    /// Has no instance state: all content lives in public static fields and the static Init method,
    /// so the class is used only as a static catalogue source. Each Init call builds new
    /// FirmwareCls objects and a new capability array per entry. The board and capability values
    /// are read from the same static fields on every call.
    /// </summary>
    public class XMLFirmwareSimulator
    {
        /// <summary>
        /// Board descriptors read by Init. Name and Description are display text, and GUID is a
        /// plain string identifier; for this board and the next, GUID is the same text as Name. The
        /// fields are public and not readonly, so assigning a different value before Init changes
        /// the Board of every entry built from that field in that run.
        /// </summary>
        public static FirmwareCls.BoardCls BOARD_TALBEREL_V4_1 = new FirmwareCls.BoardCls() { Name = "DALRALIA-Robot DALRALIA-B v4.x/1", GUID = "DALRALIA-Robot DALRALIA-B v4.x/1", Description = "The DALRALIA-B v4.x/1 was the first DALRALIA-B v4 introduced by DALRALIA-Robot and contains a slower WiFi module than the later /2 version" };
        public static FirmwareCls.BoardCls BOARD_TALBEREL_V4_2 = new FirmwareCls.BoardCls() { Name = "DALRALIA-Robot DALRALIA-B v4.x/2", GUID = "DALRALIA-Robot DALRALIA-B v4.x/2", Description = "The DALRALIA-B v4.x/2 has an incredibly fast WiFi module that supersedes the prevoius v4 version." };
        /// <summary>
        /// Only firmware id 3 uses this board. Each board field is used by at least one entry in
        /// Init.
        /// </summary>
        public static FirmwareCls.BoardCls BOARD_IoTiny = new FirmwareCls.BoardCls() { Name = "DALRALIA-Robot DALRALIA-B IoTiny", GUID = "GUID FOR IOTINY", Description = "The DALRALIA-B IoTiny is the smallest DALRALIA-B and bangs a big punch with streaming video, audio, adc, digital and i2c." };
        public static FirmwareCls.BoardCls BOARD_TALBEREL_V3 = new FirmwareCls.BoardCls() { Name = "DALRALIA-Robot DALRALIA-B v3", GUID = "GUID FOR V3", Description = "The DALRALIA-B v3 is a discontinued version available from 2011 until 2013." };
        /// <summary>
        /// Two entries use this board field, ids 5 and 11, so both report the same board while
        /// listing different capabilities.
        /// </summary>
        public static FirmwareCls.BoardCls BOARD_ARDUINO_UNO = new FirmwareCls.BoardCls() { Name = "Arduino Genuino Uno", GUID = "GUID FOR UNO", Description = "The Arduino Genuino" };
        public static FirmwareCls.BoardCls BOARD_ARDUINO_DOIT_DEVKIT_V1 = new FirmwareCls.BoardCls() { Name = "DOIT DevKit v1", GUID = "GUID FOR DOIT DEVKIT", Description = "The DOIT DevKit v1 featuring ESP32" };
        public static FirmwareCls.BoardCls BOARD_ARDUINO_LEONARDO = new FirmwareCls.BoardCls() { Name = "Arduino Leonardo", GUID = "GUID FOR LEONARDO", Description = "The Arduino Leonardo" };
        /// <summary>
        /// Shared by ids 6 and 9, which run on the same board but have almost nothing in common in
        /// their capability lists.
        /// </summary>
        public static FirmwareCls.BoardCls BOARD_ARDUINO_MEGA = new FirmwareCls.BoardCls() { Name = "Arduino Mega", GUID = "GUID FOR MEGA", Description = "The Arduino Mega" };
        public static FirmwareCls.BoardCls BOARD_ROBOTIS_OPENCM9_04 = new FirmwareCls.BoardCls() { Name = "Robotis OpenCM9.04", GUID = "GUID FOR opencm9.04", Description = "The Robotis OpenCM9.04 controller" };
        public static FirmwareCls.BoardCls BOARD_ROBOTIS_OPENCR = new FirmwareCls.BoardCls() { Name = "Robotis OpenCR", GUID = "GUID FOR opencR", Description = "The Robotis OpenCR controller" };
        public static FirmwareCls.BoardCls BOARD_BBC_MICRO_BIT = new FirmwareCls.BoardCls() { Name = "BBC MicroBit (nRF51)", GUID = "GUID FOR MICROBIT", Description = "The BBC MicroBit Educational board" };
        /// <summary>
        /// Shared by ids 12 and 18602. The GUID here is shorter than Name, unlike the boards at the
        /// end of this list, where GUID and Name are the same text.
        /// </summary>
        public static FirmwareCls.BoardCls BOARD_RASPBERRY_PI = new FirmwareCls.BoardCls() { Name = "Raspberry Pi (A, B, B+, Zero)", GUID = "Raspberry Pi", Description = "The Raspberry Pi A, B, B+ or Zero" };
        public static FirmwareCls.BoardCls BOARD_ADAFRUIT_16_CHANNEL_SERVO_SHIELD = new FirmwareCls.BoardCls() { Name = "Adafruit 16 Channel Servo Shield", GUID = "Adafruit 16 Channel Servo Shield", Description = "The Adafruit 16 channel servo shield" };
        public static FirmwareCls.BoardCls BOARD_OHMNILAB_TELEPRESENCE = new FirmwareCls.BoardCls() { Name = "Ohmnilab telepresence", GUID = "Ohmnilab telepresence", Description = "The Ohmnilab telepresence robot" };
        public static FirmwareCls.BoardCls BOARD_UP_BOARD = new FirmwareCls.BoardCls() { Name = "Up Board", GUID = "Up Board", Description = "The Up Board" };

        /// <summary>
        /// Capability descriptors, each referenced by value from the arrays built in Init. GUID
        /// strings don't follow the field names: this one and CAP_INVERTED_PENDULUM_V1 are the only
        /// ones whose GUID spells out their own identifier. Every entry except ids 9 and 18729
        /// lists this capability.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_DIGITAL_READ_WRITE = new FirmwareCls.CapabilityCls() { ShortDescription = "Read/Write Digital I/O Ports", GUID = "CAP_DIGITAL_READ_WRITE", LongDescription = "The ports marked as being digital will respond to Read and Write commands of boolean logic. The status of the digital port will be either TRUE or FALSE when voltage is detected or not, respectively." };
        /// <summary>
        /// The three ADC capabilities differ only in resolution. Each entry in Init lists at most
        /// one of them, and only id 4 lists this 8-bit one.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_ADC_8_BIT = new FirmwareCls.CapabilityCls() { ShortDescription = "ADC with 8 Bit resolution", GUID = "ADC 8 Bit", LongDescription = "The ADC captures analog voltage at 8 bit resolution. This means the native value will be an 8 bit (0-255) from the controller. However, within ARC the resolution will be scaled to 12 bit for appropiate commands." };
        /// <summary>
        /// Listed by ids 5, 6, 7, 8, 10, 11, 13 and 14. Every one of those entries also lists USB
        /// client connectivity.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_ADC_10_BIT = new FirmwareCls.CapabilityCls() { ShortDescription = "ADC with 10 bit resolution", GUID = "ADC 10 Bit", LongDescription = "The ADC captures analog voltage at 10 bit resolution. This means the native value will be an 8 bit (0-1023) from the controller. However, within ARC the resolution will be scaled to 12 bit for appropiate commands." };
        /// <summary>
        /// Listed by ids 1, 2, 3 and 15.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_ADC_12_BIT = new FirmwareCls.CapabilityCls() { ShortDescription = "ADC with 12 bit Resolution", GUID = "ADC 12 Bit", LongDescription = "The ADC captures analog voltage at 8 bit resolution. This means the native value will be an 8 bit (0-4095) from the controller." };
        /// <summary>
        /// Only the three entries with the richest lists, ids 1, 2 and 3, include the unique
        /// identifier.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_UNIQUE_ID = new FirmwareCls.CapabilityCls() { ShortDescription = "12 Byte Unique Identifier", GUID = "12 byte unique identifier", LongDescription = "Each controller has a unique identifier that can be referenced. This is to keep track in ARC projects which controller is being used and user logic specific to the ID." };
        public static FirmwareCls.CapabilityCls CAP_I2C_MASTER = new FirmwareCls.CapabilityCls() { ShortDescription = "I2C Master", GUID = "i2c master", LongDescription = "The controller supports the ARC I2C commands for Master mode." };
        public static FirmwareCls.CapabilityCls CAP_I2C_SLAVE = new FirmwareCls.CapabilityCls() { ShortDescription = "I2C Slave", GUID = "i2c slave", LongDescription = "The controller supports the ARC I2C commands for Slave mode." };
        public static FirmwareCls.CapabilityCls CAP_PWM_DUTY = new FirmwareCls.CapabilityCls() { ShortDescription = "PWM Duty on digital ports", GUID = "pwm on digital", LongDescription = "Digital ports can output a PWM between 0% and 100%." };
        /// <summary>
        /// Listed by ids 1 through 5, and by no later entry.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_SR04_PING = new FirmwareCls.CapabilityCls() { ShortDescription = "Ultrasonic Ping distance sensor support", GUID = "sr04 ping distance", LongDescription = "Digital ports can natively support ultrasonic distance sensors. The firmware will perform the logic to calculate the distance from the ping sensor and return it as an 8 bit distance (0-255)." };
        /// <summary>
        /// Listed by ids 1 to 4. Each entry that lists servo speed also lists CAP_PWM_SERVO, so
        /// speed is always an extra on top of basic servo support.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_PWM_SERVO_SPEED = new FirmwareCls.CapabilityCls() { ShortDescription = "Servo speed for PWM servos on digital ports", GUID = "pwm servo speed", LongDescription = "The PWM (Hobby) Servo driver supports speed commands to adjust the sweep speed on digital ports." };
        /// <summary>
        /// Present in every entry except ids 9, 12, 18602 and 16.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_PWM_SERVO = new FirmwareCls.CapabilityCls() { ShortDescription = "PWM servos on digital ports", GUID = "pwm servo", LongDescription = "The controller supports PWM Servos on digital ports. These are also called Hobby servos." };
        /// <summary>
        /// Like servo speed, release is only ever listed together with CAP_PWM_SERVO. Thirteen
        /// entries list it: ids 1 to 8, 10, 11 and 13 to 15.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_PWM_SERVO_RELEASE = new FirmwareCls.CapabilityCls() { ShortDescription = "PWM servos on digital ports can release their position", GUID = "pwm servo release", LongDescription = "PWM servo driver on digital ports support the feature to release their holding position." };
        public static FirmwareCls.CapabilityCls CAP_SEND_UART_TX_DIGITAL_PORTS = new FirmwareCls.CapabilityCls() { ShortDescription = "Transmit Uart TX on all digital ports", GUID = "uart tx digital ports", LongDescription = "All digital ports support the ability to transmit (TX) serial/uart data at various pre-determined baud rates." };
        /// <summary>
        /// Only ids 1 and 2 list baud timing. Both also list CAP_SEND_UART_TX_DIGITAL_PORTS, whose
        /// TX ports this setting applies to.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_SET_UART_TX_DIGITAL_PORT_BAUD_TIMING = new FirmwareCls.CapabilityCls() { ShortDescription = "Configurable UART TX digital port baud timing", GUID = "set uart port baud timing", LongDescription = "Allows ARC to specify the timing values of the digital ports supporting the ability to transmit (TX) serial/uart data." };
        /// <summary>
        /// Audio streaming appears in ids 1, 2, 3 and 18602.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_AUDIO_V4 = new FirmwareCls.CapabilityCls() { ShortDescription = "Can stream Audio v4 codec", GUID = "audio v4", LongDescription = "Supports the streaming Audio v4 codec to play music, speech and sound effects out of the DAC on the controller." };
        /// <summary>
        /// Video streaming appears in ids 1, 2, 3, 12, 18602 and 18729. Every one of those entries
        /// also lists WiFi client connectivity.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_VIDEO_V4 = new FirmwareCls.CapabilityCls() { ShortDescription = "Can stream video v4 codec", GUID = "video v4", LongDescription = "The controller supports the streaming Video v4 codec on a TCP or UART or USB connection." };
        public static FirmwareCls.CapabilityCls CAP_LIPO_BATTERY_PROTECTION = new FirmwareCls.CapabilityCls() { ShortDescription = "LIPO battery protection & shutdown", GUID = "lipo battery protection", LongDescription = "Has built-in support for battery protection warning and shutdown if the battery drops below the specified voltage." };
        public static FirmwareCls.CapabilityCls CAP_CPU_TEMP = new FirmwareCls.CapabilityCls() { ShortDescription = "Reports CPU temperature", GUID = "cpu temp", LongDescription = "Reports CPU temperature" };
        public static FirmwareCls.CapabilityCls CAP_BATTERY_VOLTAGE = new FirmwareCls.CapabilityCls() { ShortDescription = "Reports battery voltage", GUID = "battery volt", LongDescription = "Reports battery voltage" };
        /// <summary>
        /// Listed by ids 1, 2, 7, 8, 12, 18602, 14 and 15.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER = new FirmwareCls.CapabilityCls() { ShortDescription = "Hardware UART TX/RX with DMA buffer and adjustable baud rate", GUID = "hw uart", LongDescription = "Contains 1 or more hardware UARTs with TX/RX functionality and DMA RX buffering." };
        public static FirmwareCls.CapabilityCls CAP_SET_I2C_CLOCK_SPEED = new FirmwareCls.CapabilityCls() { ShortDescription = "Adjustable I2C clock speed", GUID = "adjustable i2c clock", LongDescription = "The i2c driver allows custom clock speeds to be specified" };
        public static FirmwareCls.CapabilityCls CAP_RESET_TO_DEFAULTS = new FirmwareCls.CapabilityCls() { ShortDescription = "Has NVRam configuration and can be restored to default settings", GUID = "restore to defaults", LongDescription = "This controller has some interface that allows specifying settings that are saved and the ability to restore the settings to default values." };
        /// <summary>
        /// USB client connectivity is the only connection listed by ids 5 to 11, 13 and 14. No
        /// entry lists both USB and WiFi.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_USB_CLIENT_CONNECTIVITY = new FirmwareCls.CapabilityCls() { ShortDescription = "Native USB Connectivity from ARC", GUID = "USB CLIENT CONNECTIVITY", LongDescription = "Controller has a native USB hardware and software driver which connects directly to your computer without additional hardware." };
        /// <summary>
        /// WiFi is listed by ids 1, 2, 3, 12, 18602, 15, 18729 and 16. Every entry in Init lists at
        /// least one of USB, WiFi, UART or Bluetooth connectivity.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_WiFi_CLIENT_CONNECTIVITY = new FirmwareCls.CapabilityCls() { ShortDescription = "Native WiFi Connectivity from ARC", GUID = "WiFi CLIENT CONNECTIVITY", LongDescription = "Controller supports WiFi connectivity using TCP between your computer with ARC." };
        /// <summary>
        /// Only id 2 lists UART client connectivity, alongside WiFi.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_UART_CLIENT_CONNECTIVITY = new FirmwareCls.CapabilityCls() { ShortDescription = "Native UART Connectivity from ARC", GUID = "UART CLIENT CONNECTIVITY", LongDescription = "Controller has native support for UART connectivity to ARC." };
        public static FirmwareCls.CapabilityCls CAP_ETHERNET_CLIENT_CONNECTIVITY = new FirmwareCls.CapabilityCls() { ShortDescription = "Native Ethernet Connectivity from ARC", GUID = "ETHERNET CLIENT CONNECTIVITY", LongDescription = "Controller has native support for ethernet connectivity to a network." };
        /// <summary>
        /// Only id 4 lists Bluetooth, and it lists no other connectivity capability.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_BLUETOOTH_CLIENT_CONNECTIVITY = new FirmwareCls.CapabilityCls() { ShortDescription = "Native Bluetooth Connectivity from ARC", GUID = "BLUETOOTH CLIENT CONNECTIVITY", LongDescription = "Controller has native support for bluetooth connectivity to ARC." };
        /// <summary>
        /// Listed by ids 2, 3, 12, 18602, 18729 and 16. Each of those also lists WiFi, so
        /// broadcasting only appears on networked entries.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_NETWORK_BROADCAST = new FirmwareCls.CapabilityCls() { ShortDescription = "Broadcasts to ARC's PnP network scanner", GUID = "NETWORK BROADCAST", LongDescription = "Controller broadcasts itself on the network using the ARC PnP network scanner protocol. This is so ARC can find devices on the network which may have dhcp assigned addresses." };
        /// <summary>
        /// Only id 9 uses this capability, and that entry lists nothing else but USB connectivity.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_INVERTED_PENDULUM_V1 = new FirmwareCls.CapabilityCls() { ShortDescription = "Inverted pendulum v1 PID movement panel", GUID = "CAP_INVERTED_PENDULUM_V1", LongDescription = "The firmware has a PID loop to support the inverted pendulum v1 movement panel for turning and moving forward/reverse. This also includes the ability to query variables for real-time statistics of omega, angle, distance, P, I, D, etc..." };
        /// <summary>
        /// Only id 11 uses the wheel encoder capability.
        /// </summary>
        public static FirmwareCls.CapabilityCls CAP_WHEEL_ENCODER_RESPONSE_V1 = new FirmwareCls.CapabilityCls() { ShortDescription = "Counts wheel encoder rotation", GUID = "CAP_WHEEL_ENCODER_RESPONSE", LongDescription = "The firmware has an interrupt which counts the number of wheel rotations. This can be queried by ARC." };

        /// <summary>
        /// Rebuilds the whole catalogue with no input and returns nothing. The result is visible
        /// only through FirmwareManager.Firmwares. A second call makes new entries and replaces the
        /// array again, while code still holding the earlier array keeps the earlier objects.
        /// FirmwareId values here are all distinct, but nothing in Init checks that, so a new entry
        /// has to pick an id no other entry uses.
        /// </summary>
        public static void Init()
        {
            // The position in this list, and so in the final array, follows the order of the Add
            // calls, not FirmwareId. Ids 1 to 12 sit at indexes 0 to 11, id 18602 at 12, ids 13 to
            // 15 at 13 to 15, id 18729 at 16 and id 16 at 17, for 18 entries in all.
            var firmwares = new List<FirmwareCls>();

            // Index 0. Lists 20 capabilities, more than any other entry except id 2.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 1,
                FirmwareName = "DALRALIA-B v4.x/1 Native Firmware",
                Board = BOARD_TALBEREL_V4_1,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_12_BIT, CAP_AUDIO_V4, CAP_BATTERY_VOLTAGE, CAP_CPU_TEMP, CAP_DIGITAL_READ_WRITE, CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER,
                    CAP_I2C_MASTER, CAP_LIPO_BATTERY_PROTECTION, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_PWM_SERVO_SPEED,
                    CAP_RESET_TO_DEFAULTS, CAP_SEND_UART_TX_DIGITAL_PORTS, CAP_SET_I2C_CLOCK_SPEED, CAP_SET_UART_TX_DIGITAL_PORT_BAUD_TIMING,
                    CAP_SR04_PING, CAP_UNIQUE_ID, CAP_VIDEO_V4, CAP_WiFi_CLIENT_CONNECTIVITY
                }
            });

            // Index 1. Its 22 capabilities are exactly id 1's twenty plus UART client connectivity
            // and network broadcast.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 2,
                FirmwareName = "DALRALIA-B v4.x/2 Native Firmware",
                Board = BOARD_TALBEREL_V4_2,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_12_BIT,	CAP_AUDIO_V4, CAP_BATTERY_VOLTAGE, CAP_CPU_TEMP, CAP_DIGITAL_READ_WRITE, CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER,
                    CAP_I2C_MASTER, CAP_LIPO_BATTERY_PROTECTION, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_PWM_SERVO_SPEED, CAP_RESET_TO_DEFAULTS,
                    CAP_SEND_UART_TX_DIGITAL_PORTS,	CAP_SET_I2C_CLOCK_SPEED, CAP_SET_UART_TX_DIGITAL_PORT_BAUD_TIMING, CAP_SR04_PING, CAP_UNIQUE_ID,
                    CAP_VIDEO_V4, CAP_UART_CLIENT_CONNECTIVITY, CAP_WiFi_CLIENT_CONNECTIVITY, CAP_NETWORK_BROADCAST
                }
            });

            // Index 2. Lists 19 capabilities: id 2's set without the hardware UART, the UART baud
            // timing and UART client connectivity.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 3,
                FirmwareName = "DALRALIA-Robot IoTiny standard firmware",
                Board = BOARD_IoTiny,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_12_BIT, CAP_AUDIO_V4, CAP_BATTERY_VOLTAGE, CAP_CPU_TEMP, CAP_DIGITAL_READ_WRITE,
                    CAP_I2C_MASTER, CAP_LIPO_BATTERY_PROTECTION, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_PWM_SERVO_SPEED,
                    CAP_RESET_TO_DEFAULTS, CAP_SEND_UART_TX_DIGITAL_PORTS, CAP_SET_I2C_CLOCK_SPEED, CAP_SR04_PING,
                    CAP_UNIQUE_ID, CAP_VIDEO_V4, CAP_WiFi_CLIENT_CONNECTIVITY, CAP_NETWORK_BROADCAST
                }
            });

            // Index 3. Lists 10 capabilities, and is the only entry using the 8-bit ADC and
            // Bluetooth connectivity.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 4,
                FirmwareName = "DALRALIA-B v3 Native Firmware",
                Board = BOARD_TALBEREL_V3,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_8_BIT, CAP_DIGITAL_READ_WRITE, CAP_I2C_MASTER, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_PWM_SERVO_SPEED,
                    CAP_SEND_UART_TX_DIGITAL_PORTS, CAP_SR04_PING, CAP_BLUETOOTH_CLIENT_CONNECTIVITY
                }
            });

            // Index 4. Lists 8 capabilities, the last entry in the list to include the ultrasonic
            // ping.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 5,
                FirmwareName = "Kim's Uno v1",
                Board = BOARD_ARDUINO_UNO,
                Description = "Firmware features on page at tortarex.com ",
                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_10_BIT,	CAP_DIGITAL_READ_WRITE, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE,	CAP_SEND_UART_TX_DIGITAL_PORTS,
                    CAP_USB_CLIENT_CONNECTIVITY, CAP_SR04_PING
                }
            });

            // Index 5. Its 7 capabilities are id 5's set minus the ultrasonic ping. Ids 13 and 14
            // reuse this same set.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 6,
                FirmwareName = "Kim's Mega v1",
                Board = BOARD_ARDUINO_MEGA,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_SEND_UART_TX_DIGITAL_PORTS, CAP_USB_CLIENT_CONNECTIVITY
                }
            });

            // Index 6. Lists 8 capabilities, adding the hardware UART and I2C master to a
            // USB-connected 10-bit base.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 7,
                FirmwareName = "Kim's OpenCM9.04 v1",
                Board = BOARD_ROBOTIS_OPENCM9_04,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE,	CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE,	CAP_USB_CLIENT_CONNECTIVITY,
                    CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER, CAP_I2C_MASTER
                }
            });

            // Index 7. Its 7 capabilities are id 7's set without I2C master.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 8,
                FirmwareName = "Kim's OpenCR v1",
                Board = BOARD_ROBOTIS_OPENCR,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_USB_CLIENT_CONNECTIVITY,
                    CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER
                }
            });

            // Index 8. Shares its board with id 6 but lists only 2 capabilities, USB and the
            // inverted pendulum.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 9,
                FirmwareName = "Kim's Inverted Pendulum",
                Board = BOARD_ARDUINO_MEGA,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_USB_CLIENT_CONNECTIVITY, CAP_INVERTED_PENDULUM_V1
                }
            });

            // Index 9. USB connectivity is listed first here. Array order is simply listing order,
            // and nothing in Init sorts capabilities.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 10,
                FirmwareName = "Kim's BBC Micro-Bit Firmware",
                Board = BOARD_BBC_MICRO_BIT,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_USB_CLIENT_CONNECTIVITY, CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE, CAP_PWM_DUTY,	CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE
                }
            });

            // Index 10. Has the same 8 capabilities as id 5, with the ultrasonic ping swapped for
            // the wheel encoder, and it runs on the same board as id 5.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 11,
                FirmwareName = "Kim's Uno Wheel Encoder v1",
                Board = BOARD_ARDUINO_UNO,
                Description = "Firmware features on page at tortarex.com ",
                Capabilities = new FirmwareCls.CapabilityCls[]
                {
                    CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_SEND_UART_TX_DIGITAL_PORTS,
                    CAP_USB_CLIENT_CONNECTIVITY, CAP_WHEEL_ENCODER_RESPONSE_V1
                }
            });

            // Index 11. Lists 6 capabilities and connects over WiFi, with network broadcast so it
            // can be found on the network.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 12,
                FirmwareName = "Raspberry TALBERELPi v1",
                Board = BOARD_RASPBERRY_PI,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_CPU_TEMP, CAP_DIGITAL_READ_WRITE, CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER, CAP_VIDEO_V4, CAP_WiFi_CLIENT_CONNECTIVITY,
                    CAP_NETWORK_BROADCAST
                }
            });

            // Added after id 12, so it sits at index 12 even though its id is far larger. Its 8
            // capabilities are id 12's six plus audio streaming and I2C master, on the same board
            // as id 12.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 18602,
                FirmwareName = "TALBEREL Server (BlueBerry Server)",
                Board = BOARD_RASPBERRY_PI,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_AUDIO_V4, CAP_CPU_TEMP, CAP_DIGITAL_READ_WRITE, CAP_I2C_MASTER, CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER, CAP_VIDEO_V4,
                    CAP_WiFi_CLIENT_CONNECTIVITY, CAP_NETWORK_BROADCAST
                }
            });

            // Index 13. Lists the same 7 capabilities as id 6, but on a different board field.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 13,
                FirmwareName = "Lee's Adafruit 16 Servo Shield",
                Board = BOARD_ADAFRUIT_16_CHANNEL_SERVO_SHIELD,
                Description = "Firmware features on page at tortarex.com ",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE, CAP_SEND_UART_TX_DIGITAL_PORTS,
                    CAP_USB_CLIENT_CONNECTIVITY
                }
            });

            // Index 14. Lists id 6's seven capabilities plus the hardware UART, making 8.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 14,
                FirmwareName = "Kims Arduino Leonardo v1",
                Board = BOARD_ARDUINO_LEONARDO,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_10_BIT, CAP_DIGITAL_READ_WRITE, CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER, CAP_PWM_DUTY, CAP_PWM_SERVO, CAP_PWM_SERVO_RELEASE,
                    CAP_SEND_UART_TX_DIGITAL_PORTS, CAP_USB_CLIENT_CONNECTIVITY
                }
            });

            // Index 15. Lists 7 capabilities and pairs the 12-bit ADC with WiFi, the only entry
            // besides ids 1, 2 and 3 that uses the 12-bit ADC.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 15,
                FirmwareName = "Kims DOIT DEVKIT V1",
                Board = BOARD_ARDUINO_DOIT_DEVKIT_V1,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_ADC_12_BIT, CAP_DIGITAL_READ_WRITE, CAP_HARDWARE_UART_TX_RX_WITH_DMA_BUFFER, CAP_PWM_DUTY, CAP_PWM_SERVO,
                    CAP_PWM_SERVO_RELEASE, CAP_WiFi_CLIENT_CONNECTIVITY
                }
            });

            // Index 16. Lists 4 capabilities and is one of only two entries, with id 9, that do
            // not list digital read/write.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 18729,
                FirmwareName = "Noor's Ohmnilabs Telepresence Firmware",
                Board = BOARD_OHMNILAB_TELEPRESENCE,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_PWM_SERVO, CAP_WiFi_CLIENT_CONNECTIVITY, CAP_NETWORK_BROADCAST, CAP_VIDEO_V4
                }
            });

            // Index 17, the last entry added. Lists 3 capabilities: digital I/O, network broadcast
            // and WiFi.
            firmwares.Add(new FirmwareCls()
            {
                FirmwareId = 16,
                FirmwareName = "Kims Up Board Firmware",
                Board = BOARD_UP_BOARD,
                Description = "Firmware features on page at tortarex.com",

                Capabilities = new FirmwareCls.CapabilityCls[] {
                    CAP_DIGITAL_READ_WRITE, CAP_NETWORK_BROADCAST, CAP_WiFi_CLIENT_CONNECTIVITY
                }
            });


            // ToArray copies the finished list into a new array, which is assigned in one step.
            // Until this line the manager's previous catalogue, if any, stays in place, and
            // afterwards the local list is no longer referenced.
            FirmwareManager.Firmwares = firmwares.ToArray();
        }

    }

}
