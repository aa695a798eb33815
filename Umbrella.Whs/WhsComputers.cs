/*
 * Builds a list of the home server's client computers plus the server itself as ClientEntry
 * values, sorted by name. Client data comes from the Home Server SDK; the server's own entry comes
 * from a DNS lookup of the local machine name. The single instance initialises the SDK object when
 * the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.HomeServer.SDK.Interop.v1;
using System.ServiceProcess;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Umbrella.Whs.Properties;

namespace Umbrella.Whs
{
	public sealed class WhsComputers
	{
		public struct ClientEntry
		{
			public string IP;
			public string Name;
			public bool IsOffline;

			/// <summary>
			/// Gives "Name (IP; offline)" when a name is set, otherwise "IP (offline)"; the offline
			/// parts appear only when IsOffline is true.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				if (!String.IsNullOrEmpty(Name))
				{
					sb.Append(Name);
					sb.Append(" (");
					sb.Append(IP);
					if (IsOffline)
					{
						sb.Append("; offline");
					}
					sb.Append(")");
				}
				else
				{
					sb.Append(IP);
					if (IsOffline)
					{
						sb.Append(" (offline)");
					}
				}
				return sb.ToString();
			}

			/// <summary>
			/// Uses the string as the IP, leaves Name empty, and marks the entry offline unless a
			/// ping answers within 200 ms.
			/// </summary>
			public ClientEntry(string internalClient)
			{
				if (String.IsNullOrEmpty(internalClient)) throw new ArgumentException("null or empty", "internalClient");
				this.IP = internalClient;
				this.Name = string.Empty;
				using (var p = new Ping())
				{
					var r = p.Send(internalClient, 200);
					IsOffline = r.Status != IPStatus.Success;
				}
			}

			public ClientEntry(string ip, string machineName)
			{
				if (String.IsNullOrEmpty(ip)) throw new ArgumentException("null or empty", "ip");
				if (String.IsNullOrEmpty(machineName)) throw new ArgumentException("null or empty", "machineName");
				this.IP = ip;
				this.Name = machineName;
				this.IsOffline = false;
			}

			public ClientEntry(IComputerInfo i)
			{
				if (i == null) throw new ArgumentNullException("i");
				this.IP = i.IPAddress;
				this.Name = i.ComputerName;
				// The SDK reports online status as a number; zero means offline.
				this.IsOffline = i.IsOnline == 0;
			}
		}

		/// <summary>
		/// Returns the bytes of the first address DNS lists, in whatever family it lists first, or
		/// null when there are none.
		/// </summary>
		public static byte[] LookupIpByDns(string name)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("null or empty", "name");
			var he = Dns.GetHostEntry(name);
			if (he.AddressList.Length == 0) return null;
			return he.AddressList[0].GetAddressBytes();
		}

		public static byte[] GetHomeServerIp()
		{
			string machineName = Environment.MachineName;
			IPHostEntry hostInfo = Dns.GetHostEntry(machineName);
			if (hostInfo.AddressList.Length == 0) return null;
			return hostInfo.AddressList[0].GetAddressBytes();
		}

		public IList<ClientEntry> LoadComputers()
		{
			// Clients with no IP address are left out.
			IEnumerable<IComputerInfo> cs = _info.GetClientComputerInfo().Cast<IComputerInfo>().Where(i => !String.IsNullOrEmpty(i.IPAddress));
			List<ClientEntry> listEntries = new List<ClientEntry>();
			foreach (IComputerInfo c in cs)
			{
				listEntries.Add(new ClientEntry(c));
			}
			string machineName = Environment.MachineName;
			IPHostEntry hostInfo = Dns.GetHostEntry(machineName);
			// The server is added under its first DNS address; with no address, its machine name
			// goes into the one-string constructor, which pings it and leaves Name empty.
			if (hostInfo.AddressList.Length > 0)
			{
				string ip = hostInfo.AddressList[0].ToString();
				listEntries.Add(new ClientEntry(ip, machineName));
			}
			else
			{
				listEntries.Add(new ClientEntry(machineName));
			}
			// Entries with an empty Name sort ahead of the named ones.
			listEntries.Sort((a, b) => a.Name.CompareTo(b.Name));
			return listEntries.AsReadOnly();
		}

		private readonly WHSInfo _info;
		private WhsComputers()
		{
			// Init must run before LoadComputers queries client information.
			_info = new WHSInfoClass();
			_info.Init(Constants.ApplicationName);
		}

		private static WhsComputers _instance = new WhsComputers();
		public static WhsComputers Instance { get { return _instance; } }
	}
}
