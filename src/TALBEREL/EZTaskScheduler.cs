using System;
using System.Collections.Generic;
using System.Threading;

namespace TALBEREL
{
    /// <summary>
    /// Runs work items on background threads and hands each one to OnEventToRun with its own task
    /// id, which can be cancelled on its own. In StartNew mode every item starts at once on its
    /// own thread; in queue mode items added with AddToQueue run one after another once Start is
    /// called. OnQueueCompleted is raised when no item is left running.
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
        private readonly HashSet<int> _running = new HashSet<int>();
        private readonly HashSet<int> _cancelled = new HashSet<int>();
        private readonly bool _startNewMode;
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
                    return _running.Count > 0 || _queueRunning;
            }
        }

        /// <param name="startNewMode">True: StartNew runs each item at once on its own thread.
        /// False: items run one after another, and StartNew queues the item and starts the queue.</param>
        public EZTaskScheduler(string name, bool startNewMode)
        {
            _name = name;
            _startNewMode = startNewMode;
        }

        protected override void DisposeOverride()
        {
            StopAllTasks();
        }

        public int StartNew(object o)
        {
            int id;
            lock (_lock)
            {
                id = ++_lastId;
                if (!_startNewMode)
                    _queue.Enqueue(new KeyValuePair<int, object>(id, o));
                else
                    _running.Add(CurrentTaskId = id);
            }
            if (!_startNewMode)
                Start();
            else
                new Thread(() => { run(id, o); finish(id); }) { IsBackground = true, Name = _name }.Start();
            return id;
        }

        public void AddToQueue(object o)
        {
            lock (_lock)
                _queue.Enqueue(new KeyValuePair<int, object>(++_lastId, o));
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
                    _running.Add(item.Key);
                }
                run(item.Key, item.Value);
                lock (_lock)
                {
                    _running.Remove(item.Key);
                    _cancelled.Remove(item.Key);
                }
            }
            finish(0);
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

        private void finish(int id)
        {
            bool completed;
            lock (_lock)
            {
                _running.Remove(id);
                _cancelled.Remove(id);
                completed = _running.Count == 0 && !_queueRunning;
            }
            if (completed)
                OnQueueCompleted?.Invoke(this);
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
        /// Clears the queue and cancels every running task.
        /// </summary>
        public void StopAllTasks()
        {
            lock (_lock)
            {
                _queue.Clear();
                _cancelled.UnionWith(_running);
                _cancelled.Add(CurrentTaskId);
            }
        }
    }
}
