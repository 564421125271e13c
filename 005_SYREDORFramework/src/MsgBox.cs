namespace SYREDOR.Framework
{
    /// <summary>
    /// Internal, so only code in this assembly can declare handlers of these types.
    /// </summary>
    internal delegate void AddMsgHandler(string msg);
    internal delegate void InsertMsgHandler(string msg, int pos);
}
