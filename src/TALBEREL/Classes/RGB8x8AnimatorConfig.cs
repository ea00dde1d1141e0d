/*
 * Holds the animator's actions and looks one up by GUID (exact, case-sensitive match) or by title
 * (case-insensitive, invariant culture), returning the first match in array order and throwing
 * when none matches.
 */
using System;

namespace TALBEREL.Classes
{
    /// <summary>
    /// The saved actions of an 8x8 RGB display animator.
    /// </summary>
    public class RGB8x8AnimatorConfig
    {
        public RGB8x8AnimatorAction[] Actions = new RGB8x8AnimatorAction[0];

        /// <summary>
        /// Unlike a title, the GUID stays the same when an action is renamed.
        /// </summary>
        public RGB8x8AnimatorAction GetActionByGUID(string guid)
        {
            foreach (RGB8x8AnimatorAction a in Actions)
                if (a.GUID == guid)
                    return a;
            throw new Exception("Cannot find Action with GUID: " + guid);
        }

        public RGB8x8AnimatorAction GetActionByTitle(string title)
        {
            foreach (RGB8x8AnimatorAction a in Actions)
                if (a.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase))
                    return a;
            throw new Exception("Cannot find Action with title: " + title);
        }
    }
}
