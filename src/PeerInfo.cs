/*
 * Holds a lobby peer and splits its underscore-joined display name into a user ID, a cosplay ID, a
 * level and a short name.
 */
using System;

public class PeerInfo
{
	public string peerID;
	public string displayName;
	public string userID;
	public int cosplayID;
	public int level;

	public string allDisplayName;
	public byte slot;

	public PeerInfo (string peerID, string displayName)
	{
		this.peerID = peerID;

		this.allDisplayName = displayName;
		string name = displayName;
		// With fewer than three underscores, IndexOf gives -1 and Substring throws.
		int startIndex = name.IndexOf('_');
		this.userID = name.Substring(0, startIndex);
		startIndex++;
		// For example, "u1_3_12_Bob" gives userID "u1", cosplayID 3, level 12 and displayName
		// "Bob". The last part keeps any further underscores.
		name = displayName.Substring(startIndex, name.Length - startIndex);
		startIndex = name.IndexOf('_');
		this.cosplayID = int.Parse(name.Substring(0, startIndex));
		startIndex++;
		name = name.Substring(startIndex, name.Length - startIndex);
		startIndex = name.IndexOf('_');
		this.level = int.Parse(name.Substring(0, startIndex));
		startIndex++;
		this.displayName = name.Substring(startIndex, name.Length - startIndex);
	}

	public String toString () 
	{
		return String.Format("{0}({1})", allDisplayName, peerID);
	}
}
