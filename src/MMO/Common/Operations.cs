/*
 * Enums and the protocol id used by login and AI requests; the enums travel as their int values.
 */
namespace MMO.Common.Operations
{
	public enum ELoginType
	{
		OK = 0,
		INVALID_LOGIN_OR_PASSWORD = 1,
		PROTOCOL_VERSION = 2
	}

	public class Login
	{
		public enum ELoginFrom
		{
			NATIVE,
			PASSWORD,
			REGISTRATION
		}

		public const string PROTOCOL_ID = "11.0";
	}

	public class Cl2Sv_AiRequest
	{
		public enum EAiReqType
		{
			ART_Move,
			ART_Attack,
			ART_Kill
		}
	}
}
