/*
 * Exposes robot movement to scripts by forwarding to TALBERELManager.MovementManager: speed get
 * and set, takeoff and land, directional moves, stop, and waits on the current direction.
 * Overloads that take a timeOut send the move and then block the script thread for that time,
 * checking the engine every 100 ms. They do not stop the motion afterwards, so the script must
 * call Stop itself. No board index is taken here, and every call goes to the one MovementManager.
 */
using TALBEREL;
using System.Reflection;
using System.Threading;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class Movement : DynamicCommandTemplate
    {
        #region constructor
        public Movement(JavascriptEngine engine) : base(engine, "Movement", "Movement methods (forward, left, stop, etc)") { }

        #endregion
        #region Dispose

        protected override void DisposeOverride() { }

        #endregion

        #region bindings
        public byte GetSpeedRight()
        {
            return TALBERELManager.MovementManager.GetSpeedRight();
        }

        public byte GetSpeedLeft()
        {
            return TALBERELManager.MovementManager.GetSpeedLeft();
        }

        public byte GetSpeed()
        {
            return TALBERELManager.MovementManager.GetSpeed();
        }

        public void SetSpeedRight(byte speed)
        {
            TALBERELManager.MovementManager.SetSpeedRight(speed);
        }

        public void SetSpeedLeft(byte speed)
        {
            TALBERELManager.MovementManager.SetSpeedLeft(speed);
        }

        public void SetSpeed(byte speed)
        {
            TALBERELManager.MovementManager.SetSpeed(speed);
        }

        public void SetSpeed(byte speedLeft, byte speedRight)
        {
            // Left and right speeds are set in a single call.
            TALBERELManager.MovementManager.SetSpeed(speedLeft, speedRight);
        }

        public void Takeoff()
        {
            TALBERELManager.MovementManager.Takeoff();
        }

        public void Land()
        {
            TALBERELManager.MovementManager.Land();
        }

        public void RollLeft()
        {
            // Passes 0, which skips the delay, so the call returns right after GoRollLeft is sent.
            RollLeft(0);
        }

        public void RollLeft(int timeOut)
        {
            TALBERELManager.MovementManager.GoRollLeft();

            // A timeOut of zero or less means no wait. Below 100 ms the wait is one sleep that
            // cannot be interrupted. From 100 up, it becomes timeOut / 100 slices of 100 ms, so a
            // cancellation is noticed within one slice.
            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    // Integer division drops the remainder: timeOut 250 gives 2 slices (about 200
                    // ms), and 199 gives 1 slice (100 ms).
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        // Engine is checked for null before CancelRequested, so an engine that has
                        // gone ends the wait instead of throwing.
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested) { break; }
                    }
                }
            }

        }

        public void RollRight()
        {
            RollRight(0);
        }

        public void RollRight(int timeOut)
        {
            // The roll command is sent first, then the same sliced delay as RollLeft follows.
            TALBERELManager.MovementManager.GoRollRight();

            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested == true) { break; }
                    }
                }
            }
        }

        public void Down()
        {
            Down(0);
        }

        public void Down(int timeOut)
        {

            // GoDown is issued first. The timed wait below only delays the script, and the
            // downward motion continues after it returns.
            TALBERELManager.MovementManager.GoDown();

            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested == true) { break; }
                    }
                }
            }


        }

        public void Up()
        {
            Up(0);
        }

        public void Up(int timeOut)
        {

            TALBERELManager.MovementManager.GoUp();

            if (timeOut > 0)
            {
                // A timeOut of 50 sleeps 50 ms in one call, while 1050 runs 10 slices of 100 ms.
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested) { break; }
                    }
                }
            }
        }

        public void Left()
        {
            // The parameterless form calls GoLeft without a speed and never waits. Left(speed)
            // instead goes through Left(speed, 0).
            TALBERELManager.MovementManager.GoLeft();
        }

        public void Left(byte speed)
        {
            Left(speed, 0);
        }

        public void Left(byte speed, int timeOut)
        {
            // The speed is applied together with the direction in GoLeft(speed).
            TALBERELManager.MovementManager.GoLeft(speed);

            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested == true) { break; }
                    }
                }
            }
        }

        public void Right()
        {
            TALBERELManager.MovementManager.GoRight();
        }

        public void Right(byte speed)
        {
            Right(speed, 0);
        }

        public void Right(byte speed, int timeOut)
        {
            // The speed is passed into GoRight, followed by the same sliced wait as the other
            // timed moves.
            TALBERELManager.MovementManager.GoRight(speed);

            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested == true) { break; }
                    }
                }
            }

        }

        public void Stop()
        {
            // Sends GoStop at once with no wait. This is what ends a move started by a timed call.
            TALBERELManager.MovementManager.GoStop();
        }

        public void Reverse()
        {
            TALBERELManager.MovementManager.GoReverse();
        }

        public void Reverse(byte speed)
        {
            Reverse(speed, 0);
        }

        public void Reverse(byte speed, int timeOut)
        {
            // Reverse(speed) with no timeout returns as soon as GoReverse(speed) has been sent.
            TALBERELManager.MovementManager.GoReverse(speed);

            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested == true) { break; }
                    }
                }
            }
        }

        public void Forward()
        {
            TALBERELManager.MovementManager.GoForward();
        }

        public void Forward(byte speed)
        {
            Forward(speed, 0);
        }

        public void Forward(byte speed, int timeOut)
        {

            // Example: Forward(speed, 2000) sends the move and then waits 20 slices of 100 ms. The
            // robot is still moving forward when the method returns.
            TALBERELManager.MovementManager.GoForward(speed);

            if (timeOut > 0)
            {
                if (timeOut < 100)
                {
                    Thread.Sleep(timeOut);
                }
                else
                {
                    for (int pos = 0; pos < (timeOut / 100); pos++)
                    {
                        Thread.Sleep(100);
                        if (Engine == null) { break; }
                        if (Engine.CancelRequested == true) { break; }
                    }
                }
            }
        }

        public void WaitForDown()
        {
            // Polls every 100 ms. If the reported direction already matches, the first check
            // returns at once. A cancellation also returns silently, so the caller cannot tell it
            // from a match.
            while (Engine != null && Engine.CancelRequested == false)
            {
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Down)
                    return;

                Thread.Sleep(100);
            }
        }

        public void WaitForUp()
        {

            while (Engine != null && Engine.CancelRequested == false)
            {
                // Same polling loop as WaitForDown, matching the Up direction.
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Up)
                    return;

                Thread.Sleep(100);
            }
        }

        public void WaitForRight()
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Right)
                    return;

                Thread.Sleep(100);
            }
        }

        public void WaitForLeft()
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Left)
                    return;

                Thread.Sleep(100);
            }
        }

        public void WaitForForward()
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Forward)
                    return;

                Thread.Sleep(100);
            }
        }

        public void WaitForStop()
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                // Returns once the reported direction becomes Stop, and immediately if it already
                // is.
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Stop)
                    return;

                Thread.Sleep(100);
            }
        }

        public void WaitForReverse()
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                if (TALBERELManager.MovementManager.GetCurrentDirection == MovementManager.MovementDirectionEnum.Reverse)
                    return;

                Thread.Sleep(100);
            }
        }

        #endregion
    }
}
