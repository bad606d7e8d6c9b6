/*
 * Serializable enum of four sensor delay levels, valued 0 through 3.
 */
using UnityEngine;

namespace FantomLib
{
    [System.Serializable]
    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        UI = 2,
        Normal = 3
    }
}
