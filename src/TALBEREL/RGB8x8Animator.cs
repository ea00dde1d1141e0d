/*
 * Plays RGB8x8AnimatorAction frame sequences on an 8x8 RGB display in the background. ExecAction
 * raises OnStartAction and hands the action to an EZTaskScheduler, whose OnEventToRun callback
 * threadWorker writes each frame through the owned RGB8x8 driver, sleeps for that frame's pause,
 * and loops again while the action repeats. Stop calls the scheduler's StopAllTasks, and
 * threadWorker polls IsCancelRequested between frames. OnComplete is raised when a run ends,
 * except when the board is found disconnected.
 */
using System;

using TALBEREL.Classes;

namespace TALBEREL
{
    public class RGB8x8Animator : DisposableBase
    {

        #region Events
        public event OnCompleteHandler OnComplete;
        public delegate void OnCompleteHandler();

        public event OnStartActionHandler OnStartAction;
        public delegate void OnStartActionHandler(RGB8x8AnimatorAction action);
        #endregion

        #region Variables
        private TALBEREL _talberel;
        private EZTaskScheduler _ts;
        private RGB8x8 _rgb8x8;

        /// <summary>
        /// Reads and writes the driver's I2C_ADDRESS, which is the device that the parameterless
        /// RGB8x8 calls in threadWorker target.
        /// </summary>
        public byte I2CAddress
        {
            get
            {
                return _rgb8x8.I2C_ADDRESS;
            }
            set
            {
                _rgb8x8.I2C_ADDRESS = value;
            }
        }

        public string Name = String.Empty;

        public RGB8x8 RGB8x8
        {
            get
            {
                return _rgb8x8;
            }
        }
        #endregion

        #region Constructors/Destructors
        public RGB8x8Animator(TALBEREL talberel, string name)
        {
            Name = name;
            _talberel = talberel;
            _rgb8x8 = new RGB8x8(talberel);
            _ts = new EZTaskScheduler(name, true);
            // threadWorker receives the action passed to StartNew as its object argument.
            _ts.OnEventToRun += threadWorker;
        }

        protected override void DisposeOverride()
        {
            // With the handlers cleared, a worker that finishes later finds OnComplete null and
            // calls no one.
            OnComplete = null;
            OnStartAction = null;

            _ts.Dispose();
            _ts = null;
        }
        #endregion

        #region Workers
        private void stopWorker()
        {
            _ts.StopAllTasks();
        }

        private void startWorker(RGB8x8AnimatorAction action)
        {
            _ts.StartNew(action);
        }

        private void threadWorker(EZTaskScheduler sender, int taskId, object o)
        {
            RGB8x8AnimatorAction action = (RGB8x8AnimatorAction)o;
            try
            {
                do
                {
                    foreach (RGB8x8AnimatorActionFrame frame in action.Frames)
                    {
                        // Returning here skips the OnComplete call at the end, so a lost
                        // connection ends the run without that event.
                        if (!_talberel.IsConnected)
                        {
                            return;
                        }
                        // This RGB8x8 SetColors overload throws for more than 64 entries; the
                        // catch below logs that, and the run ends.
                        _rgb8x8.SetColors(frame.Data);
                        // Checking after the write and before the sleep means a cancelled run
                        // still shows the current frame but skips its pause. The break leaves the
                        // frame loop, and the do-while test then sees the same cancel and stops.
                        if (sender.IsCancelRequested(taskId))
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(frame.PauseTimeMS);
                    }
                }
                while (action.Repeats && !sender.IsCancelRequested(taskId));
            }
            catch (Exception e)
            {
                _talberel.Log(false, "Error in thread worker of RGB8x8 Animator: {0}", e);
            }
            // Raised from threadWorker after a normal end, a cancel, or a logged error.
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
        #endregion

        #region Public Methods
        public void Stop()
        {
            stopWorker();
        }

        public void ExecAction(RGB8x8AnimatorAction action)
        {
            // Raised synchronously on the caller's thread, before the action is scheduled.
            if (OnStartAction != null)
            {
                OnStartAction(action);
            }
            startWorker(action);
        }
        #endregion

    }
}
