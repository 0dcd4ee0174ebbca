namespace MetaPiping.Collections
{
    /// <summary>
    /// Completion handler of the activation web service's asynchronous call.
    /// </summary>
    internal delegate void WriterBroadcasterComp(object sender, TagDatabaseCollection.ParamsParameterMapping e);

    /// <summary>
    /// The sign of the licence provider's big integers.
    /// </summary>
    internal enum ContentTransferEncoding
    {
    }
}
