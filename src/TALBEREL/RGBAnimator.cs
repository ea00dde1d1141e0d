using System;

using TALBEREL.Classes;

namespace TALBEREL
{
    /// <summary>
    /// Plays RGBAnimatorAction frames to an RGB light device on the I2C bus, on an EZTaskScheduler
    /// task, so the caller is not blocked.
    /// </summary>
    public class RGBAnimator : DisposableBase
    {
        private TALBEREL _talberel;
        private EZTaskScheduler _ts;

        public string Name { get; private set; }

        public byte I2CAddress { get; set; } = 0xA0;

        public RGBAnimator(TALBEREL talberel, string name)
        {
            Name = name;
            _talberel = talberel;
            _ts = new EZTaskScheduler(name, true);
            _ts.OnEventToRun += threadWorker;
        }

        protected override void DisposeOverride()
        {
            _ts.Dispose();
        }

        /// <summary>
        /// Writes each frame's Data to the device, then waits its PauseTimeMS, until the frames end
        /// (or, for a repeating action, until Stop). A disconnect ends the action.
        /// </summary>
        private void threadWorker(EZTaskScheduler sender, int taskId, object o)
        {
            RGBAnimatorAction action = (RGBAnimatorAction)o;
            try
            {
                do
                {
                    foreach (RGBAnimatorActionFrame frame in action.Frames)
                    {
                        if (!_talberel.IsConnected || sender.IsCancelRequested(taskId))
                            return;
                        _talberel.I2C.Write(I2CAddress, frame.Data);
                        System.Threading.Thread.Sleep(frame.PauseTimeMS);
                    }
                }
                while (action.Repeats && !sender.IsCancelRequested(taskId));
            }
            catch (Exception e)
            {
                _talberel.Log(false, "Error in thread worker of RGB Animator: {0}", e.Message);
            }
        }

        public void Stop()
        {
            _ts.StopAllTasks();
        }

        /// <summary>
        /// Stops the action playing, if any, and starts this one.
        /// </summary>
        public void ExecAction(RGBAnimatorAction action)
        {
            _ts.StopAllTasks();
            _ts.StartNew(action);
        }
    }
}
