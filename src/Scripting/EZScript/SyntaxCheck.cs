/*
 * Supplies command-help text for EZScript. It holds a fixed table of call signatures, one string
 * per form of a command, and a lookup that returns every entry starting with the text typed so
 * far, ignoring case. Commands with several forms, such as Forward, WaitFor or round, have one
 * entry per form, so a lookup returns all of them in table order. The strings are display text
 * only, and nothing here parses or checks a script.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ARC.Scripting.EZScript
{
    /// <summary>
    /// Holds no state and has only static members, so it is used without creating an instance.
    /// </summary>
    public class SyntaxCheck
    {
        /// <summary>
        /// Each entry is a command name as typed in a script, followed by its parameter hints.
        /// Square brackets show allowed words or an optional argument, as in
        /// "[forward/stop/reverse/left/right]" or "[timeout]". Flow-control keywords such as If,
        /// EndIf and ":Label" appear without parentheses. Grouping in the table affects only the
        /// order of results. Because matching is by prefix, the spelling and spacing of each entry
        /// decide what a partial line can match: "Sleep(" matches "Sleep( milliseconds )", but
        /// "Sleep(1" matches nothing.
        /// </summary>
        private static readonly string[] _cmds =
        {
	    "Sleep( milliseconds )",
	    "SleepRandom( lowMilliSeconds, highMilliseconds )",

	    "Servo( servoPort, position )",
	    "PWM( digitalPort, speed )",
	    "PWMRandom( digitalPort, lowSpeed, highSpeed )",
	    "ServoSpeed( servoPort, speed )",
	    "ServoSpeedRandom( servoPort, speedMin, speedMax )",
	    "ServoUp( servoPort, count )",
	    "ServoDown( servoPort, count )",
	    "ServoRandom( servoPort, lowPos, highPos )",
	    "Move( servoPort, [forward/stop/reverse/left/right] )",

	    "Set( digitalPort, [on/off] )",
	    "SetRandom( digitalPort )",
	    "ToggleDigital( digitalPort )",

	    "Digital_Wait( digitalPort, [on/off] )",
	    "Digital_Wait( digitalPort, [on/off], delay ms )",
	    
	    "ADC_Wait( adcPort, [higher/lower], value )",
	    "ADC_Wait( adcPort, [higher/lower], value, delay ms )",
	    "ADC_Wait_Between( adcPort, low, high )",
	    "ADC_Wait_Between( adcPort, low, high, delay ms )",

        "WaitForChange( value )",
        "WaitForChange( value, timeout )",

        "WaitFor( expression )",
        "WaitFor( expression, timeout )",

	    "Movement_Wait( [forward/reverse/stop/left/right] )",
	    "Servo_Wait( servoPort, [higher/lower/equals], value )",
	    "WaitForServoMove( servoPort, [timeout] )",

	    "Ping_Wait( triggerPort, echoPort, [higher/lower], distance)",

	    "Forward()",
	    "Forward( speed )",
	    "Forward( speed, milliseconds )",
	    "Reverse()",
	    "Reverse( speed )",
	    "Reverse( speed, milliseconds)",
	    "Stop()",
	    "Left()",
	    "Left( speed )",
	    "Left( speed, milliseconds )",
	    "Right()",
	    "Right( speed )",
	    "Right( speed, milliSeconds )",

        "Up()",
        "Up( milliSeconds )",
        "Down()",
        "Down( milliSeconds )",
        "RollLeft()",
        "RollLeft( milliSeconds )",
        "RollRight()",
        "RollRight( milliSeconds )",
        "Land()",
        "TakeOff()",
        "DroneEmergency()",

	    "Say(\"text to speak\")",
	    "SayWait(\"text to speak\")",
	    "SayTALBEREL(\"text to speak\")",
	    "SayTALBERELWait(\"text to speak\")",
	    "StopTALBERELAudio()",
	    "SetVolume( 0-100 )",
        "SetVolume( 0-100, boardIndex )",

	    "SendSerial( digitalPort, baudRate, data, ...)",
        
        "I2CWrite( boardIndex, deviceAddress, hex data, ... )",
	    "I2CWriteBinary( boardIndex, deviceAddress, variable )",
	    "I2CReadBinary( boardIndex, deviceAddress, bytes to read, variable )",
	    "I2CClockSpeed( boardIndex, rate )",

	    "WaitUntilTime( hour, minute )",

	    "MP3TriggerPlayTrack( digitalPort, baud, trackNumber )",
	    "MP3TriggerPlayTrack( digitalPort, baud, trackNumber, pause time )",
	    "MP3TriggerNext( digitalPort, baud )",
	    "MP3TriggerPrev( digitalPort, baud )",
	    "MP3TriggerStop( digitalPort, baud )",
	    "MP3TriggerVolume( digitalPort, baud, volume )",
	    "MP3TriggerPlayRandomTrack( digitalPort, baud, lowTrackNumber, highTrackNumber )",

	    "ControlCommand( windowName, controlCommandParameter )",
	    "CC( windowName, controlCommandParameter )",

	    "Release( digitalPort )",
	    "ReleaseAll( [boardIndex] )",


	    "If",
	    "Else",
	    "ElseIf",
	    "EndIf",
	    "Goto",
	    ":Label",
	    "Return",

	    "SpeakRSSDescription( url, index )",
	    "SpeakRSSDescription( url )",
	    "SpeakRSS( url, index )",
	    "SpeakRSS( url )",
	    "SpeakStop()",
	    "SpeakVolume( 0-100 )",

	    "SpeakTwitter( twitterUserName, index )",
	    "SpeakTwitter( twitterUserName )",

	    "GPSStop( latitude, longitude, resolution )",

	    "RoboSapien( roboSapienCommand )",

	    "RoboQuad( roboQuadCommand )",
	    "Tweet( message )",
	    "HTTPGet( url )",

	    "Roomba( cmd )",

	
	    "Halt()",

	    "Print( txt )",
	    "PrintHex( txt )",
	    "Exec( EXE/BAT File )",
	    "Exec( EXE/BAT File, parameters )",
	    "Browser( url )",

	    "SetSpeed( 0-255 )",
	    "SetSpeed( 0-255, 0-255 )",
	    "SetSpeedLeft( 0-255 )",
	    "SetSpeedRight( 0-255 )",

	    "AutoPositionAction( actionName )",
	    "AutoPositionFrame( frameName )" ,
	    "AutoPositionFrame( frameName, speed )" ,
	    "AutoPositionFrame( frameName, speed, steps )" ,
	    "AutoPositionStop()",
	    "AutoPositionFrameJump( frameName )" ,

	    "FileDelete( filename )",
	    "FileWrite( filename, text )",
	    "FileWriteLine( filename, text )",

	    "FileReadReset( filename )",
	    "FileReadClose( filename )",

	    "PlayAudio( filename )",
	    "StopAudio()",

	    "Pause()",

	    "LoadProject( filename )",
	    "PushVar( namespace, cell, value )",
	    "AppendArray( variableName, value )",
	    "DefineArray( variableName, Size )",
	    "DefineArray( variableName, Size, DefaultByteValue )",
	    "FillArray( variableName, value )",
	    "ClearVariables()",
	    "ClearVariable( variable )",

	    "Repeat( variableName, startValue, endValue, increment )",
	    "EndRepeat",

	    "RepeatUntil( expression )",
	    "EndRepeatUntil",

	    "RepeatWhile( expression )",
	    "EndRepeatWhile",

	    "ShowControl( controlName )",
	    "CloseControl()",
	    "ShowDesktop( desktopNumber )",


	    "UARTInit( boardIndex, port, baud )",
	    "UARTWrite( boardIndex, port, data )",
	    "UARTWriteBinary( boardIndex, port, array )",
	    "UARTReadBinary( boardIndex, port, bytes to read, array )",


	    "SendUDP( hostname, port, data )",

	    "SleepPC( Suspend|Hibernate, force, wake )",

	    "DumpVariables()",

	    "SoundNote( Note, Length )",
	    "SoundNote( Note, Length, WaveType )",

        "ComOpen( port, baudRate )",
        "ComClose( port )",
        "ComWrite( port, string )",
        "ComWriteLine( port, string )",
        "ComWriteBinary( port, array )",
        "ComReadBinary( port, bytes to read, array )",
        "ComClearInput( port )",
	    "SetServoMin( port, minPosition )",
	    "SetServoMax( port, maxPoisition )",

	    "Sort( arrayVariable, ascending|descending )",
	    "Map( value, inputMin, inputMax, containerMin, containerMax )",

	    "Sin( num )",
	    "Cos( num )",
	    "tan( num )",
	    "sec( num )",
	    "csc( num )",
	    "cot( num )",
	    "asin( num )",
	    "acos( num )",
	    "atan( num )",
	    "sinh( num )",
	    "cosh( num )",
	    "tanh( num )",
	    "abs( num )",
	    "sqrt( num )",
	    "ciel( num )",
	    "floor( num )",
	    "exp( num )",
	    "log10( num )",
	    "log( num )",
	    "max( num1, num2 )",
	    "min( num1, num2 )",
	    "round( num )",
	    "round( num, decimals )",
	    "e()",
	    "Pi()",
	    "Now()",
	    "Today()",
	    "Mindate()",
	    "Maxdate()",
	    "MonthName()",
	    "AddDays( date, days )",
	    "AddMonths( date, months )",
	    "AddYears( date, years )",
	    "AddHours( date, hours )",
	    "AddMinutes( date, minutes )",
	    "AddSeconds( date, seconds )",
	    "fmtnum( num, format )",
	    "fmtdate( date, format )",

        "CurrentUserId()",
	    "GetSpeedLeft()",
	    "GetSpeedRight()",
	    "GetSpeed()",
	    "GetVolume()",
	    "GetControlValue( controlName, value) ",

        "GetCPUTemp()",
        "GetVoltage()",
  
        "GetADC12( adcPort)",
        "GetADC( adcPort )",
        "GetDigital( digitalPort )",
        "GetServo( servoPort )",
        "GetServoRealtime( ServoPort )",
        "GetServoSpeed( servoPort )",

	    "FileExists( filename )",
	    "FileReadEnd( filename )",
	    "FileReadChar( filename )",
	    "FileReadLine( filename )",
	    "FileReadAll( filename )",
	    "FileReadLineRandom( filename )",

	    "GetArraySize( variable )",
	    "Length( variable )",
	    "GetByte( variable )",
	    "HttpGet( url )",
	    "IsConnected( boardIndex )",
	    "IsNumeric( variable )",
	    "ToString( variable )",
	    "AsciiToByte( variable )",
	    "GetAsByte( variable )",
	    "ToHexStr( variable )",
	    "GetPWM( digitalPort )",
	    "GetPing( digitalPort )",
	    "GetRandom( low, high )",
	    "GetRandomUnique( low, high )",
	    "GetCharAt( variable, position )",
	    "GetByteAt( variable, position )",

	    "power( value, power )",
	    "WaitForSpeech( timeout, speech list, seperated, by, comma )",
	    "PullVar( namespace, variable )",

        "i2cRead( boardIndex, deviceAddress, bytesToRead )",
	    "CheckForUpdate()",

        "UartAvailable( boardIndex, uartNumber )",
        "UartRead( boardIndex, uartNumber, bytesToRead )",
        "UartReadAvailable( boardIndex, uartNumber )",

        "ComReadLine( comPort )",
        "ComReadAll( comPort )",
        "ComRead( comPort, bytesToRead )",

        "SubString( variable, start, length )",
        "Contains( haystack, needle )",
        "IndexOf( haystack, needle )",
        "Split( variable, splitChar, fieldNumber )",


        "SetBits( bit7, bit6, bit5, bit4, bit3, bit2, bit1, bit0 )",
        "GetBit( variable, bitNumber )"  ,
        "ToBinaryString( variable )",
	    


        };

        /// <summary>
        /// Both sides are lowercased before comparing, so "HALT" and "halt" both return only
        /// "Halt()", and "round" returns both round forms. A null line passes the empty check and
        /// then throws when it is lowercased.
        /// </summary>
        public static string[] GetCommandHelp(string line)
        {
            List<string> ret = new List<string>();
            // Empty input returns an empty array instead of the whole table, which a prefix match
            // on an empty string would otherwise give.
            if (line == string.Empty)
            {
                return ret.ToArray();
            }

            foreach (var cmdLine in _cmds)
            {
                // Only the start of an entry is compared. "Say" returns Say, SayWait, SayTALBEREL
                // and SayTALBERELWait, while "Wait" returns the WaitFor, WaitForChange,
                // WaitForServoMove, WaitUntilTime and WaitForSpeech entries but not Digital_Wait.
                if (cmdLine.ToLower().StartsWith(line.ToLower()))
                {
                    ret.Add(cmdLine);
                }
            }
            // Always returns a new array, which is empty when nothing matches and is never null.
            return ret.ToArray();
        }
    }
}
