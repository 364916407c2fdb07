namespace VelleVio
{
    #region Delegates
    /// <summary>
    /// Called when the comms server instance received a message
    /// </summary>
    /// <param name="sender">the instance that received the message</param>
    /// <param name="xmlMsg">the message data in XML format</param>
    internal delegate void MessageRecvHandler(CommsServerInstance sender, string xmlMsg);

    /// <summary>
    /// Called when the comms server instance has changed status (started listening, stopped listening)
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="state"></param>
    internal delegate void ServerStatusChangeHandler(CommsServerInstance instance, CommsServerInstance.ServerState state);
    #endregion
}
