namespace MMO.Common
{
    /// <summary>
    /// Result of an operation, sent as the response's return code.
    /// </summary>
    public enum EOpRet : short
    {
        SUCCESS = 0,
        FAIL = 1,
        NOT_ENOUGH_MONEY = 2,
        NOT_FOUND = 3,
        WRONG_STATE = 4,
        TIMEOUT = 5
    }

    /// <summary>
    /// Handler of one sent request; GetResponse returns the server's answer once it has come.
    /// </summary>
    public interface IOperationHandler
    {
        object GetResponse();
    }

    /// <summary>
    /// Called when the answer to a request arrives.
    /// </summary>
    public delegate void OpCallback(IOperationHandler handler, EOpRet ret);
}
