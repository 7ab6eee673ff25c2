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
