// Stand-in for the game's servers (reception, game world, REST): the reception app, accounts in memory.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Server
{
	class Account
	{
		public int m_id;
		public string m_login;
		public string m_password;
		public string m_name;
		public int m_xp;
		public int m_golds;
		public int m_createTime;
		public List<int> m_vehicles = new List<int>();
	}

	class Reception
	{
		const string PROTOCOL_ID = "11.0";
		const int OK = 0, INVALID_LOGIN_OR_PASSWORD = 1, PROTOCOL_VERSION = 2;
		const int NATIVE = 0, PASSWORD = 1, REGISTRATION = 2;

		Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		Dictionary<string, Account> m_tokens = new Dictionary<string, Account>();

		public Account FindToken(string token)
		{
			Account a;
			m_tokens.TryGetValue(token ?? "", out a);
			return a;
		}

		public void Handle(ServerApp app, Session s, byte code, Dictionary<byte, object> p)
		{
			Dictionary<byte, object> answer = new Dictionary<byte, object>();
			if (code == Op.Login)
			{
				string login = p.ContainsKey(Key.Login) ? p[Key.Login] as string : null;
				string password = p.ContainsKey(Key.Password) ? p[Key.Password] as string : null;
				int from = p.ContainsKey(Key.LoginFrom) ? (int)p[Key.LoginFrom] : NATIVE;
				int type = OK;
				Account a = null;
				if (!p.ContainsKey(Key.ProtocolId) || (p[Key.ProtocolId] as string) != PROTOCOL_ID)
					type = PROTOCOL_VERSION;
				else if (string.IsNullOrEmpty(login))
					type = INVALID_LOGIN_OR_PASSWORD;
				else
				{
					m_accounts.TryGetValue(login, out a);
					if (from == REGISTRATION && a != null)
						type = INVALID_LOGIN_OR_PASSWORD;
					else if (from == PASSWORD && (a == null || a.m_password != password))
						type = INVALID_LOGIN_OR_PASSWORD;
					else if (a == null)
						a = Create(login, password, from == NATIVE);
				}
				answer[Key.LoginType] = type;
				if (type == OK)
				{
					string token = Guid.NewGuid().ToString("N");
					m_tokens[token] = a;
					s.m_account = a;
					answer[Key.UserName] = a.m_name;
					answer[Key.Xp] = a.m_xp;
					answer[Key.CreateTime] = a.m_createTime;
					answer[Key.Vehicles] = a.m_vehicles.ToArray();
					answer[Key.Token] = token;
					answer[Key.AccountId] = a.m_id;
					answer[Key.Golds] = a.m_golds;
				}
				Console.WriteLine("Login " + login + " from " + from + ": " + type);
				app.Answer(s, code, 0, answer);
			}
			else if (code == Op.BuyGolds)
			{
				int amount = p.ContainsKey(Key.Amount) ? (int)p[Key.Amount] : 0;
				bool bPaid = ServerApp.AcceptsPurchases && s.m_account != null && amount > 0;
				answer[Key.Success] = bPaid;
				if (s.m_account != null)
				{
					if (bPaid)
						s.m_account.m_golds += amount;
					answer[Key.Golds] = s.m_account.m_golds;
					Console.WriteLine("BuyGolds " + s.m_account.m_name + (bPaid ? " +" : " unpaid ") + amount + " = " + s.m_account.m_golds);
				}
				app.Answer(s, code, 0, answer);
			}
			else
				app.Answer(s, code, 1, null);
		}

		Account Create(string login, string password, bool bNative)
		{
			Account a = new Account();
			a.m_id = m_accounts.Count + 1;
			a.m_login = login;
			a.m_password = password;
			a.m_name = bNative ? "Player" + a.m_id : login;
			a.m_createTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			a.m_vehicles.Add(0);
			m_accounts[login] = a;
			return a;
		}
	}
}
