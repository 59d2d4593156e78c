/*
 * Lazy singleton that loads the StaticDb text resource on first Instance access. It then serves
 * vehicle and bullet rows keyed by id, and level rows in file order. Load splits the text into
 * lines and whitespace-separated tokens. Fill sets each name=value token on the same-named public
 * field by reflection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace StaticData
{
	//tables from Resources "StaticDb": one record a line, "table field=value ..."
	public class StaticDb
	{
		private static StaticDb s_instance;
		public static StaticDb Instance
		{
			get
			{
				// s_instance is set before Load, so if loading throws, later calls return the
				// partly filled tables.
				if(s_instance == null)
				{
					s_instance = new StaticDb();
					s_instance.Load(Resources.Load<TextAsset>("StaticDb").text);
				}
				return s_instance;
			}
		}

		public Dictionary<int, vehicle> vehicle = new Dictionary<int, vehicle>();
		public Dictionary<int, bullet> bullet = new Dictionary<int, bullet>();
		public List<level> level = new List<level>();	//ascending xp, as in the file

		private void Load(string strText)
		{
			foreach(string strLine in strText.Split('\n'))
			{
				// Trim also drops a carriage return left by CRLF line ends. Blank lines and lines
				// starting with # are skipped, and unknown table names are ignored.
				string[] arParts = strLine.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if(arParts.Length == 0 || arParts[0].StartsWith("#"))
					continue;

				if(arParts[0] == "vehicle")
				{
					StaticData.vehicle v = new StaticData.vehicle();
					Fill(v, arParts);
					// A row without an id throws on .Value; a repeated id replaces the earlier
					// row.
					this.vehicle[v.id.Value] = v;
				}
				else if(arParts[0] == "bullet")
				{
					StaticData.bullet b = new StaticData.bullet();
					Fill(b, arParts);
					this.bullet[b.id.Value] = b;
				}
				else if(arParts[0] == "level")
				{
					StaticData.level l = new StaticData.level();
					Fill(l, arParts);
					// Levels have no key, so every row is kept, in file order.
					this.level.Add(l);
				}
			}
		}

		private static void Fill(object record, string[] arParts)
		{
			// Token 0 is the table name. A token without '=' or naming no public field is skipped.
			// The text after the first '=' is converted to the field's type, with int? unwrapped
			// to int, in invariant culture. For example, speed=2.5 sets a bullet's speed to 2.5 on
			// any locale. Values cannot contain spaces, since spaces split the tokens.
			for(int i = 1; i < arParts.Length; ++i)
			{
				int iEq = arParts[i].IndexOf('=');
				if(iEq < 0)
					continue;

				FieldInfo field = record.GetType().GetField(arParts[i].Substring(0, iEq));
				if(field == null)
					continue;

				System.Type type = System.Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
				field.SetValue(record, System.Convert.ChangeType(arParts[i].Substring(iEq + 1), type, CultureInfo.InvariantCulture));
			}
		}
	}
}
