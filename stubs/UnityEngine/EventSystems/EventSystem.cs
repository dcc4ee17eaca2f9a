// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem and its static current.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // As in Unity, every enabled EventSystem is listed when it is enabled and unlisted when it is disabled;
    // current is the first one listed (setting it moves that one to the front).
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_enabled = new List<EventSystem>();

        public static EventSystem current
        {
            get { return s_enabled.Count > 0 ? s_enabled[0] : null; }
            set
            {
                int i = s_enabled.IndexOf(value);
                if (i <= 0) return;
                s_enabled.RemoveAt(i);
                s_enabled.Insert(0, value);
            }
        }

        void OnEnable()
        {
            if (!s_enabled.Contains(this)) s_enabled.Add(this);
        }

        void OnDisable()
        {
            s_enabled.Remove(this);
        }
    }
}
