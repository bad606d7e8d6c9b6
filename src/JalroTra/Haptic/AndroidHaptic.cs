/*
 * Two enums of three levels each, for impact strength and notification outcome, valued 0 to 2.
 */
using UnityEngine;

namespace JalroTra.Haptic
{
    public enum ImpactFeedback
    {
        Light = 0,
        Medium = 1,
        Heavy = 2
    }
    
    public enum NotificationFeedback
    {
        Success = 0,
        Warning = 1,
        Error = 2
    }
}
