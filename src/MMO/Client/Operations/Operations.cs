/*
 * Holds client wrappers for request operations. Each Handler implements IResponseReader, whose
 * Read copies a reply parameter into the handler's Response. Login.SendRequest builds the login
 * parameters and hands them to Rc together with a new Handler and the caller's callback.
 * Cl2Sv_AiRequest instead writes straight to the game peer and awaits no reply.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Reseption;

namespace MMO.Client.Unity.Operations
{
	/// <summary>
	/// Implemented explicitly by the handlers, so Read is reachable only through this interface,
	/// not on a Handler reference.
	/// </summary>
	internal interface IResponseReader
	{
		void Read(OperationResponse response);
	}

	public class Login
	{
		public class Response
		{
			public ELoginType m_eLoginType;
		}

		public class Handler : IOperationHandler, IResponseReader
		{
			public Response Response = new Response();

			void IResponseReader.Read(OperationResponse response)
			{
				// The int is cast without a check, so a value outside ELoginType is kept as is.
				Response.m_eLoginType = (ELoginType)Params.ToInt(response[ParameterCode.LoginType]);
			}
		}

		/// <summary>
		/// Every argument is put into the dictionary, even when null. The from value goes as its
		/// int: NATIVE 0, PASSWORD 1, REGISTRATION 2.
		/// </summary>
		public static void SendRequest(Rc rc, string login, string password, string email, string deviceId, string deviceInfo,
			MMO.Common.Operations.Login.ELoginFrom from, bool bRegisterIfNew, Action<IOperationHandler, EOpRet> callback)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.Login] = login;
			parameters[ParameterCode.Password] = password;
			parameters[ParameterCode.Email] = email;
			parameters[ParameterCode.DeviceId] = deviceId;
			parameters[ParameterCode.DeviceInfo] = deviceInfo;
			parameters[ParameterCode.LoginFrom] = (int)from;
			parameters[ParameterCode.RegisterIfNew] = bRegisterIfNew;
			// Added here rather than by the caller, so every login carries the shared protocol id.
			parameters[ParameterCode.ProtocolId] = MMO.Common.Operations.Login.PROTOCOL_ID;
			rc.SendOperation(OperationCode.Login, parameters, new Handler(), callback);
		}
	}

	public class Cl2Sv_BuyGolds
	{
		public class Response
		{
			public bool m_bSuccess;
		}

		public class Handler : IOperationHandler, IResponseReader
		{
			public Response Response = new Response();

			void IResponseReader.Read(OperationResponse response)
			{
				Response.m_bSuccess = Params.ToBool(response[ParameterCode.Success]);
			}
		}
	}

	public class Cl2Sv_AiRequest
	{
		/// <summary>
		/// The callback, when given, runs synchronously with a null handler. It gets SUCCESS if the
		/// game had a peer that accepted the send, and FAILED otherwise; TIMEOUT never occurs here.
		/// </summary>
		public static void SendRequest(NetGame game, int itemId, MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType type,
			UnityEngine.Vector3 pos, UnityEngine.Vector3 target, Action<IOperationHandler, EOpRet> callback)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.ItemId] = itemId;
			parameters[ParameterCode.AiReqType] = (int)type;
			parameters[ParameterCode.Position] = Params.FromVector(pos);
			parameters[ParameterCode.Target] = Params.FromVector(target);
			bool bSent = game.Send(OperationCode.AiRequest, parameters);
			if (callback != null)
				callback(null, bSent ? EOpRet.SUCCESS : EOpRet.FAILED);
		}
	}
}
