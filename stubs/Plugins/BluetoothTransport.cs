// Stands in for the phone's Bluetooth (the native plugin under SessionController): advertising,
// discovery, connection requests and the session's byte frames go over TCP on 127.0.0.1 instead,
// so that two Players on one machine meet as host and runner. A host listens on the first free
// port from basePort; a runner asks every port from basePort to basePort + portCount - 1 once a
// second for the host there. Both ports come from the BLUETOOTH_PORT and BLUETOOTH_PORTS
// environment variables, or are set before the session starts. Events are queued by the socket
// threads and taken on the main thread with Poll. Two phones run their frames at the same pace,
// but a Player runs frames only when it is told: while connected, each frame of this device begins
// once every connected device has begun as many frames since the connection (Step), and a device
// that another has gone ahead of is Behind, so that its Player runs those frames too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class BluetoothTransport
{
	public static int basePort = int.Parse(Environment.GetEnvironmentVariable("BLUETOOTH_PORT") ?? "47470");
	public static int portCount = int.Parse(Environment.GetEnvironmentVariable("BLUETOOTH_PORTS") ?? "4");

	/// <summary>This device's address, the peer ID that the other devices know it by.</summary>
	public readonly string address = BitConverter.ToString(Guid.NewGuid().ToByteArray(), 0, 6).Replace('-', ':');

	public enum EventType { Advertised, AdvertiseFailed, PeerFound, PeerLost, ConnectRequest, Connected, Denied, Received, Disconnected }

	public struct Event
	{
		public EventType type;
		public string peerID;
		public string name;
		public byte[] data;
	}

	// Each TCP frame: int32 length, one Kind byte, then the body.
	enum Kind : byte { Inquiry, Join, Info, Accept, Deny, Data, Frame }

	class Link
	{
		public TcpClient client;
		public string name;
		public int frames, heard;	// this device's frames since the connection, and the other device's
	}

	readonly Queue<Event> events = new Queue<Event>();
	readonly Dictionary<string, Link> peers = new Dictionary<string, Link>();
	readonly Dictionary<string, Link> pending = new Dictionary<string, Link>();
	Dictionary<string, int> hosts = new Dictionary<string, int>();
	TcpListener listener;
	string name;
	volatile bool available;
	volatile bool closed;

	/// <summary>Host: starts listening and answers with Advertised, or AdvertiseFailed when no port is free.</summary>
	public void Advertise(string name)
	{
		this.name = name;
		for (int port = basePort; port < basePort + portCount && listener == null; port++) {
			try {
				listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
			} catch (SocketException) {
				listener = null;
			}
		}
		available = listener != null;
		Post(available ? EventType.Advertised : EventType.AdvertiseFailed, address, name, null);
		if (available) Run(AcceptLoop);
	}

	/// <summary>Runner: looks for hosts until closed, posting PeerFound and PeerLost.</summary>
	public void Discover(string name)
	{
		this.name = name;
		available = true;
		Run(DiscoverLoop);
	}

	/// <summary>Host: whether inquiries and joins are answered. Runner: whether discovery goes on.</summary>
	public void SetAvailable(bool available)
	{
		this.available = available;
	}

	/// <summary>Runner: asks a found host to join; Connected or Denied follows.</summary>
	public void Connect(string peerID)
	{
		int port;
		lock (events) {
			if (!hosts.TryGetValue(peerID, out port)) port = -1;
		}
		available = false;
		Run(() => {
			var client = new TcpClient();
			try {
				client.Connect(IPAddress.Loopback, port);
				WriteFrame(client, Kind.Join, Card(address, name));
				byte[] body;
				if (ReadFrame(new BinaryReader(client.GetStream()), out body) == Kind.Accept) {
					string hostID, hostName;
					ReadCard(body, out hostID, out hostName);
					Open(hostID, hostName, client);
					return;
				}
			} catch (Exception) {
			}
			client.Close();
			Post(EventType.Denied, peerID, null, null);
		});
	}

	/// <summary>Host: takes a runner that asked to join.</summary>
	public void Accept(string peerID)
	{
		Link link = Take(peerID);
		if (link == null) return;
		try {
			WriteFrame(link.client, Kind.Accept, Card(address, name));
			Open(peerID, link.name, link.client);
		} catch (Exception) {
			link.client.Close();
		}
	}

	/// <summary>Host: turns a runner that asked to join away.</summary>
	public void Deny(string peerID)
	{
		Link link = Take(peerID);
		if (link == null) return;
		try {
			WriteFrame(link.client, Kind.Deny, new byte[0]);
		} catch (Exception) {
		}
		link.client.Close();
	}

	/// <summary>Sends one frame to every connected peer: a host's runners, or a runner's host.</summary>
	public void Send(byte[] frame)
	{
		List<Link> links;
		lock (events) links = new List<Link>(peers.Values);
		foreach (var link in links) {
			try {
				WriteFrame(link.client, Kind.Data, frame);
			} catch (Exception) {
				// The reading thread reports the loss.
			}
		}
	}

	/// <summary>Stops everything; nothing is posted afterwards.</summary>
	public void Close()
	{
		closed = true;
		available = false;
		UnityEngine.EngineHost.FrameBegins -= Step;
		if (listener != null) listener.Stop();
		lock (events) {
			foreach (var link in peers.Values) link.client.Close();
			foreach (var link in pending.Values) link.client.Close();
			peers.Clear();
			pending.Clear();
			events.Clear();
			UnityEngine.EngineHost.Behind.Reset();
		}
	}

	public bool Poll(out Event e)
	{
		lock (events) {
			bool any = events.Count > 0;
			e = any ? events.Dequeue() : default(Event);
			return any;
		}
	}

	void Post(EventType type, string peerID, string name, byte[] data)
	{
		lock (events) {
			if (!closed) events.Enqueue(new Event { type = type, peerID = peerID, name = name, data = data });
		}
	}

	static void Run(ThreadStart work)
	{
		new Thread(work) { IsBackground = true }.Start();
	}

	Link Take(string peerID)
	{
		Link link;
		lock (events) {
			if (pending.TryGetValue(peerID, out link)) pending.Remove(peerID);
		}
		return link;
	}

	void AcceptLoop()
	{
		try {
			while (!closed) {
				TcpClient client = listener.AcceptTcpClient();
				Run(() => Greet(client));
			}
		} catch (Exception) {
			// The listener was stopped.
		}
	}

	/// <summary>Host: a runner's inquiry gets this host's card; a join waits for Accept or Deny.</summary>
	void Greet(TcpClient client)
	{
		try {
			byte[] body;
			Kind kind = ReadFrame(new BinaryReader(client.GetStream()), out body);
			string peerID, peerName;
			ReadCard(body, out peerID, out peerName);
			if (available && kind == Kind.Join) {
				lock (events) pending[peerID] = new Link { client = client, name = peerName };
				Post(EventType.ConnectRequest, peerID, peerName, null);
				return;
			}
			if (available && kind == Kind.Inquiry) WriteFrame(client, Kind.Info, Card(address, name));
		} catch (Exception) {
		}
		client.Close();
	}

	void DiscoverLoop()
	{
		while (!closed) {
			var found = new Dictionary<string, int>();
			for (int port = basePort; available && port < basePort + portCount; port++) {
				try {
					using (var client = new TcpClient()) {
						if (!client.ConnectAsync(IPAddress.Loopback, port).Wait(200)) continue;
						client.ReceiveTimeout = 1000;
						WriteFrame(client, Kind.Inquiry, Card(address, name));
						byte[] body;
						if (ReadFrame(new BinaryReader(client.GetStream()), out body) != Kind.Info) continue;
						string hostID, hostName;
						ReadCard(body, out hostID, out hostName);
						found[hostID] = port;
						bool added;
						// known before it is reported, so that a Connect right after finds its port
						lock (events) {
							added = !hosts.ContainsKey(hostID);
							hosts[hostID] = port;
						}
						if (added) Post(EventType.PeerFound, hostID, hostName, null);
					}
				} catch (Exception) {
					// No host on this port.
				}
			}
			if (!available) {
				Thread.Sleep(200);
				continue;
			}
			foreach (var hostID in hosts.Keys) {
				if (!found.ContainsKey(hostID)) Post(EventType.PeerLost, hostID, null, null);
			}
			lock (events) hosts = found;
			Thread.Sleep(1000);
		}
	}

	void Open(string peerID, string peerName, TcpClient client)
	{
		var link = new Link { client = client, name = peerName };
		client.NoDelay = true;
		lock (events) peers[peerID] = link;
		UnityEngine.EngineHost.FrameBegins -= Step;
		UnityEngine.EngineHost.FrameBegins += Step;
		Post(EventType.Connected, peerID, peerName, null);
		Run(() => {
			try {
				var reader = new BinaryReader(client.GetStream());
				while (true) {
					byte[] body;
					Kind kind = ReadFrame(reader, out body);
					if (kind == Kind.Data) Post(EventType.Received, peerID, null, body);
					if (kind == Kind.Frame) lock (events) {
						if (++link.heard > link.frames) UnityEngine.EngineHost.Behind.Set();
						Monitor.PulseAll(events);
					}
				}
			} catch (Exception) {
				client.Close();
				lock (events) { peers.Remove(peerID); Monitor.PulseAll(events); }
				Post(EventType.Disconnected, peerID, null, null);
			}
		});
	}

	/// <summary>As a frame begins: tells every connected device, then waits until each has begun as many frames, or is gone;
	/// this device is no longer Behind once it has begun as many as each.</summary>
	void Step()
	{
		List<Link> links;
		lock (events) {
			links = new List<Link>(peers.Values);
			foreach (var link in links) link.frames++;
		}
		foreach (var link in links) {
			try {
				WriteFrame(link.client, Kind.Frame, new byte[0]);
			} catch (Exception) {
				// The reading thread reports the loss.
			}
		}
		lock (events) {
			while (links.Exists(l => l.heard < l.frames && peers.ContainsValue(l))) Monitor.Wait(events);
			if (!links.Exists(l => l.heard > l.frames)) UnityEngine.EngineHost.Behind.Reset();
		}
	}

	static void WriteFrame(TcpClient client, Kind kind, byte[] body)
	{
		var frame = new byte[body.Length + 5];
		BitConverter.GetBytes(body.Length + 1).CopyTo(frame, 0);
		frame[4] = (byte)kind;
		body.CopyTo(frame, 5);
		NetworkStream stream = client.GetStream();
		lock (stream) stream.Write(frame, 0, frame.Length);
	}

	static Kind ReadFrame(BinaryReader reader, out byte[] body)
	{
		int length = reader.ReadInt32();
		var kind = (Kind)reader.ReadByte();
		body = reader.ReadBytes(length - 1);
		if (body.Length < length - 1) throw new EndOfStreamException();
		return kind;
	}

	static byte[] Card(string peerID, string name)
	{
		var stream = new MemoryStream();
		using (var writer = new BinaryWriter(stream)) {
			writer.Write(peerID);
			writer.Write(name);
		}
		return stream.ToArray();
	}

	static void ReadCard(byte[] body, out string peerID, out string name)
	{
		using (var reader = new BinaryReader(new MemoryStream(body))) {
			peerID = reader.ReadString();
			name = reader.ReadString();
		}
	}
}
