using IRP.Common.Enumerator;
using IRP.Infrastructure;
using System;
using System.IO;
using System.Xml.Serialization;

namespace IRP.Message.Base
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Request<T>
    {
        /// <summary>
        /// We are using static instance of random in the same AppDomain so that
        /// whenever multiple Request messages are created in the same AppDomain
        /// we are avoiding them to use the same seed value
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Header fields shared by every request, written before the subclass fields.
        /// </summary>
        [XmlElement(ElementName = "Message_Type")]
        public string MessageType { get; set; }

        [XmlElement(ElementName = "Protocol_Version")]
        public ProtocolVersion Version { get; set; }

        [XmlChoiceIdentifier("MsgIDType")]
        [XmlElement(ElementName = "Message_ID", Type = typeof(uint))]
        [XmlElement(ElementName = "Message_Id", Type = typeof(uint))]
        public uint MessageId { get; set; }

        [XmlIgnore]
        public MessageIdChoice MsgIDType { get; set; }


        public Request(string messageType = "")
        {
            Version = MessageTypes.Default.Version;
            MessageType = messageType;
            // Random.Next excludes its upper bound, so IDs range from 1 to 268435454 and are never
            // zero. The shared Random has no locking, so concurrent construction across threads is
            // not coordinated.
            MessageId = (uint)random.Next(1, 268435455);
            // V1_2 writes Message_Id and other versions Message_ID; set once here, so a later
            // change to Version does not update it.
            MsgIDType = Version == ProtocolVersion.V1_2 ? MessageIdChoice.Message_Id : MessageIdChoice.Message_ID;
        }

        /// <summary>
        /// Execute the <see cref="Request{T}"/> instance and return the deserialized response.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns>
        /// instance of T deserialized from the server's response
        /// </returns>
        public T Execute(Net.ITcp client, byte[] request, TimeSpan timeout = default)
        {
            // A zero or omitted timeout becomes 5 seconds.
            timeout = timeout == default ? TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT) : timeout;
            client.Send(request, 0, request.Length);
            using MemoryStream ms = new MemoryStream();
            int LastMemorySteamPosition = 0;
            bool blockingReceive = true;
            do
            {
                // Only the first receive blocks; later reads are non-blocking and collect the rest
                // of the message.
                byte[] receiveBuffer = client.Receive((int)timeout.TotalMilliseconds, blockingReceive);
                blockingReceive = false;

                ms.Write(receiveBuffer, 0, receiveBuffer.Length);

                // Check if the message that we received is a valid IRP message
                if (!ms.IsIRPMessageValid())
                {
                    throw new Exception("Invalid response from server");
                }
            }
            while (!ms.IsIRPMessageComplete(ref LastMemorySteamPosition));

            // The completion check records where the message starts; parsing resumes from that
            // position.
            ms.Position = LastMemorySteamPosition;

            Response response = ms.ToProtocolMessage<Response>();
            if (response is null)
            {
                throw new Exception("Unable to parse response message.");
            }

            // The acknowledgement must echo this request's ID, otherwise it answers some other
            // message.
            if (MessageId != response.MessageId)
            {
                throw new Exception("Internal protocol failure.");
            }

            // V1_3 and V1_3_Short share the wire text "1.3", which always reads back as V1_3.
            if (Version != response.Version &&
                !(Version == ProtocolVersion.V1_3_Short && response.Version == ProtocolVersion.V1_3))
            {
                throw new Exception($"Server version mismatch: {response.Version}.");
            }

            // Rewound because the header parse consumed the stream; the full typed response is
            // read from the same start.
            ms.Position = LastMemorySteamPosition;

            MessageSerializer<T> serializer = new MessageSerializer<T>();

            return serializer.Deserialize(ms);
        }
    }
}
