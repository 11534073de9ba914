// Stand-in for the toolkit's client library, namespace Fenvovo.ClientAce.OpcDaClient: only the types
// and members that the project's files call, working against the in-process server stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Fenvovo.ClientAce.BrowseControls;
using Fenvovo.ClientAce.OpcCmn;

namespace Fenvovo.ClientAce.OpcDaClient
{
	public enum ReturnCode { SUCCEEDED = 0, ITEMERROR = 1, UNSUPPORTEDUPDATERATE = 2, ITEMANDQUALITYERROR = 3 }

	public enum BrowseFilter { ALL = 0, BRANCH = 1, ITEM = 2 }

	public enum UserTokenType { Anonymous, UserName, Certificate, IssuedToken }

	public class UserIdentityToken
	{
		public virtual UserTokenType TokenType { get { return UserTokenType.Anonymous; } }
	}

	public class UserIdentityTokenUserPassword : UserIdentityToken
	{
		public override UserTokenType TokenType { get { return UserTokenType.UserName; } }
		public string UserName = string.Empty;
		public string Password = string.Empty;
	}

	public class UserIdentityTokenCertificate : UserIdentityToken
	{
		public override UserTokenType TokenType { get { return UserTokenType.Certificate; } }
	}

	public class UserIdentityTokenIssuedToken : UserIdentityToken
	{
		public override UserTokenType TokenType { get { return UserTokenType.IssuedToken; } }
	}

	/// <summary>Thrown for a URL that is not an OPC server URL.</summary>
	public class OPCException : Exception
	{
		public OPCException(string message) : base(message) { }
	}

	public class ConnectInfo
	{
		public string LocalId = string.Empty;
		public bool RetryInitialConnection;
		public bool RetryAfterConnectionError;
		public int KeepAliveTime;
		public string SecurityPolicyUri;
		public byte MessageSecurityMode = 1;
		public byte[] ServerCertificate;
		public byte[] ClientCertificate;
		public byte[] ClientPrivateKey;
		public WinStoreLocation CertificateStoreLocation;
		public string CertificateStoreName;
		public UserIdentityToken UserIdentity;

		public ConnectInfo() { }

		public ConnectInfo(string localId, bool retryInitialConnection, bool retryAfterConnectionError, int keepAliveTime)
		{
			LocalId = localId;
			RetryInitialConnection = retryInitialConnection;
			RetryAfterConnectionError = retryAfterConnectionError;
			KeepAliveTime = keepAliveTime;
		}
	}

	public class Result
	{
		public Result(string name) { Name = name; }
		/// <summary>Null for success, else the OPC error name.</summary>
		public string Name { get; private set; }
		public bool Succeeded { get { return Name == null; } }
		public string Description { get { return Name == null ? "S_OK" : Name; } }
		public override string ToString() { return Description; }
		internal static readonly Result OK = new Result(null);
	}

	public class QualityID
	{
		public QualityID(bool isGood) { IsGood = isGood; }
		public bool IsGood { get; private set; }
		public override string ToString() { return IsGood ? "OPC_QUALITY_GOOD" : "OPC_QUALITY_BAD"; }
	}

	public class ItemIdentifier
	{
		public ItemIdentifier() { }
		public ItemIdentifier(string itemName, string itemPath) { ItemName = itemName; ItemPath = itemPath; }
		public string ItemName { get; set; }
		public string ItemPath { get; set; }
		public object ClientHandle { get; set; }
		public Type DataType { get; set; }
		public Result ResultID { get; set; } = Result.OK;
	}

	public class ItemValue
	{
		public object Value { get; set; }
		public QualityID Quality { get; set; } = new QualityID(true);
		public DateTime TimeStamp { get; set; }
	}

	public class ItemValueCallback : ItemValue
	{
		public object ClientHandle { get; set; }
		public Result ResultID { get; set; }
	}

	public class ItemProperty
	{
		public int PropertyID { get; set; }
		public object Value { get; set; }
	}

	public class ItemProperties
	{
		public ItemProperty[] RequestedItemProperties { get; set; }
		public Result ResultID { get; set; }
	}

	public class BrowseElement
	{
		public string Name { get; set; }
		public string ItemName { get; set; }
		public string ItemPath { get; set; }
		public bool HasChildren { get; set; }
		public bool IsItem { get; set; }
	}

	/// <summary>The client's connection to one server, with its subscriptions.</summary>
	public class DaServerMgt
	{
		public delegate void DataChangedEventHandler(int clientSubscription, bool allQualitiesGood, bool noErrors, ItemValueCallback[] itemValues);
		public event DataChangedEventHandler DataChanged;

		class Subscription
		{
			public int ClientHandle;
			public bool Active;
			public int Rate;
			public Timer Timer;
			public bool Busy;
			public readonly List<ItemIdentifier> Items = new List<ItemIdentifier>();
			public readonly Dictionary<ItemIdentifier, ItemValueCallback> Sent = new Dictionary<ItemIdentifier, ItemValueCallback>();
		}

		OpcServerStandIn m_Server;
		string m_Error = "Not connected.";
		int m_NextSubscription = 1;
		readonly Dictionary<int, Subscription> m_Subscriptions = new Dictionary<int, Subscription>();

		public bool IsConnected { get { return m_Server != null; } }

		internal int ActiveItemCount
		{
			get { lock (m_Subscriptions) return m_Subscriptions.Values.Where(s => s.Active).Sum(s => s.Items.Count); }
		}

		public void Connect(string url, int clientHandle, ref ConnectInfo connectInfo, out bool connectFailed)
		{
			connectFailed = false;
			if (IsConnected)
				return;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "opcda" && uri.Scheme != "opc.tcp"))
				throw new OPCException("Not an OPC server url: " + url);
			string error = null;
			OpcServerStandIn server = OpcServerStandIn.Instance;
			string progId = uri.AbsolutePath.Trim('/').Split('/')[0];
			if (!OpcServerStandIn.IsThisMachine(uri.Host))
				error = "The server " + uri.Host + " cannot be reached.";
			else if (uri.Scheme == "opcda" && !server.KnowsProgId(Uri.UnescapeDataString(progId)))
				error = "The OPC server " + progId + " is not registered on " + uri.Host + ".";
			else if (uri.Scheme == "opc.tcp")
				error = CheckUaSession(server, connectInfo);
			if (error != null)
			{
				m_Error = error;
				Trace.WriteLine("DaServerMgt::Connect " + url + ": " + error);
				// With RetryInitialConnection the failure is reported through connectFailed instead of an exception.
				if (connectInfo != null && connectInfo.RetryInitialConnection)
				{
					connectFailed = true;
					return;
				}
				throw new Exception(error);
			}
			lock (server.SyncRoot)
				server.Clients.Add(this);
			m_Server = server;
		}

		static string CheckUaSession(OpcServerStandIn server, ConnectInfo info)
		{
			string policy = info == null ? null : info.SecurityPolicyUri;
			if (!string.IsNullOrEmpty(policy) && !policy.EndsWith("#None"))
			{
				if (info.ClientCertificate == null || info.ClientCertificate.Length == 0)
					return "BadSecurityChecksFailed: the server requires a client certificate.";
				if (info.ServerCertificate != null && info.ServerCertificate.Length > 0 && !info.ServerCertificate.SequenceEqual(OpcServerEnum.ServerCertificate))
					return "BadCertificateInvalid: the server certificate does not match.";
			}
			UserIdentityTokenUserPassword user = info == null ? null : info.UserIdentity as UserIdentityTokenUserPassword;
			if (user != null && (server.UserName == null || user.UserName != server.UserName || user.Password != server.Password))
				return "BadUserAccessDenied: user name or password is not accepted.";
			return null;
		}

		public void Disconnect()
		{
			OpcServerStandIn server = m_Server;
			if (server == null)
				return;
			lock (m_Subscriptions)
			{
				foreach (Subscription s in m_Subscriptions.Values)
					s.Timer.Dispose();
				m_Subscriptions.Clear();
			}
			lock (server.SyncRoot)
				server.Clients.Remove(this);
			m_Server = null;
			m_Error = "Not connected.";
		}

		/// <summary>Throws, with the reason, when this client is not connected.</summary>
		void CheckConnected()
		{
			if (m_Server == null)
				throw new InvalidOperationException(m_Error);
		}

		OpcServerStandIn Server
		{
			get
			{
				OpcServerStandIn server = m_Server;
				if (server == null)
					throw new InvalidOperationException(m_Error);
				return server;
			}
		}

		Subscription GetSubscription(int serverSubscription)
		{
			Subscription s;
			if (!m_Subscriptions.TryGetValue(serverSubscription, out s))
				throw new ArgumentException("Unknown subscription " + serverSubscription + ".");
			return s;
		}

		/// <summary>Sets each item's result: unknown, not readable or not convertible items fail.</summary>
		ReturnCode CheckItems(OpcServerStandIn server, ItemIdentifier[] items, bool forRead)
		{
			ReturnCode code = ReturnCode.SUCCEEDED;
			lock (server.SyncRoot)
			{
				server.Refresh();
				foreach (ItemIdentifier item in items)
				{
					Tag tag = server.Find(item.ItemName);
					string error = null;
					if (tag == null)
						error = "OPC_E_UNKNOWNITEMID";
					else if (forRead && !tag.Readable)
						error = "OPC_E_BADRIGHTS";
					item.ResultID = error == null ? Result.OK : new Result(error);
					if (error != null)
						code = ReturnCode.ITEMERROR;
				}
			}
			return code;
		}

		public ReturnCode Subscribe(int clientSubscription, bool active, int updateRate, out int revisedUpdateRate, float deadband, ref ItemIdentifier[] itemIdentifiers, out int serverSubscription)
		{
			OpcServerStandIn server = Server;
			revisedUpdateRate = Math.Max(updateRate, 50);
			Subscription s = new Subscription { ClientHandle = clientSubscription, Rate = revisedUpdateRate };
			ReturnCode code = CheckItems(server, itemIdentifiers, true);
			s.Items.AddRange(itemIdentifiers.Where(i => i.ResultID.Succeeded));
			lock (m_Subscriptions)
			{
				serverSubscription = m_NextSubscription++;
				m_Subscriptions.Add(serverSubscription, s);
				s.Timer = new Timer(Scan, s, Timeout.Infinite, Timeout.Infinite);
			}
			SetActive(s, active);
			return code;
		}

		void SetActive(Subscription s, bool active)
		{
			lock (m_Subscriptions)
			{
				if (active && !s.Active)
					s.Sent.Clear(); // the first delivery after activation holds every item
				s.Active = active;
				// The first delivery comes after the first scan period, as from a server that scans its devices first.
				s.Timer.Change(active ? s.Rate : Timeout.Infinite, active ? s.Rate : Timeout.Infinite);
			}
		}

		public ReturnCode SubscriptionModify(int serverSubscription, bool active)
		{
			Subscription s = GetSubscription(serverSubscription);
			CheckConnected();
			SetActive(s, active);
			return ReturnCode.SUCCEEDED;
		}

		public ReturnCode SubscriptionAddItems(int serverSubscription, ref ItemIdentifier[] itemIdentifiers)
		{
			Subscription s = GetSubscription(serverSubscription);
			ReturnCode code = CheckItems(Server, itemIdentifiers, true);
			lock (m_Subscriptions)
				foreach (ItemIdentifier item in itemIdentifiers.Where(i => i.ResultID.Succeeded))
					if (!s.Items.Contains(item))
						s.Items.Add(item);
			return code;
		}

		public ReturnCode SubscriptionRemoveItems(int serverSubscription, ref ItemIdentifier[] itemIdentifiers)
		{
			Subscription s = GetSubscription(serverSubscription);
			CheckConnected();
			ReturnCode code = ReturnCode.SUCCEEDED;
			lock (m_Subscriptions)
				foreach (ItemIdentifier item in itemIdentifiers)
				{
					ItemIdentifier found = s.Items.FirstOrDefault(i => i == item || string.Equals(i.ItemName, item.ItemName, StringComparison.OrdinalIgnoreCase));
					item.ResultID = found == null ? new Result("OPC_E_INVALIDHANDLE") : Result.OK;
					if (found == null)
						code = ReturnCode.ITEMERROR;
					else
					{
						s.Items.Remove(found);
						s.Sent.Remove(found);
					}
				}
			return code;
		}

		public void SubscriptionCancel(int serverSubscription)
		{
			CheckConnected();
			lock (m_Subscriptions)
			{
				GetSubscription(serverSubscription).Timer.Dispose();
				m_Subscriptions.Remove(serverSubscription);
			}
		}

		/// <summary>Delivers the items whose value or quality changed since the last delivery.</summary>
		void Scan(object state)
		{
			Subscription s = (Subscription)state;
			OpcServerStandIn server = m_Server;
			List<ItemValueCallback> changed = new List<ItemValueCallback>();
			if (server == null)
				return;
			// Locks are always taken server first, then subscriptions (ActiveItemCount runs under the server's lock).
			lock (server.SyncRoot)
			{
				lock (m_Subscriptions)
				{
					if (s.Busy || !s.Active || !m_Subscriptions.ContainsValue(s))
						return;
					s.Busy = true;
					server.Refresh();
					foreach (ItemIdentifier item in s.Items)
					{
						Tag tag = server.Find(item.ItemName);
						ItemValueCallback value = new ItemValueCallback { ClientHandle = item.ClientHandle, ResultID = Result.OK };
						if (tag == null)
							value.ResultID = new Result("OPC_E_UNKNOWNITEMID");
						else
						{
							value.Quality = new QualityID(!tag.BadQuality);
							value.TimeStamp = tag.TimeStamp;
							try { value.Value = OpcServerStandIn.ConvertValue(tag.Value, item.DataType); }
							catch (Exception) { value.ResultID = new Result("OPC_E_BADTYPE"); }
						}
						ItemValueCallback last;
						if (s.Sent.TryGetValue(item, out last) && last.ResultID.Name == value.ResultID.Name
							&& last.Quality.IsGood == value.Quality.IsGood && OpcServerStandIn.ValueEquals(last.Value, value.Value))
							continue;
						s.Sent[item] = value;
						changed.Add(value);
						if (tag != null)
							server.CountRead(tag.ItemId, value.ResultID.Succeeded, tag.Value);
					}
				}
			}
			try
			{
				DataChangedEventHandler handler = DataChanged;
				if (changed.Count > 0 && handler != null)
					handler(s.ClientHandle, changed.All(v => v.Quality.IsGood), changed.All(v => v.ResultID.Succeeded), changed.ToArray());
			}
			catch (Exception ex)
			{
				Trace.WriteLine("DaServerMgt::DataChanged handler failed: " + ex.Message);
			}
			finally
			{
				lock (m_Subscriptions)
					s.Busy = false;
			}
		}

		public ReturnCode Write(ref ItemIdentifier[] itemIdentifiers, ItemValue[] itemValues)
		{
			OpcServerStandIn server = Server;
			ReturnCode code = ReturnCode.SUCCEEDED;
			lock (server.SyncRoot)
			{
				server.Refresh();
				for (int i = 0; i < itemIdentifiers.Length; i++)
				{
					string error = server.Write(itemIdentifiers[i].ItemName, itemValues[i].Value);
					itemIdentifiers[i].ResultID = error == null ? Result.OK : new Result(error);
					if (error != null)
						code = ReturnCode.ITEMERROR;
				}
			}
			return code;
		}

		/// <summary>Property 1 is the item's data type, 5 its access rights.</summary>
		public ReturnCode GetProperties(ref ItemIdentifier[] itemIdentifiers, ref int[] propertyIDs, bool returnAllProperties, bool returnPropertyValues, out ItemProperties[] itemProperties)
		{
			OpcServerStandIn server = Server;
			ReturnCode code = CheckItems(server, itemIdentifiers, false);
			int[] ids = returnAllProperties || propertyIDs == null ? new[] { 1, 5 } : propertyIDs;
			itemProperties = new ItemProperties[itemIdentifiers.Length];
			lock (server.SyncRoot)
				for (int i = 0; i < itemIdentifiers.Length; i++)
				{
					Tag tag = server.Find(itemIdentifiers[i].ItemName);
					itemProperties[i] = new ItemProperties
					{
						ResultID = itemIdentifiers[i].ResultID,
						RequestedItemProperties = tag == null ? new ItemProperty[0] : ids.Select(id => new ItemProperty
						{
							PropertyID = id,
							Value = id == 1 ? (object)tag.Type : id == 5 ? (object)(tag.Readable && tag.Writable ? AccessRights.ReadWritable : tag.Writable ? AccessRights.WriteOnly : AccessRights.ReadOnly) : null
						}).ToArray()
					};
				}
			return code;
		}

		public ReturnCode Browse(string itemName, string itemPath, ref string continuationPoint, int maxElementsReturned, BrowseFilter browseFilter, int[] propertyIDs, bool returnAllProperties, bool returnPropertyValues, out BrowseElement[] browseElements, out bool moreElements)
		{
			OpcServerStandIn server = Server;
			List<BrowseElement> elements = new List<BrowseElement>();
			lock (server.SyncRoot)
			{
				server.Refresh();
				string prefix = string.IsNullOrEmpty(itemName) ? "" : itemName + ".";
				foreach (KeyValuePair<string, bool> child in server.Children(itemName))
					if (browseFilter == BrowseFilter.ALL || (browseFilter == BrowseFilter.ITEM) == child.Value)
						elements.Add(new BrowseElement { Name = child.Key, ItemName = prefix + child.Key, ItemPath = itemPath, IsItem = child.Value, HasChildren = !child.Value });
			}
			browseElements = elements.ToArray();
			continuationPoint = string.Empty;
			moreElements = false;
			return ReturnCode.SUCCEEDED;
		}
	}
}
