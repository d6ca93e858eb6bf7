using NUnit.Framework;
using UnityEngine;

// The session's packet framing: the Packet.ID byte, then the packet's own bytes, dispatched to the scene's callback.
[TestFixture]
public class PacketTests
{
	[Test]
	public void AFramedPacketReachesItsCallbackOnceTheSceneHasSetIt()
	{
		EngineHost.Reset();
		var session = new GameObject("SessionController").AddComponent<SessionController>();
		byte[] frame = SessionController.Frame(new JumpPacket(2, new Vector3(1.5f, 3f, 0f)));
		Assert.AreEqual((byte)Packet.ID.JUMP, frame[0]);
		Assert.IsFalse(session.Receive("peer", frame));	// no callback yet: the frame waits

		int slot = 0;
		Vector3 position = Vector3.zero;
		session.onJump = (s, p) => { slot = s; position = p; };
		Assert.IsTrue(session.Receive("peer", frame));
		Assert.AreEqual(2, slot);
		Assert.AreEqual(1.5f, position.x);
		Assert.AreEqual(3f, position.y);
	}
}
