/*
 * Plays auto-position actions on the connected boards. ExecAction and MoveToFrame hand an action
 * to an EZTaskScheduler through startWorker, and threadWorker runs it on the scheduler's side. It
 * walks the action's frames, steps every servo from its current position to the frame target, and
 * raises OnStartAction and OnStartFrame as it goes; OnComplete fires when the scheduler reports
 * its queue done. In a frame, a position of 0 releases that servo, -1 leaves it untouched, and any
 * other value is a target. _requiresInit makes the next run snap to its first frame through
 * MoveImmediate, and the Add methods build frames and actions into Config from live servo
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TALBEREL;
using TALBEREL.Classes;
using ARC.Config.Sub;

namespace ARC.Services.AutoPosition
{
    public class AutoPositionService : TALBEREL.DisposableBase
    {
        /// <summary>
        /// Detaches subscribers and the connection-change handler, then stops the running task.
        /// Stop must come before _ts.Dispose because stopWorker calls into _ts, which is null
        /// afterwards.
        /// </summary>
        protected override void DisposeOverride()
        {
            this.OnComplete = null;
            this.OnStartAction = null;
            this.OnStartFrame = null;

            TALBERELManager.OnConnectionChange -= TALBERELManager_OnConnectionChange;
            Stop();
            _ts.Dispose();
            _ts = null;
        }

        /// <summary>
        /// A byte value, 0..255, used only when an action frame has UseVariableSpeed. It is
        /// remapped from 0..255 onto 0..FastSteps, which is added to each step, and onto
        /// 0..FastDelay, which is taken off the delay.
        /// </summary>
        private int _speed;
        public void SetSpeed(byte value)
        {
            _speed = value;
        }

        public delegate void OnCompleteHandler(AutoPositionService sender);
        public event OnCompleteHandler OnComplete;

        public delegate void OnStartActionHandler(AutoPositionService sender, AutoPositionAction action);
        public event OnStartActionHandler OnStartAction;
        public delegate void OnStartFrameHandler(AutoPositionService sender, AutoPositionFrame frame, AutoPositionActionFrame actionFrame);
        public event OnStartFrameHandler OnStartFrame;


        TALBEREL.EZTaskScheduler _ts;
        /// <summary>
        /// Set at construction, on any connection change and by RequireInit; cleared only by
        /// MoveImmediate.
        /// </summary>
        bool _requiresInit = true;

        public AutoPositionConfig Config = new AutoPositionConfig();
        public string Name = string.Empty;

        public AutoPositionService(string name)
        {
            this.Name = name;
            TALBERELManager.OnConnectionChange += TALBERELManager_OnConnectionChange;
            // The scheduler delivers each queued task to threadWorker, along with the object
            // passed to StartNew.
            _ts = new TALBEREL.EZTaskScheduler(name, true);
            _ts.OnEventToRun += threadWorker;
            _ts.OnQueueCompleted += _ts_OnQueueCompleted;
        }

        private void _ts_OnQueueCompleted(TALBEREL.EZTaskScheduler sender)
        {
            if (OnComplete != null)
                OnComplete(this);
        }

        public void RequireInit()
        {
            _requiresInit = true;
        }

        private void TALBERELManager_OnConnectionChange(TALBEREL.TALBEREL talberel, bool isConnected)
        {
            _requiresInit = true;
        }

        private void stopWorker()
        {
            _ts.CancelCurrentTask();
        }

        /// <summary>
        /// A new action takes over: the running one is cancelled and any waiting one dropped.
        /// </summary>
        private void startWorker(AutoPositionAction action)
        {
            _ts.StopAllTasks();
            _ts.StartNew(action);
        }

        /// <summary>
        /// Runs one action; o is the AutoPositionAction given to StartNew. Cancellation is polled
        /// between frames, servos and steps, and each poll returns at once, leaving the servos
        /// where the last command put them. Any exception, such as GetFrameByGUID failing for a
        /// frame deleted from Config, ends the action and is logged.
        /// </summary>
        private void threadWorker(EZTaskScheduler sender, int taskId, object o)
        {
            AutoPositionAction action = (AutoPositionAction)o;
            if (sender.IsCancelRequested(taskId))
                return;

            try
            {
                if (OnStartAction != null)
                    OnStartAction(this, action);

                // When the flag is set, the first frame is sent at once with MoveImmediate, which
                // clears the flag, before the frame loop starts; later runs skip this until the
                // flag is set again.
                if (_requiresInit)
                {
                    if (action.Frames.Length > 0)
                    {
                        MoveImmediate(action.Frames[0].FrameGUID);
                    }
                }
                // A repeating action loops over all its frames until cancelled; a repeating action
                // with a single frame still runs only once.
                do
                {
                    foreach (AutoPositionActionFrame actionFrame in action.Frames)
                    {
                        if (sender.IsCancelRequested(taskId))
                            return;

                        AutoPositionFrame actualFrame = Config.GetFrameByGUID(actionFrame.FrameGUID);

                        if (OnStartFrame != null)
                            OnStartFrame(this, actualFrame, actionFrame);

                        // A frame whose GUID is PAUSE moves nothing; it only waits
                        // actionFrame.Delay milliseconds.
                        if (actualFrame.GUID.Equals("PAUSE", StringComparison.InvariantCultureIgnoreCase))
                        {
                            System.Threading.Thread.Sleep(actionFrame.Delay);
                        }
                        else
                        {

                            // maxSteps is the largest distance, in position units, between a
                            // servo's current and target position among servos with a real target.
                            // Servos whose target is 0 are released in this pass, and servos at -1
                            // are skipped.
                            int maxSteps = 0;
                            System.Collections.Generic.List<decimal> incrementServoBy = new System.Collections.Generic.List<decimal>();
                            System.Collections.Generic.List<decimal> currentPositions = new System.Collections.Generic.List<decimal>();

                            for (int i = 0; i < actualFrame.Positions.Length; i++)
                            {
                                if (actualFrame.Positions[i] == 0)
                                {
                                    int pos = TALBERELManager.GetServoPosition(Config.ServoDescriptors[i]);
                                    TALBERELManager.SetReleaseServo(Config.ServoDescriptors[i]);
                                }
                                else if (actualFrame.Positions[i] != -1)
                                {
                                    int currentPos = TALBERELManager.GetServoPosition(Config.ServoDescriptors[i]);
                                    int calcSteps = Math.Abs(currentPos - actualFrame.Positions[i]);
                                    maxSteps = Math.Max(calcSteps, maxSteps);
                                }
                            }

                            if (sender.IsCancelRequested(taskId))
                                return;

                            // No servo has to travel, so the targets are sent once with the
                            // frame's ServoSpeed, grouped by BoardIndex into one SetServoPosition
                            // call per board.
                            if (maxSteps == 0)
                            {
                                List<ServoPositionItem>[] servoPositionItems = new System.Collections.Generic.List<ServoPositionItem>[TALBERELManager.EZBs.Length];
                                for (int i = 0; i < servoPositionItems.Length; i++)
                                    servoPositionItems[i] = new List<ServoPositionItem>();

                                for (int i = 0; i < actualFrame.Positions.Length; i++)
                                {
                                    if (actualFrame.Positions[i] > 0)
                                    {
                                        servoPositionItems[Config.ServoDescriptors[i].BoardIndex].Add(new ServoPositionItem(Config.ServoDescriptors[i].Port, actualFrame.Positions[i], actionFrame.ServoSpeed));
                                    }
                                }
                                for (int i = 0; i < servoPositionItems.Length; i++)
                                {
                                    if (servoPositionItems[i].Count > 0)
                                        TALBERELManager.EZBs[i].Servo.SetServoPosition(servoPositionItems[i].ToArray());
                                }
                            }
                            else
                            {
                                // Each servo's increment is its distance divided by maxSteps, so
                                // all servos reach their targets together. Example: servo A at 90
                                // going to 130 and servo B at 100 going to 80 give maxSteps 40,
                                // with increments of 1 and 0.5.
                                for (int i = 0; i < actualFrame.Positions.Length; i++)
                                {
                                    if (actualFrame.Positions[i] == 0)
                                    {
                                        incrementServoBy.Add(0);
                                        currentPositions.Add(0);
                                    }
                                    else if (actualFrame.Positions[i] == -1)
                                    {
                                        incrementServoBy.Add(0);
                                        currentPositions.Add(0);
                                    }
                                    else
                                    {
                                        int currentPos = TALBERELManager.GetServoPosition(Config.ServoDescriptors[i]);
                                        decimal incrementBy = Math.Abs((decimal)actualFrame.Positions[i] - currentPos) / (decimal)maxSteps;
                                        incrementServoBy.Add((decimal)incrementBy);
                                        currentPositions.Add(currentPos);
                                    }

                                    if (sender.IsCancelRequested(taskId))
                                        return;
                                }
                                // steps is how many units of maxSteps each pass advances, capped
                                // at maxSteps.
                                int steps = actionFrame.Steps;
                                if (steps > maxSteps)
                                    steps = maxSteps;

                                // overFlow is the progress so far, from 0 to maxSteps, and the
                                // first pass sends the starting positions. With steps 3 in the
                                // example above, it runs 0, 3, 6, ... 39, 40, and at 6 servo A is
                                // sent 96 and servo B 97.
                                int overFlow = 0;
                                while (true)
                                {
                                    if (sender.IsCancelRequested(taskId))
                                        return;

                                    List<ServoPositionItem>[] servoPositionItems = new System.Collections.Generic.List<ServoPositionItem>[TALBERELManager.EZBs.Length];
                                    for (int i = 0; i < servoPositionItems.Length; i++)
                                        servoPositionItems[i] = new List<ServoPositionItem>();

                                    // Stays true only if every moving servo is at its target on
                                    // this pass; that ends the loop once this pass's command and
                                    // delay are done.
                                    bool foundInvalidPos = true;
                                    for (int i = 0; i < actualFrame.Positions.Length; i++)
                                    {
                                        if (actualFrame.Positions[i] != 0 && actualFrame.Positions[i] != -1)
                                        {
                                            if (sender.IsCancelRequested(taskId))
                                                return;

                                            decimal newPos = 0;
                                            // The direction is chosen from the start position, and
                                            // the result is clamped so a servo never passes its
                                            // target.
                                            if (currentPositions[i] < actualFrame.Positions[i])
                                            {
                                                newPos = currentPositions[i] + (incrementServoBy[i] * overFlow);
                                                // With variable speed, each pass moves the servo
                                                // further by the remapped _speed, on top of the
                                                // interpolated value.
                                                if (actionFrame.UseVariableSpeed)
                                                {
                                                    newPos = (newPos + (decimal)Functions.RemapScalar((float)_speed, 0f, 255f, 0f, (float)actionFrame.FastSteps));
                                                }
                                                if (newPos >= actualFrame.Positions[i])
                                                {
                                                    newPos = (decimal)actualFrame.Positions[i];
                                                }
                                                else
                                                {
                                                    foundInvalidPos = false;
                                                }

                                            }
                                            else
                                            {
                                                newPos = currentPositions[i] - (incrementServoBy[i] * overFlow);
                                                if (actionFrame.UseVariableSpeed)
                                                {
                                                    newPos = (newPos - (decimal)Functions.RemapScalar((float)_speed, 0f, 255f, 0f, (float)actionFrame.FastSteps));
                                                }
                                                if (newPos <= actualFrame.Positions[i])
                                                {
                                                    newPos = (decimal)actualFrame.Positions[i];
                                                }
                                                else
                                                {
                                                    foundInvalidPos = false;
                                                }
                                            }

                                            // The (int) cast truncates the decimal position; for
                                            // example, servo B at overFlow 5 is at 97.5 and is
                                            // sent 97.
                                            servoPositionItems[Config.ServoDescriptors[i].BoardIndex].Add(new ServoPositionItem(Config.ServoDescriptors[i].Port, (int)newPos, actionFrame.ServoSpeed));
                                        }
                                    }
                                    if (sender.IsCancelRequested(taskId))
                                        return;

                                    for (int i = 0; i < servoPositionItems.Length; i++)
                                    {
                                        if (servoPositionItems[i].Count > 0)
                                            TALBERELManager.EZBs[i].Servo.SetServoPosition(servoPositionItems[i].ToArray());
                                    }

                                    // With variable speed, the delay is shortened by the remapped
                                    // _speed but never below 1 ms; a Delay of 0 means no sleep at
                                    // all.
                                    if (actionFrame.Delay > 0)
                                    {
                                        if (actionFrame.UseVariableSpeed)
                                        {
                                            int subtract = (int)Functions.RemapScalar((float)_speed, 0f, 255f, 0f, (float)actionFrame.FastDelay);
                                            System.Threading.Thread.Sleep(Math.Max(actionFrame.Delay - subtract, 1));
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(actionFrame.Delay);
                                        }
                                            
                                    }
                                    if (foundInvalidPos)
                                        break;

                                    // A second exit: the pass at overFlow == maxSteps is always
                                    // the last, whatever foundInvalidPos says.
                                    if (overFlow == maxSteps)
                                        break;

                                    // The last advance is clipped so the final pass lands exactly
                                    // on maxSteps; for example, 39 + 3 would exceed 40, so
                                    // overFlow becomes 40.
                                    if (overFlow + steps > maxSteps)
                                    {
                                        overFlow = maxSteps;
                                    }
                                    else
                                    {
                                        overFlow += steps;
                                    }
                                }
                            }
                        }
                    }
                } while (action.Repeats && action.Frames.Length > 1 && !sender.IsCancelRequested(taskId));
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Auto Position ({0}) Thread Error: {1}", this.Name, ex.ToString());
            }
        }

        /// <summary>
        /// Cancels only the task the scheduler is running; threadWorker returns at its next
        /// cancellation check.
        /// </summary>
        public void Stop()
        {
            stopWorker();
        }

        /// <summary>
        /// Sends every target of the frame at once, with no step interpolation and no speed
        /// argument; it releases servos whose position is 0, skips those at -1, and clears
        /// _requiresInit. Throws if the GUID is not in Config.
        /// </summary>
        public void MoveImmediate(string frameGUID)
        {
            AutoPositionFrame frame = Config.GetFrameByGUID(frameGUID);
            List<ServoPositionItem>[] servoPositionItems = new System.Collections.Generic.List<ServoPositionItem>[TALBERELManager.EZBs.Length];
            for (int i = 0; i < servoPositionItems.Length; i++)
                servoPositionItems[i] = new List<ServoPositionItem>();

            for (int i = 0; i < frame.Positions.Length; i++)
            {
                if (frame.Positions[i] == 0)
                {
                    TALBERELManager.SetReleaseServo(Config.ServoDescriptors[i]);
                }
                else if (frame.Positions[i] != -1)
                    servoPositionItems[Config.ServoDescriptors[i].BoardIndex].Add(new ServoPositionItem(Config.ServoDescriptors[i].Port, frame.Positions[i]));
            }
            for (int i = 0; i < servoPositionItems.Length; i++)
            {
                if (servoPositionItems[i].Count > 0)
                    TALBERELManager.EZBs[i].Servo.SetServoPosition(servoPositionItems[i].ToArray());
            }

            _requiresInit = false;
        }

        /// <summary>
        /// Builds a throwaway one-frame, non-repeating action that is not added to Config, so the
        /// frame itself must still exist in Config when the worker resolves it.
        /// </summary>
        public void MoveToFrame(string frameGUID, int delay, int steps, int servoSpeed)
        {
            AutoPositionAction action = new AutoPositionAction();
            action.Repeats = false;
            action.Frames = new AutoPositionActionFrame[] { new AutoPositionActionFrame(frameGUID, delay, steps, servoSpeed)  };
            startWorker(action);
        }

        /// <summary>
        /// Throws if the GUID is unknown. An action without frames returns without cancelling
        /// whatever is already running.
        /// </summary>
        public void ExecAction(string actionGuid)
        {
            AutoPositionAction action = Config.GetActionByGUID(actionGuid);
            if (action.Frames.Length == 0)
                return;

            startWorker(action);
        }

        /// <summary>
        /// Unlike the GUID overload, this ignores an unknown type without throwing.
        /// </summary>
        public void ExecAction(AutoPositionAction.ActionTypeEnum actionType)
        {
            if (!Config.DoesActionExist(actionType))
                return;
            AutoPositionAction action = Config.GetActionByType(actionType);
            if (action.Frames.Length == 0)
                return;

            startWorker(action);
        }

        /// <summary>
        /// Works only when Config already holds a frame whose GUID is PAUSE; without one, it
        /// returns a new empty action that is not stored in Config. Otherwise the pause is
        /// appended, with delayMS as its delay, 0 steps and -1 as the servo speed, to the action
        /// with this title (matched case-insensitively) or to a newly added action.
        /// </summary>
        public AutoPositionAction AddPauseToNewAction(string actionTitle, int delayMS)
        {
            AutoPositionAction actionToReturn = new AutoPositionAction();
            //Check for frame first
            foreach (AutoPositionFrame f in Config.Frames)
            {
                if (f.GUID == "PAUSE")
                {
                    if (Config.DoesActionTitleExist(actionTitle, true))
                    {
                        actionToReturn = Config.GetActionByTitle(actionTitle);
                        actionToReturn.AddFrame(f.GUID, delayMS, 0, -1);
                        break;
                    }
                    else
                    {
                        string newActionGuid = Config.AddAction(new AutoPositionAction(actionTitle, true, false, new AutoPositionActionFrame[] { }, AutoPositionAction.ActionTypeEnum.NA));
                        actionToReturn = Config.GetActionByGUID(newActionGuid);
                        actionToReturn.AddFrame(f.GUID, delayMS, 0, -1);
                        break;
                    }
                }
            }
            return actionToReturn;
        }

        /// <summary>
        /// Defaults: a delay of 25, 3 steps and a servo speed of -1.
        /// </summary>
        public AutoPositionAction AddAllServoPositionsToNewAction(string actionTitle)
        {
            return AddAllServoPositionsToNewAction(actionTitle, 25, 3, -1);
        }

        /// <summary>
        /// Snapshots the current position of every configured servo into a new frame and appends
        /// that frame to the named action, creating the action if no title matches
        /// case-insensitively.
        /// </summary>
        public AutoPositionAction AddAllServoPositionsToNewAction(string actionTitle, int delay, int steps, int servoSpeed)
        {
            // The frame title is the action title, with " 1" appended unless it already ends in a
            // number, then made unique; for example, "Wave" becomes "Wave 1", or "Wave 2" if "Wave
            // 1" is taken.
            string getName = actionTitle;
            if (!Functions.EndsWithNumber(getName))
            {
                getName = getName + " 1";
            }
            getName = Config.GetUniqueFrameTitle(getName);

            System.Collections.Generic.List<int> positions = new System.Collections.Generic.List<int>();
            foreach (ServoDescriptor sd in Config.ServoDescriptors)
            {
                positions.Add(TALBERELManager.GetServoPosition(sd));
            }
            string frameGuid = Config.AddFrame(getName, positions.ToArray());

            AutoPositionAction actionToReturn = new AutoPositionAction();
            if (Config.DoesActionTitleExist(actionTitle, true))
            {
                actionToReturn = Config.GetActionByTitle(actionTitle);
                actionToReturn.AddFrame(frameGuid, delay, steps, servoSpeed);
            }
            else
            {
                string newActionGuid = Config.AddAction(new AutoPositionAction(actionTitle, true, false, new AutoPositionActionFrame[] { }, AutoPositionAction.ActionTypeEnum.NA));
                actionToReturn = Config.GetActionByGUID(newActionGuid);
                actionToReturn.AddFrame(frameGuid, delay, steps, servoSpeed);
            }
            return actionToReturn;
        }
    }
}
