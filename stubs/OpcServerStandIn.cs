// Stand-in for the OPC device server (DA as opcda://HOST/PROGID/{CLSID}, UA as opc.tcp://HOST[:PORT]/...).
// A plain in-process server shared by every DaServerMgt of the process. Its tags come from the
// address-space text file named by the FENVOVO_ADDRESS_SPACE environment variable (default: the
// AddressSpace.txt beside this assembly). Only this machine's names reach it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Fenvovo.ClientAce.OpcDaClient
{
	internal class Tag
	{
		public string ItemId;
		public Type Type;
		public bool Readable;
		public bool Writable;
		public bool BadQuality;
		public object Value;
		public DateTime TimeStamp = DateTime.Now;
	}

	internal class OpcServerStandIn
	{
		public const string SettingName = "FENVOVO_ADDRESS_SPACE";
		static OpcServerStandIn s_Instance;
		static readonly object s_Lock = new object();

		public readonly object SyncRoot = new object();
		readonly Dictionary<string, Tag> m_Tags = new Dictionary<string, Tag>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> m_ProgIds = new List<string>();
		readonly string m_File;
		DateTime m_FileTime;
		public string UserName, Password;
		public readonly List<DaServerMgt> Clients = new List<DaServerMgt>();
		public byte[] Certificate;

		public static OpcServerStandIn Instance
		{
			get
			{
				lock (s_Lock)
				{
					string file = Environment.GetEnvironmentVariable(SettingName);
					if (string.IsNullOrEmpty(file))
						file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddressSpace.txt");
					file = Path.GetFullPath(file);
					// A new setting starts a new server, as if another server had been started.
					if (s_Instance == null || s_Instance.m_File != file)
						s_Instance = new OpcServerStandIn(file);
					return s_Instance;
				}
			}
		}

		OpcServerStandIn(string file)
		{
			m_File = file;
			Load();
		}

		public static bool IsThisMachine(string host)
		{
			host = host.Trim('[', ']');
			return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) || host == "127.0.0.1" || host == "::1"
				|| string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(host, System.Net.Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
		}

		public bool KnowsProgId(string progId)
		{
			return m_ProgIds.Any(p => string.Equals(p, progId, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Reads the address-space file again when it has changed since the last read.</summary>
		public void Refresh()
		{
			if (File.Exists(m_File) && File.GetLastWriteTimeUtc(m_File) != m_FileTime)
				Load();
		}

		void Load()
		{
			if (!File.Exists(m_File))
				throw new FileNotFoundException("OPC server stand-in: address space file not found (setting " + SettingName + ")", m_File);
			m_FileTime = File.GetLastWriteTimeUtc(m_File);
			m_ProgIds.Clear();
			foreach (string raw in File.ReadAllLines(m_File))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split(new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
				if (parts[0] == "@server" && parts.Length > 1)
					m_ProgIds.Add(parts[1]);
				else if (parts[0] == "@user" && parts.Length > 2)
				{
					UserName = parts[1];
					Password = parts[2].Split(' ')[0];
				}
				else if (parts.Length >= 3)
				{
					Type type = ParseType(parts[1]);
					string access = parts[2].ToLowerInvariant();
					string text = parts.Length > 3 ? parts[3] : string.Empty;
					object value = ConvertValue(type.IsArray ? (object)text.Split(';') : text, type);
					Tag tag;
					if (!m_Tags.TryGetValue(parts[0], out tag))
						m_Tags[parts[0]] = tag = new Tag { ItemId = parts[0] };
					if (tag.Value == null || !ValueEquals(tag.Value, value) || tag.Type != type || tag.BadQuality != access.EndsWith("/bad"))
						tag.TimeStamp = DateTime.Now;
					tag.Type = type;
					tag.Readable = access.StartsWith("r");
					tag.Writable = access.Contains("w");
					tag.BadQuality = access.EndsWith("/bad");
					tag.Value = value;
				}
			}
		}

		static Type ParseType(string name)
		{
			bool array = name.EndsWith("[]");
			string element = array ? name.Substring(0, name.Length - 2) : name;
			Type type;
			switch (element.ToLowerInvariant())
			{
				case "bool": type = typeof(bool); break;
				case "byte": type = typeof(byte); break;
				case "short": type = typeof(short); break;
				case "int": type = typeof(int); break;
				case "long": type = typeof(long); break;
				case "float": type = typeof(float); break;
				case "double": type = typeof(double); break;
				case "datetime": type = typeof(DateTime); break;
				case "string": type = typeof(string); break;
				default: throw new FormatException("Unknown type in address space: " + name);
			}
			return array ? type.MakeArrayType() : type;
		}

		/// <summary>Converts a value to the wanted type the way the server coerces variants; throws when it cannot.</summary>
		public static object ConvertValue(object value, Type type)
		{
			if (type == null || value == null || value.GetType() == type)
				return value;
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array source = value as Array;
				if (source == null)
					throw new InvalidCastException(value.GetType().Name + " cannot be converted to " + type.Name);
				Array result = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
					result.SetValue(ConvertValue(source.GetValue(i), element), i);
				return result;
			}
			if (value is Array)
				throw new InvalidCastException("An array cannot be converted to " + type.Name);
			if (type == typeof(bool) && value is string)
			{
				string s = ((string)value).Trim();
				if (s == "1") return true;
				if (s == "0") return false;
				return bool.Parse(s);
			}
			if (type == typeof(DateTime) && value is string)
				return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
			if (type == typeof(string) && value is DateTime)
				return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
			if (type == typeof(object))
				return value;
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public static bool ValueEquals(object a, object b)
		{
			if (a is Array && b is Array)
				return ((Array)a).Cast<object>().SequenceEqual(((Array)b).Cast<object>());
			return Equals(a, b);
		}

		/// <summary>The tag of an item id, the server's computed _System items included; null for an unknown id.</summary>
		public Tag Find(string itemId)
		{
			if (itemId == null)
				return null;
			Tag tag;
			if (m_Tags.TryGetValue(itemId, out tag))
				return tag;
			object value;
			switch (itemId)
			{
				case "_System._ClientCount": value = Clients.Count; break;
				case "_System._TotalTagCount": value = m_Tags.Count; break;
				case "_System._ActiveTagCount": value = Clients.Sum(c => c.ActiveItemCount); break;
				case "_System._FullProjectName": value = m_File; break;
				case "_System._Date": value = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture); break;
				case "_System._Time": value = DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture); break;
				default: return null;
			}
			return new Tag { ItemId = itemId, Type = value.GetType(), Readable = true, Value = value };
		}

		/// <summary>Writes one value; returns null or the OPC error name.</summary>
		public string Write(string itemId, object value)
		{
			Tag tag = m_Tags.ContainsKey(itemId ?? "") ? m_Tags[itemId] : null;
			string channel = itemId != null && itemId.Contains(".") ? itemId.Substring(0, itemId.IndexOf('.')) : "";
			string error = null;
			if (tag == null)
				error = Find(itemId) == null ? "OPC_E_UNKNOWNITEMID" : "OPC_E_BADRIGHTS";
			else if (!tag.Writable)
				error = "OPC_E_BADRIGHTS";
			else
			{
				try
				{
					object converted = ConvertValue(value, tag.Type);
					if (!ValueEquals(converted, tag.Value))
						tag.TimeStamp = DateTime.Now;
					tag.Value = converted;
				}
				catch (Exception)
				{
					error = "OPC_E_BADTYPE";
				}
			}
			Count(channel, error == null ? "._Statistics._SuccessfulWrites" : "._Statistics._FailedWrites", 1);
			Count(channel, "._Statistics._RxBytes", Convert.ToString(value, CultureInfo.InvariantCulture).Length + itemId.Length);
			if (error == null && itemId.EndsWith("._Statistics._Reset", StringComparison.OrdinalIgnoreCase) && true.Equals(tag.Value))
				foreach (Tag counter in m_Tags.Values.Where(t => t.ItemId.StartsWith(channel + "._Statistics.") && t.Type == typeof(int)))
				{
					counter.Value = 0;
					counter.TimeStamp = DateTime.Now;
				}
			return error;
		}

		/// <summary>Counts a read of an item in its channel's statistics.</summary>
		public void CountRead(string itemId, bool succeeded, object value)
		{
			if (!itemId.Contains(".") || itemId.Contains("._Statistics."))
				return;
			string channel = itemId.Substring(0, itemId.IndexOf('.'));
			Count(channel, succeeded ? "._Statistics._SuccessfulReads" : "._Statistics._FailedReads", 1);
			Count(channel, "._Statistics._TxBytes", Convert.ToString(value, CultureInfo.InvariantCulture).Length);
		}

		void Count(string channel, string counter, int amount)
		{
			Tag diagnostics, tag;
			// Counters run only while the channel's diagnostics are enabled.
			if (m_Tags.TryGetValue(channel + "._System._EnableDiagnostics", out diagnostics) && true.Equals(diagnostics.Value)
				&& m_Tags.TryGetValue(channel + counter, out tag) && tag.Value is int)
			{
				tag.Value = (int)tag.Value + amount;
				tag.TimeStamp = DateTime.Now;
			}
		}

		/// <summary>The names directly below a branch ("" for the root), each with whether it is an item.</summary>
		public List<KeyValuePair<string, bool>> Children(string branch)
		{
			string prefix = string.IsNullOrEmpty(branch) ? "" : branch + ".";
			var result = new List<KeyValuePair<string, bool>>();
			IEnumerable<string> ids = m_Tags.Keys;
			if (prefix.Length == 0)
				ids = ids.Concat(new[] { "_System._ClientCount", "_System._TotalTagCount", "_System._ActiveTagCount", "_System._FullProjectName", "_System._Date", "_System._Time" });
			foreach (string id in ids)
			{
				if (!id.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || id.Length == prefix.Length)
					continue;
				string rest = id.Substring(prefix.Length);
				int dot = rest.IndexOf('.');
				string name = dot < 0 ? rest : rest.Substring(0, dot);
				if (!result.Any(r => r.Key == name && r.Value == (dot < 0)))
					result.Add(new KeyValuePair<string, bool>(name, dot < 0));
			}
			return result;
		}
	}
}
