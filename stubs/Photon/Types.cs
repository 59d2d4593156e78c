// Stand-in for the Photon client library (ExitGames.Client.Photon): enums, listener, responses and events.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol { Udp, Tcp }

	/// <summary>
	/// This stub defines only four status codes; Photon's StatusCode enum has many more members.
	/// </summary>
	public enum StatusCode { ExceptionOnConnect = 1023, Connect = 1024, Disconnect = 1025, TimeoutDisconnect = 1040 }

	public enum DebugLevel { ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
		void OnEvent(EventData eventData);
	}

	public class ParameterData
	{
		public Dictionary<byte, object> Parameters;

		public object this[byte key]
		{
			get
			{
				object value;
				if (Parameters != null && Parameters.TryGetValue(key, out value))
					return value;
				return null;
			}
		}
	}

	public class OperationResponse : ParameterData
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
	}

	public class EventData : ParameterData
	{
		public byte Code;
	}
}
