namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    ///  Message Listener
    /// </summary>
    public interface IMessageListener
    {
        /// <summary>
        ///  Handle a message that was sent from one of the
        /// endpoints the device is actively connected to.
        /// </summary>
        /// <param name="remoteEndpointId">the ID of the endpoint where the message came from.</param>
        /// <param name="data">the bytes that were sent.</param>
        /// <param name="isReliableMessage">whether the message was sent reliably.</param>
        void OnMessageReceived(string remoteEndpointId, byte[] data,
            bool isReliableMessage);

        /// <summary>
        /// Called when the given endpoint has disconnected.
        /// </summary>
        /// <param name="remoteEndpointId">the id that was previously returned from Connect.</param>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }

    /// <summary>
    ///  Discovery listener that listens for other endpoints that are advertising with a compatible service id.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Called when an endpoint with a service id that matches this service id is sending advertisements.
        /// </summary>
        /// <param name="discoveredEndpoint">The endpoint details for the discovered endpoint.</param>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Called when an endpoint is no longer reachable.
        /// </summary>
        /// <param name="lostEndpointId">the endpoint id of the endpoint that is lost.</param>
        void OnEndpointLost(string lostEndpointId);
    }
}
