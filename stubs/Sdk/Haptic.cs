// Stand-in for the vibration device plug-in (JalroTra.Haptic): prints the impact it is asked for.
namespace JalroTra.Haptic
{
    public static class HapticManager
    {
        public static void Impact(ImpactFeedback feedback) => UnityEngine.Debug.Log("Haptic: " + feedback + " impact");
    }
}
