/*
 * Defines integer code sets for server API actions and errors, and for business-layer, network and
 * parse failures. Every member has an explicit value, so numbers, not names or order, identify
 * each code.
 */
namespace Core.BL
{
    /// <summary>
    /// No member has the value 1, so casting 1 to this type yields an unnamed value.
    /// </summary>
    public enum APIActionCodes
    {
        NoAction = 0,
        SwitchToNextIp = 2,
        ReSelectSegment = 3
    }

    public enum APIErrorCodes
    {
        AuthorizationRequired = 1,
        WrongLoginOrPassword = 2,
        AccountIsBlocked = 3,
        AuthorizationExpired = 4,
        UsernameIsEmpty = 5,
        PasswordIsEmpty = 6,
        UpdateModifyDateExpired = 17,
        NotCorrectMessage = 19,
        ApiInternalError = 403,
        Parallel = 409,
        ConnectivityProblem = 507,
        TooManyRequests = 513,
        CustomUserMessage = 566,
        TooOldClientVersion = 600,
        AuthorizationFromThisAppIsProhibited = 700
    }

    /// <summary>
    /// Starts at zero, so an unassigned field of this type reads as AuthorizationRequired.
    /// </summary>
    public enum BLErrorCodes
    {
        AuthorizationRequired = 0,
        AuthorizationExpired = 1,
        CartIsAlreadyCheckouted = 2,
        TryAgainLater = 3,
        ManagerIsNotAvailable = 4,
        OperationCancelledByUser = 5,
        ForbiddenSection = 6,
        SkksCheckFailed = 7
    }

    /// <summary>
    /// GeneralError is zero and is therefore the default value.
    /// </summary>
    public enum NetworkErrorCodes
    {
        GeneralError = 0,
        OperationCancelled = 1,
        OperationTimeouted = 2,
        NonCoreServer = 3,
        HttpError = 4
    }

    public enum ParseErrorCodes
    {
        GeneralError = 0,
        EnvelopeError = 1,
        MessageStructureError = 2,
        JsonError = 3,
        NotificationError = 4
    }
}
