using BestHTTP;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// A value type, so copies of a result never share state.
    /// </summary>
    public struct RequestResultCode
    {
        public int statusCode;

        public int errorCode;

        public HTTPRequestStates state;

        public string key;

        // Result values of callers that compare a result with a value or switch on it; a result
        // reads as the HTTP status of a reply without an error, or as its error code negated.
        public const int None = 0;
        public const int OK = (int)HttpStatus.Code.Ok;
        public const int Success = OK;
        public const int SUCCESS = OK;
        public const int none_error = OK;
        public const int SUCCESS_AND_PUBLIC_INFOS = (int)HttpStatus.Code.Created;
        public const int not_found = 404;

        public static implicit operator int(RequestResultCode code)
        {
            return code.errorCode == 0 ? code.statusCode : -code.errorCode;
        }

        public RequestResultCode(int statusCode, int errorCode, HTTPRequestStates state, string key)
        {
            this.statusCode = statusCode;
            this.errorCode = errorCode;
            this.state = state;
            this.key = key;
        }

        public bool isSucceeded()
        {
            // Success needs both a passing HTTP status and a zero server error code; a 200
            // response carrying a nonzero errorCode still counts as failure.
            return HttpStatus.isSucceeded(statusCode) && errorCode == 0;
        }

        public bool isSuccess()
        {
            return isSucceeded();
        }

        public bool shouldLogout()
        {
            return errorCode == 0x77;
        }

        public bool isUnrecoverablePurchase()
        {
            return errorCode == 0x7D9;
        }
    }
}
