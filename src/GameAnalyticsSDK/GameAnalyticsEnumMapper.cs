/*
 * Declares four enums for progression status, resource flow direction, gender and error severity;
 * each begins with Undefined, and only the severity levels carry explicit values, zero through
 * five.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
         Undefined
        ,Start
        ,Complete
        ,Fail
    }

    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    public enum GAGender
    {
        Undefined,
        male,
        female
    }

    public enum GAErrorSeverity
    {
        Undefined		=   0,
        Debug			=   1,
        Info			=	2,
        Warning			=	3,
        Error			=	4,
        Critical		=	5
    }
}
