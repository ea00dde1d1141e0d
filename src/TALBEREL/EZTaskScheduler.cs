using System;
using System.Collections.Generic;
using System.Threading;

namespace TALBEREL
{
    /// <summary>
    /// Runs work items one after another on a background thread and hands each one to OnEventToRun
    /// with its own task id, which can be cancelled on its own. One at a time, because the script
    /// engines keep the state of the run in themselves: a new run waits until the cancelled one
    /// has ended. OnQueueCompleted is raised when no item is left to run.
    /// </summary>
    public class EZTaskScheduler : DisposableBase
    {
        public delegate void OnEventToRunHandler(EZTaskScheduler sender, int taskId, object o);
        public event OnEventToRunHandler OnEventToRun;

        public delegate void OnEventErrorHandler(EZTaskScheduler sender, int taskId, object o, Exception ex);
        public event OnEventErrorHandler OnEventError;

        public delegate void OnQueueCompletedHandler(EZTaskScheduler sender);
        public event OnQueueCompletedHandler OnQueueCompleted;

        private readonly object _lock = new object();
        private readonly Queue<KeyValuePair<int, object>> _queue = new Queue<KeyValuePair<int, object>>();
        private readonly HashSet<int> _cancelled = new HashSet<int>();
        private readonly bool _startAtOnce;
        private bool _queueRunning;
        private int _lastId;

        private readonly string _name;

        /// <summary>
        /// The last task started, or the fresh id given by ResetCancellation.
        /// </summary>
        public int CurrentTaskId { get; private set; }

        public bool IsRunning
        {
            get
            {
                lock (_lock)
                    return _queueRunning;
            }
        }

        /// <param name="startAtOnce">True: StartNew starts running the queue at once. False: the
        /// caller starts it with Start.</param>
        public EZTaskScheduler(string name, bool startAtOnce)
        {
            _name = name;
            _startAtOnce = startAtOnce;
        }

        protected override void DisposeOverride()
        {
            StopAllTasks();
        }

        public int StartNew(object o)
        {
            int id = AddToQueue(o);
            if (_startAtOnce)
                Start();
            return id;
        }

        public int AddToQueue(object o)
        {
            lock (_lock)
            {
                _queue.Enqueue(new KeyValuePair<int, object>(++_lastId, o));
                return _lastId;
            }
        }

        /// <summary>
        /// Starts running the queued items, unless they already are.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_queueRunning)
                    return;
                _queueRunning = true;
            }
            new Thread(runQueue) { IsBackground = true, Name = _name }.Start();
        }

        private void runQueue()
        {
            while (true)
            {
                KeyValuePair<int, object> item;
                lock (_lock)
                {
                    if (_queue.Count == 0)
                    {
                        _queueRunning = false;
                        break;
                    }
                    item = _queue.Dequeue();
                    CurrentTaskId = item.Key;
                }
                run(item.Key, item.Value);
                lock (_lock)
                    _cancelled.Remove(item.Key);
            }
            OnQueueCompleted?.Invoke(this);
        }

        private void run(int id, object o)
        {
            try
            {
                OnEventToRun?.Invoke(this, id, o);
            }
            catch (Exception ex)
            {
                OnEventError?.Invoke(this, id, o, ex);
            }
        }

        public bool IsCancelRequested(int taskId)
        {
            lock (_lock)
                return _cancelled.Contains(taskId) || IsDisposing;
        }

        public void CancelCurrentTask()
        {
            lock (_lock)
                _cancelled.Add(CurrentTaskId);
        }

        /// <summary>
        /// Gives CurrentTaskId a new id that is not cancelled, for work run on the caller's thread;
        /// tasks cancelled earlier stay cancelled.
        /// </summary>
        public void ResetCancellation()
        {
            lock (_lock)
                CurrentTaskId = ++_lastId;
        }

        /// <summary>
        /// Removes the items still waiting in the queue; the running one is not touched.
        /// </summary>
        public void ClearAllQeuedTasks()
        {
            lock (_lock)
                _queue.Clear();
        }

        /// <summary>
        /// Clears the queue and cancels the running task.
        /// </summary>
        public void StopAllTasks()
        {
            lock (_lock)
            {
                _queue.Clear();
                _cancelled.Add(CurrentTaskId);
            }
        }
    }
}
