/*
 * Declares four analytics enums for gender, error severity, progression status and resource flow
 * type. Each starts at Undefined = 0, so the other members count up from 1.
 */
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Undefined = 0,
        male,
        female,
    }

    public enum GAErrorSeverity
    {
        Undefined = 0,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
    }

    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start,
        Complete,
        Fail,
    }

    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source,
        Sink,
    }
}
