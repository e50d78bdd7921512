using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Channel
{
    /// <summary>
    /// Describes a connection with a particular running match instance.
    /// </summary>
    public class MatchConnection
    {
        /// <summary>
        /// Messages waiting for a connection, keyed by message id, so only the latest request of
        /// each kind is kept.
        /// </summary>
        private NetworkClient client;

        private Dictionary<short, MessageBase> pendingMessagesById;

        private DateTime lastSummaryTime;

        public int MatchId { get; protected set; }

        /// <summary>
        /// Get the endpoint for this match, including IP address and port.
        /// </summary>
        public IPEndPoint Location { get; protected set; }

        /// <summary>
        /// Starts from construction time, so a match that has never replied counts from when this
        /// object was created.
        /// </summary>
        public TimeSpan TimeSinceLastSummary => DateTime.Now - this.lastSummaryTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="MatchConnection"/> class.
        /// </summary>
        /// <param name="location">A reference to the endpoint of the match.</param>
        public MatchConnection(
            int matchId,
            IPEndPoint location,
            string mission,
            ConnectionConfig configuration,
            Action<MatchSummaryMessage> refreshAction)
        {
            this.MatchId = matchId;
            this.Location = location;

            this.client = new NetworkClient();
            this.pendingMessagesById = new Dictionary<short, MessageBase>();
            this.lastSummaryTime = DateTime.Now;

            // Allows at most four connections.
            this.client.Configure(configuration, 4);

            // REGISTER MESSAGE HANDLERS

            // Error message handler; merely log the error for now.
            this.client.RegisterHandler(MsgType.Error, networkMessage =>
            {
                // Only errors are logged; no retry or reconnect happens here.
                NetworkError error = (NetworkError)networkMessage.ReadMessage<ErrorMessage>().errorCode;
                Debug.LogError(error);
            });

            // Initial connection handler; send all pending requests.
            this.client.RegisterHandler(MsgType.Connect, networkMessage =>
            {
                // Requests queued while disconnected are sent as soon as the connection opens,
                // then the queue is cleared so none goes out twice.
                foreach (var request in this.pendingMessagesById)
                {
                    this.client.Send(request.Key, request.Value);
                }
                this.pendingMessagesById.Clear();
            });

            // Refresh handler; store match state.
            this.client.RegisterHandler(411, networkMessage =>
            {
                this.lastSummaryTime = DateTime.Now;
                refreshAction(networkMessage.ReadMessage<MatchSummaryMessage>());
            });
        }

        public void StartMatch()
        {
            this.SendUnlessPending(412, new EmptyMessage());
        }

        public void RefreshMatchSummary()
        {
            this.SendUnlessPending(410, new EmptyMessage());
        }

        public void Reconnect()
        {
            this.Connect();
        }

        private void Connect()
        {
            this.client.Connect(this.Location);
        }

        /// <summary>
        /// While disconnected, a message with the same id overwrites the one already queued, and a
        /// connection attempt is started on every call.
        /// </summary>
        private void SendUnlessPending(short messageId, MessageBase message)
        {
            if (this.client.isConnected)
            {
                this.client.Send(messageId, message);
            }
            else
            {
                this.pendingMessagesById[messageId] = message;
                this.Connect();
            }
        }
    }
}
