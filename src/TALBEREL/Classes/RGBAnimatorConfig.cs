/*
 * Holds the RGB animator's actions and finds one by GUID with an exact, case-sensitive comparison,
 * or by title ignoring case under the invariant culture; either search returns the first match in
 * array order and throws when nothing matches.
 */
using System;

namespace TALBEREL.Classes
{
    /// <summary>
    /// The saved actions of an RGB light animator.
    /// </summary>
    public class RGBAnimatorConfig
    {
        public RGBAnimatorAction[] Actions = new RGBAnimatorAction[0];

        public RGBAnimatorAction GetActionByGUID(string guid)
        {
            foreach (RGBAnimatorAction a in Actions)
                if (a.GUID == guid)
                    return a;
            throw new Exception("Cannot find Action with GUID: " + guid);
        }

        public RGBAnimatorAction GetActionByTitle(string title)
        {
            foreach (RGBAnimatorAction a in Actions)
                if (a.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase))
                    return a;
            throw new Exception("Cannot find Action with title: " + title);
        }
    }
}
