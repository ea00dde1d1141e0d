/*
 * Keeps a process-wide registry of Executor instances keyed by compiler name, comparing names
 * ignoring case, and announces additions and removals through static events. GetExecutor creates
 * and registers an executor the first time a name is asked for, so callers need not add one first.
 * Removal raises OnRemoved, then stops the executor's script and disposes it.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace ARC.Scripting
{
    public class ScriptManager
    {
        static volatile ConcurrentDictionary<string, Executor> _executors = new ConcurrentDictionary<string, Executor>(System.StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Returns a snapshot copy, so later additions or removals do not change an array already
        /// returned.
        /// </summary>
        public static Executor[] GetExecutors { get { return _executors.Values.ToArray(); } }

        public static void AddCompiler(Executor executor)
        {
            _executors.TryAdd(executor.CompilerName, executor);
            OnAdded?.Invoke(executor);
        }

        public delegate void OnAddedHandler(Executor executor);
        public static event OnAddedHandler OnAdded;

        public delegate void OnRemovedHandler(Executor executor);
        public static event OnRemovedHandler OnRemoved;

        public static bool DoesExecutorExist(string name)
        {
            return _executors.ContainsKey(name);
        }

        /// <summary>
        /// A name not found, compared ignoring case, gets a new Executor that is added and
        /// announced through OnAdded before it is returned.
        /// </summary>
        public static Executor GetExecutor(string name)
        {
            if (_executors.ContainsKey(name) == false)
            {
                Executor newExecutor = new Executor(name);
                _executors.TryAdd(name, newExecutor);
                OnAdded?.Invoke(newExecutor);
            }

            return _executors[name];
        }

        /// <summary>
        /// Each executor is announced as removed, stopped and disposed before the dictionary is
        /// emptied.
        /// </summary>
        public static void ClearAllExecutors()
        {
            foreach (Executor ex in _executors.Values)
            {
                OnRemoved?.Invoke(ex);
                ex.StopScript();
                ex.Dispose();
            }

            _executors.Clear();
        }

        /// <summary>
        /// Unknown names are ignored. OnRemoved subscribers are called while the executor is still
        /// registered and not yet stopped.
        /// </summary>
        public static void RemoveExecutor(string name)
        {
            if (_executors.ContainsKey(name) == false)
                return;

            OnRemoved?.Invoke(_executors[name]);
            _executors[name].StopScript();
            _executors[name].Dispose();
            _executors[name] = null;
            Executor removedExecutor;
            _executors.TryRemove(name, out removedExecutor);
        }
    }
}
