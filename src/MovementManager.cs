/*
 * Tracks one drive state (a current direction plus a stored left and right speed) and turns each
 * requested change into events for subscribers. The Forward, Reverse, Left and Right methods and
 * the speed-taking GoCustom first set the direction. They then raise OnSpeedChanged when either
 * speed differs from the stored pair, raise OnMovement and then OnMovement2 with the speeds, and
 * only afterwards store the direction and speeds. The other direction methods send 0 and 0 through
 * OnMovement2 and leave the stored speeds alone, so a later parameterless GoForward, GoReverse,
 * GoLeft or GoRight resumes at the earlier speeds. The SetSpeed methods reroute through the
 * matching Go method while driving in one of those four directions and otherwise only update the
 * stored pair.
 */
namespace ARC
{
    public class MovementManager
    {
        /// <summary>
        /// MAX_SPEED and MIN_SPEED span the whole byte range, so every byte speed passed in already
        /// lies between them and no method here clamps against them.
        /// </summary>
        public static readonly byte MAX_SPEED = 255;

        public static readonly byte MIN_SPEED = 0;

        /// <summary>
        /// Receives only the new direction; handlers that need the speeds subscribe to OnMovement2
        /// instead.
        /// </summary>
        public delegate void OnMovementHandler(MovementDirectionEnum direction);

        public event OnMovementHandler OnMovement;

        /// <summary>
        /// For Stop, Up, Down, the two rolls, Takeoff, Land and the ID-only GoCustom, this event
        /// always carries 0 and 0, even though the stored speeds keep their values.
        /// </summary>
        public delegate void OnMovement2Handler(MovementDirectionEnum direction, byte speedLeft, byte speedRight);

        public event OnMovement2Handler OnMovement2;

        /// <summary>
        /// The arguments are int but always come from byte values here, so they stay within 0 to
        /// 255.
        /// </summary>
        public delegate void OnSpeedChangedHandler(int speedLeft, int speedRight);

        public event OnSpeedChangedHandler OnSpeedChanged;

        /// <summary>
        /// Both stored speeds start at full speed. A parameterless GoForward before any speed is
        /// set therefore drives at 255 on both sides and raises no OnSpeedChanged, because the
        /// speeds match the stored pair.
        /// </summary>
        private byte _lastSpeedLeft = MAX_SPEED;

        private byte _lastSpeedRight = MAX_SPEED;

        /// <summary>
        /// _currentDirection changes before the events fire, while _lastDirection is written after
        /// them. During an OnMovement or OnMovement2 handler, GetCurrentDirection shows the new
        /// direction and GetLastDirection the previous one; once the method returns, both are
        /// equal.
        /// </summary>
        private MovementDirectionEnum _currentDirection = MovementDirectionEnum.Stop;

        private MovementDirectionEnum _lastDirection = MovementDirectionEnum.Stop;

        /// <summary>
        /// Written only by the GoCustom overloads, and it keeps its value after any other direction
        /// is chosen.
        /// </summary>
        private string _customMovementID = string.Empty;
        public string GetCustomMovementId
        {
            get
            {
                return _customMovementID;
            }
        }

        public MovementDirectionEnum GetCurrentDirection
        {
            get
            {
                return _currentDirection;
            }
        }

        public MovementDirectionEnum GetLastDirection
        {
            get
            {
                return _lastDirection;
            }
        }

        public enum LocomotionStyleEnum
        {
            Undefined,
            Wheeled_Steering,
            Wheeled_Tracked,
            Drone,
            GAIT,
            Helicopter,
            Plane,
            Rocket,
            Submarine,
            Boat
        }

        public LocomotionStyleEnum LocomotionStyle = LocomotionStyleEnum.Undefined;

        public enum MovementDirectionEnum
        {
            Stop,
            Forward,
            Reverse,
            Left,
            Right,
            Up,
            Down,
            RollRight,
            RollLeft,
            Takeoff,
            Land,
            Custom
        }

        /// <summary>
        /// The constructor is internal, so code outside this assembly cannot create one and uses
        /// the instance held in TALBERELManager.MovementManager.
        /// </summary>
        internal MovementManager()
        {

        }

        /// <summary>
        /// Reports the left speed only, which equals the right one after single-speed calls such as
        /// SetSpeed(byte) or GoForward(byte).
        /// </summary>
        public byte GetSpeed()
        {
            return _lastSpeedLeft;
        }

        public byte GetSpeedLeft()
        {
            return _lastSpeedLeft;
        }

        public byte GetSpeedRight()
        {
            return _lastSpeedRight;
        }

        public void SetSpeed(byte speed)
        {
            SetSpeed(speed, speed);
        }

        /// <summary>
        /// While moving Forward, Right, Reverse or Left, the new pair is applied by calling that
        /// same Go method, which also resends both movement events. In every other direction,
        /// including Stop and Custom, the pair is only stored. Example: while stopped at 255/255,
        /// SetSpeed(80, 80) stores 80/80 and raises OnSpeedChanged(80, 80) with no movement event,
        /// and a later GoForward() then moves at 80/80.
        /// </summary>
        public void SetSpeed(byte speedLeft, byte speedRight)
        {
            switch (_currentDirection)
            {
                case MovementDirectionEnum.Forward:
                    GoForward(speedLeft, speedRight);
                    break;

                case MovementDirectionEnum.Right:
                    GoRight(speedLeft, speedRight);
                    break;

                case MovementDirectionEnum.Reverse:
                    GoReverse(speedLeft, speedRight);
                    break;

                case MovementDirectionEnum.Left:
                    GoLeft(speedLeft, speedRight);
                    break;

                default:
                    // On this path the stored values are written before OnSpeedChanged runs,
                    // unlike the Go methods, which raise it first and store afterwards. Only here
                    // do handlers see the new pair through GetSpeedLeft and GetSpeedRight.
                    if (speedLeft != _lastSpeedLeft || speedRight != _lastSpeedRight)
                    {
                        _lastSpeedRight = speedRight;
                        _lastSpeedLeft = speedLeft;

                        if(OnSpeedChanged != null)
                            OnSpeedChanged(_lastSpeedLeft, _lastSpeedRight);
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the stored right speed and routes like SetSpeed. Example: driving Forward at
        /// 100/100, SetSpeedLeft(50) becomes GoForward(50, 100), which raises OnSpeedChanged(50,
        /// 100) and then both movement events with Forward.
        /// </summary>
        public void SetSpeedLeft(byte speed)
        {
            switch (_currentDirection)
            {
                case MovementDirectionEnum.Forward:
                    GoForward(speed, _lastSpeedRight);
                    break;

                case MovementDirectionEnum.Right:
                    GoRight(speed, _lastSpeedRight);
                    break;

                case MovementDirectionEnum.Reverse:
                    GoReverse(speed, _lastSpeedRight);
                    break;

                case MovementDirectionEnum.Left:
                    GoLeft(speed, _lastSpeedRight);
                    break;

                default:
                    if (speed != _lastSpeedLeft)
                    {
                        _lastSpeedLeft = speed;
                        if (OnSpeedChanged != null)
                            OnSpeedChanged(_lastSpeedLeft, _lastSpeedRight);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of SetSpeedLeft: the left speed comes from the stored value and only the right
        /// one changes.
        /// </summary>
        public void SetSpeedRight(byte speed)
        {
            switch (_currentDirection)
            {
                case MovementDirectionEnum.Forward:
                    GoForward(_lastSpeedLeft, speed);
                    break;

                case MovementDirectionEnum.Right:
                    GoRight(_lastSpeedLeft, speed);
                    break;

                case MovementDirectionEnum.Reverse:
                    GoReverse(_lastSpeedLeft, speed);
                    break;

                case MovementDirectionEnum.Left:
                    GoLeft(_lastSpeedLeft, speed);
                    break;

                default:
                    if (speed != _lastSpeedRight)
                    {
                        _lastSpeedRight = speed;
                        if (OnSpeedChanged != null)
                            OnSpeedChanged(_lastSpeedLeft, _lastSpeedRight);
                    }
                    break;
            }
        }

        /// <summary>
        /// GoStop has no early return, so it raises OnMovement and OnMovement2 on every call, even
        /// when already stopped, and it leaves the stored speeds as they were.
        /// </summary>
        public void GoStop()
        {
            _currentDirection = MovementDirectionEnum.Stop;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        public void GoForward(byte speed)
        {
            GoForward(speed, speed);
        }

        /// <summary>
        /// Reuses the stored pair, so it never raises OnSpeedChanged and returns without any event
        /// when already going Forward.
        /// </summary>
        public void GoForward()
        {
            GoForward(_lastSpeedLeft, _lastSpeedRight);
        }

        /// <summary>
        /// A call that repeats the current direction with both stored speeds returns before any
        /// event, so repeated identical calls produce no duplicate notifications. Example: going
        /// Forward at 100/100, GoStop followed by GoForward(100) raises OnMovement and OnMovement2
        /// but no OnSpeedChanged, because GoStop left the stored 100/100 untouched.
        /// </summary>
        public void GoForward(byte speedLeft, byte speedRight)
        {
            if (_currentDirection == MovementDirectionEnum.Forward && speedLeft == _lastSpeedLeft && speedRight == _lastSpeedRight)
                return;

            _currentDirection = MovementDirectionEnum.Forward;
            
            if(speedLeft != _lastSpeedLeft || speedRight != _lastSpeedRight)
                if (OnSpeedChanged != null)
                    OnSpeedChanged(speedLeft, speedRight);

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, speedLeft, speedRight);

            _lastDirection = _currentDirection;
            // Speeds are stored last, so a handler that reads GetSpeedLeft or GetSpeedRight during
            // the events still sees the previous pair; the new pair is only in the event
            // arguments.
            _lastSpeedLeft = speedLeft;
            _lastSpeedRight = speedRight;
        }

        public void GoReverse(byte speed)
        {
            GoReverse(speed, speed);
        }

        public void GoReverse()
        {
            GoReverse(_lastSpeedLeft, _lastSpeedRight);
        }

        /// <summary>
        /// Same steps as GoForward(byte, byte), with Reverse as the direction.
        /// </summary>
        public void GoReverse(byte speedLeft, byte speedRight)
        {
            if (_currentDirection == MovementDirectionEnum.Reverse && speedLeft == _lastSpeedLeft && speedRight == _lastSpeedRight)
                return;

            _currentDirection = MovementDirectionEnum.Reverse;

            if (speedLeft != _lastSpeedLeft || speedRight != _lastSpeedRight)
                if (OnSpeedChanged != null)
                    OnSpeedChanged(speedLeft, speedRight);

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, speedLeft, speedRight);

            _lastDirection = _currentDirection;
            _lastSpeedLeft = speedLeft;
            _lastSpeedRight = speedRight;
        }

        public void GoLeft(byte speed)
        {
            GoLeft(speed, speed);
        }

        public void GoLeft()
        {
            GoLeft(_lastSpeedLeft, _lastSpeedRight);
        }

        /// <summary>
        /// The speeds are passed on unchanged; this class does not derive different side speeds for
        /// a turn, so unequal values must come from the caller.
        /// </summary>
        public void GoLeft(byte speedLeft, byte speedRight)
        {
            if (_currentDirection == MovementDirectionEnum.Left && speedLeft == _lastSpeedLeft && speedRight == _lastSpeedRight)
                return;

            _currentDirection = MovementDirectionEnum.Left;
            
            if (speedLeft != _lastSpeedLeft || speedRight != _lastSpeedRight)
                if (OnSpeedChanged != null)
                    OnSpeedChanged(speedLeft, speedRight);

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, speedLeft, speedRight);

            _lastDirection = _currentDirection;
            _lastSpeedLeft = speedLeft;
            _lastSpeedRight = speedRight;
        }

        public void GoRight(byte speed)
        {
            GoRight(speed, speed);
        }

        public void GoRight()
        {
            GoRight(_lastSpeedLeft, _lastSpeedRight);
        }

        /// <summary>
        /// Same steps as GoLeft(byte, byte), with Right as the direction.
        /// </summary>
        public void GoRight(byte speedLeft, byte speedRight)
        {
            if (_currentDirection == MovementDirectionEnum.Right && speedLeft == _lastSpeedLeft && speedRight == _lastSpeedRight)
                return;

            _currentDirection = MovementDirectionEnum.Right;

            if (speedLeft != _lastSpeedLeft || speedRight != _lastSpeedRight)
                if (OnSpeedChanged != null)
                    OnSpeedChanged(speedLeft, speedRight);

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, speedLeft, speedRight);

            _lastDirection = _currentDirection;
            _lastSpeedLeft = speedLeft;
            _lastSpeedRight = speedRight;
        }

        /// <summary>
        /// Takeoff, Land, GoUp, GoDown and the roll methods return early only when already in their
        /// own direction. Otherwise they raise both events with 0 and 0 and never touch the stored
        /// speeds.
        /// </summary>
        public void Takeoff()
        {
            if (_currentDirection == MovementDirectionEnum.Takeoff)
                return;

            _currentDirection = MovementDirectionEnum.Takeoff;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        public void Land()
        {
            if (_currentDirection == MovementDirectionEnum.Land)
                return;

            _currentDirection = MovementDirectionEnum.Land;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        public void GoUp()
        {
            if (_currentDirection == MovementDirectionEnum.Up)
                return;

            _currentDirection = MovementDirectionEnum.Up;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        public void GoDown()
        {
            if (_currentDirection == MovementDirectionEnum.Down)
                return;

            _currentDirection = MovementDirectionEnum.Down;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        public void GoRollRight()
        {
            if (_currentDirection == MovementDirectionEnum.RollRight)
                return;

            _currentDirection = MovementDirectionEnum.RollRight;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        public void GoRollLeft()
        {
            if (_currentDirection == MovementDirectionEnum.RollLeft)
                return;

            _currentDirection = MovementDirectionEnum.RollLeft;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }

        /// <summary>
        /// Follows the same steps as GoForward(byte, byte) with Custom as the direction. The ID is
        /// stored before the events fire, so handlers can read it through GetCustomMovementId.
        /// </summary>
        public void GoCustom(string customMovementID, byte speedLeft, byte speedRight)
        {
            if (_currentDirection == MovementDirectionEnum.Custom && speedLeft == _lastSpeedLeft && speedRight == _lastSpeedRight)
                return;

            _customMovementID = customMovementID;
            _currentDirection = MovementDirectionEnum.Custom;

            if (speedLeft != _lastSpeedLeft || speedRight != _lastSpeedRight)
                if (OnSpeedChanged != null)
                    OnSpeedChanged(speedLeft, speedRight);

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, speedLeft, speedRight);

            _lastDirection = _currentDirection;
            _lastSpeedLeft = speedLeft;
            _lastSpeedRight = speedRight;
        }

        public void GoCustom(string customMovementID, byte speed)
        {
            GoCustom(customMovementID, speed, speed);
        }

        /// <summary>
        /// Returns whenever the direction is already Custom; otherwise it reports 0 and 0 through
        /// OnMovement2 and keeps the stored speeds.
        /// </summary>
        public void GoCustom(string customMovementID)
        {
            if (_currentDirection == MovementDirectionEnum.Custom)
                return;

            _customMovementID = customMovementID;
            _currentDirection = MovementDirectionEnum.Custom;

            if (OnMovement != null)
                OnMovement(_currentDirection);

            if (OnMovement2 != null)
                OnMovement2(_currentDirection, 0, 0);

            _lastDirection = _currentDirection;
        }
    }
}
