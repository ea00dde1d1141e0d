/*
 * Exposes servo control to scripts on an entry in TALBERELManager.EZBs, using entry 0 when no
 * index is given, with port numbers cast to ServoPortEnum. Increment and Decrement read, change
 * and write a position, and SetPositionRandom generates a value and then sets it; all three use
 * GetPosition and SetPosition. The WaitFor methods poll GetPosition every 100 ms until their
 * condition holds. They return the position, or -1 when the engine is null or cancellation is
 * requested. WaitForPositionEquals returns nothing in either case.
 */
using TALBEREL;
using System.Reflection;
using System.Threading;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class Servo : DynamicCommandTemplate
    {
        #region constructor
        public Servo(JavascriptEngine engine) : base(engine, "Servo", "Servo control methods") { }

        #endregion
        #region Dispose

        protected override void DisposeOverride() { }

        #endregion

        public void SetPosition(int port, int position)
        {
            SetPosition(port, position, 0);
        }

        public void SetPosition(int port, int position, int talberelIndex)
        {
            TALBERELManager.EZBs[talberelIndex].Servo.SetServoPosition((global::TALBEREL.Servo.ServoPortEnum)port, (int)position);
        }

        public int GetPosition(int port)
        {
            return GetPosition(port, 0);
        }

        public int GetPosition(int port, int talberelIndex)
        {
            // Increment, Decrement and every WaitFor method read positions through this method,
            // not through GetPositionRealtime.
            return TALBERELManager.EZBs[talberelIndex].Servo.GetServoPosition((global::TALBEREL.Servo.ServoPortEnum)port);
        }

        public int GetPositionRealtime(int port)
        {
            return GetPositionRealtime(port, 0);
        }

        public int GetPositionRealtime(int port, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].Servo.GetServoPositionRealtime((global::TALBEREL.Servo.ServoPortEnum)port);
        }

        public void SetMinPositionLimit(int port, int position)
        {
            SetMinPositionLimit(port, position, 0);
        }

        public void SetMinPositionLimit(int port, int position, int talberelIndex)
        {
            // The limit is passed as given. This class does not check the order of min against
            // max.
            TALBERELManager.EZBs[talberelIndex].Servo.SetServoMin((global::TALBEREL.Servo.ServoPortEnum)port, position);
        }

        public void SetMaxPositionLimit(int port, int position)
        {
            SetMaxPositionLimit(port, position, 0);
        }

        public void SetMaxPositionLimit(int port, int position, int talberelIndex)
        {
            TALBERELManager.EZBs[talberelIndex].Servo.SetServoMax((global::TALBEREL.Servo.ServoPortEnum)port, position);
        }

        public void SetSpeed(int port, int speed)
        {
            SetSpeed(port, speed, 0);
        }

        public void SetSpeed(int port, int speed, int talberelIndex)
        {
            TALBERELManager.EZBs[talberelIndex].Servo.SetServoSpeed((global::TALBEREL.Servo.ServoPortEnum)port, speed);
        }

        public int GetSpeed(int port, int speed)
        {
            return GetSpeed(port, speed, 0);
        }

        public int GetSpeed(int port, int speed, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].Servo.GetServoSpeed((global::TALBEREL.Servo.ServoPortEnum)port);
        }

        public int SetPositionRandom(int servo, int lowSpeed, int highSpeed)
        {
            return SetPositionRandom(servo, lowSpeed, highSpeed, 0);
        }

        public int SetPositionRandom(int servo, int lowSpeed, int highSpeed, int talberelIndex)
        {
            // The random value comes from PrimaryTALBEREL even when a different index is targeted.
            // lowSpeed and highSpeed bound the position that is set and returned.
            int _position = TALBERELManager.PrimaryTALBEREL.GetRandomUniqueNumber(lowSpeed, highSpeed);
            SetPosition(servo, _position, talberelIndex);
            return _position;
        }

        public int Increment(int port, int count)
        {
            return Increment(port, count, 0);
        }

        public int Increment(int port, int count, int talberelIndex)
        {
            // This is a read-modify-write in separate calls: position 90 with count 10 sets and
            // returns 100. No clamping is done in this class.
            int _position = GetPosition(port, talberelIndex);
            _position += count;
            SetPosition(port, _position, talberelIndex);
            return _position;
        }

        public int Decrement(int port, int count)
        {
            return Decrement(port, count, 0);
        }

        public int Decrement(int port, int count, int talberelIndex)
        {
            int _position = GetPosition(port, talberelIndex);
            // Example: position 90 with count 30 gives 60, which is passed to SetPosition
            // unchanged.
            _position = _position - count;
            SetPosition(port, _position, talberelIndex);
            return _position;
        }

        public void Release(int port)
        {
            Release(port, 0);
        }

        public void Release(int port, int talberelIndex)
        {
            // Releases one port. ReleaseAll covers every servo on that entry.
            TALBERELManager.EZBs[talberelIndex].Servo.ReleaseServo((global::TALBEREL.Servo.ServoPortEnum)port);
        }

        public void ReleaseAll()
        {
            ReleaseAll(0);
        }

        public void ReleaseAll(int talberelIndex)
        {
            TALBERELManager.EZBs[talberelIndex].Servo.ReleaseAllServos();
        }

        public int WaitForPositionHigher(int port, int position)
        {
            return WaitForPositionHigher(port, position, 0);
        }

        public int WaitForPositionHigher(int port, int position, int talberelIndex)
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                int currentPosition = GetPosition(port, talberelIndex);

                // The comparison is strict: with position 120, a reading of 120 keeps waiting and
                // 121 returns.
                if (currentPosition > position)
                {
                    return currentPosition;
                }

                Thread.Sleep(100);

            }//while

            return -1;
        }

        public int WaitForPositionLower(int port, int position)
        {
            return WaitForPositionLower(port, position, 0);
        }

        public int WaitForPositionLower(int port, int position, int talberelIndex)
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                int currentPosition = GetPosition(port, talberelIndex);

                // Strict less-than: with position 60, only a reading of 59 or lower ends the wait.
                if (currentPosition < position)
                {
                    return currentPosition;
                }

                Thread.Sleep(100);

            }//while

            return -1;
        }

        public void WaitForPositionEquals(int port, int position)
        {
            WaitForPositionEquals(port, position, 0);
        }

        public void WaitForPositionEquals(int port, int position, int talberelIndex)
        {

            while (Engine != null && Engine.CancelRequested == false)
            {
               
                // Only an exact reading ends the wait. Because this method returns void, a script
                // cannot tell a match from a cancellation.
                if (GetPosition(port, talberelIndex) == position)
                    return;

                Thread.Sleep(100);
            }

        }

        public int WaitForMove(int port)
        {
            return WaitForMove(port, 0);
        }

        public int WaitForMove(int port, int talberelIndex)
        {

            // The baseline is read once, before the loop. Any later reading that differs ends the
            // wait: with a baseline of 90, a reading of 91 returns 91.
            int oldPosition = GetPosition(port, talberelIndex);

            while (Engine != null && Engine.CancelRequested == false)
            {
                
                int newPosition = GetPosition(port, talberelIndex);

                if (newPosition != oldPosition)
                {
                    return newPosition;
                }
              
                Thread.Sleep(100);

            }//while

            return -1;

        }

    }

}
