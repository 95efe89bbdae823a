using MMO.Common;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Handler of one request; Response holds the server's answer once the callback runs.
    /// </summary>
    public class OperationHandler<TResponse> : IOperationHandler where TResponse : class
    {
        public TResponse Response;

        public object GetResponse()
        {
            return Response;
        }
    }
}
