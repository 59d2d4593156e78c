// Stand-in for the Photon client library (ExitGames.Client.Photon): the wire codec, one UDP datagram per message.
using System;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	public enum MessageKind : byte { Connect = 1, ConnectAck = 2, Disconnect = 3, Operation = 4, Response = 5, Event = 6 }

	public class Message
	{
		public MessageKind Kind;
		public byte Code;
		public short ReturnCode;
		public string Text;
		public Dictionary<byte, object> Parameters;

		public override string ToString()
		{
			return string.Format("{0} code={1} ret={2} params={3}", Kind, Code, ReturnCode, Parameters == null ? 0 : Parameters.Count);
		}
	}

	public static class Protocol
	{
		public static byte[] Write(Message m)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			w.Write((byte)m.Kind);
			w.Write(m.Code);
			w.Write(m.ReturnCode);
			WriteValue(w, m.Text);
			WriteValue(w, m.Parameters);
			w.Flush();
			return stream.ToArray();
		}

		public static Message Read(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			Message m = new Message();
			m.Kind = (MessageKind)r.ReadByte();
			m.Code = r.ReadByte();
			m.ReturnCode = r.ReadInt16();
			m.Text = (string)ReadValue(r);
			m.Parameters = (Dictionary<byte, object>)ReadValue(r);
			return m;
		}

		/// <summary>
		/// Any other value type throws ArgumentException here, including types that Photon's own
		/// serializer handles, such as its Hashtable, arrays of other element types and registered
		/// custom types.
		/// </summary>
		static void WriteValue(BinaryWriter w, object v)
		{
			if (v == null) { w.Write((byte)0); }
			else if (v is bool) { w.Write((byte)1); w.Write((bool)v); }
			else if (v is byte) { w.Write((byte)2); w.Write((byte)v); }
			else if (v is short) { w.Write((byte)3); w.Write((short)v); }
			else if (v is int) { w.Write((byte)4); w.Write((int)v); }
			else if (v is long) { w.Write((byte)5); w.Write((long)v); }
			else if (v is float) { w.Write((byte)6); w.Write((float)v); }
			else if (v is double) { w.Write((byte)7); w.Write((double)v); }
			else if (v is string) { w.Write((byte)8); w.Write((string)v); }
			else if (v is float[])
			{
				float[] a = (float[])v;
				w.Write((byte)9); w.Write(a.Length);
				foreach (float f in a) w.Write(f);
			}
			else if (v is int[])
			{
				int[] a = (int[])v;
				w.Write((byte)10); w.Write(a.Length);
				foreach (int i in a) w.Write(i);
			}
			else if (v is object[])
			{
				object[] a = (object[])v;
				w.Write((byte)11); w.Write(a.Length);
				foreach (object o in a) WriteValue(w, o);
			}
			else if (v is Dictionary<string, object>)
			{
				Dictionary<string, object> d = (Dictionary<string, object>)v;
				w.Write((byte)12); w.Write(d.Count);
				foreach (KeyValuePair<string, object> pair in d) { w.Write(pair.Key); WriteValue(w, pair.Value); }
			}
			else if (v is Dictionary<byte, object>)
			{
				Dictionary<byte, object> d = (Dictionary<byte, object>)v;
				w.Write((byte)13); w.Write(d.Count);
				foreach (KeyValuePair<byte, object> pair in d) { w.Write(pair.Key); WriteValue(w, pair.Value); }
			}
			else
				throw new ArgumentException("Unsupported type " + v.GetType());
		}

		static object ReadValue(BinaryReader r)
		{
			byte tag = r.ReadByte();
			int n;
			switch (tag)
			{
				case 0: return null;
				case 1: return r.ReadBoolean();
				case 2: return r.ReadByte();
				case 3: return r.ReadInt16();
				case 4: return r.ReadInt32();
				case 5: return r.ReadInt64();
				case 6: return r.ReadSingle();
				case 7: return r.ReadDouble();
				case 8: return r.ReadString();
				case 9:
					float[] fa = new float[r.ReadInt32()];
					for (int i = 0; i < fa.Length; i++) fa[i] = r.ReadSingle();
					return fa;
				case 10:
					int[] ia = new int[r.ReadInt32()];
					for (int i = 0; i < ia.Length; i++) ia[i] = r.ReadInt32();
					return ia;
				case 11:
					object[] oa = new object[r.ReadInt32()];
					for (int i = 0; i < oa.Length; i++) oa[i] = ReadValue(r);
					return oa;
				case 12:
					n = r.ReadInt32();
					Dictionary<string, object> sd = new Dictionary<string, object>();
					for (int i = 0; i < n; i++) { string key = r.ReadString(); sd[key] = ReadValue(r); }
					return sd;
				case 13:
					n = r.ReadInt32();
					Dictionary<byte, object> bd = new Dictionary<byte, object>();
					for (int i = 0; i < n; i++) { byte key = r.ReadByte(); bd[key] = ReadValue(r); }
					return bd;
			}
			throw new InvalidDataException("Unknown type tag " + tag);
		}
	}
}
