// Stand-ins for the game's native-plugin bridges (Android/iOS code that is not in the project):
// permissions are granted, SIM info comes from this machine, the device id is made once and kept in a
// file, and the clipboard and alert keep what they were given so that a run can read it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class PermissionController
{
	public enum PermissionCode { Contacts, WriteExtarnalStorage, ReadPhoneState, AccessFineLocation, Unknown }

	public static void CheckPermissionOnly(PermissionCode code, Action<PermissionCode> granted, Action<PermissionCode> denied)
	{
		if (granted != null) granted(code);
	}

	/// <summary>No native permission helper is held, so there is nothing to release.</summary>
	public static void Destroy() { }

	/// <summary>There is no settings screen to open.</summary>
	public static void SettingDetail() { }
}

public static class AndroidSimInfo
{
	public enum SimInfoKey { timeZone }

	public static Dictionary<SimInfoKey, string> GetSimInfo()
	{
		return new Dictionary<SimInfoKey, string> { { SimInfoKey.timeZone, TimeZoneInfo.Local.Id } };
	}
}

public static class PushNoticePlugin
{
	/// <summary>Registers for push notices; there is no push service here.</summary>
	public static void PushNotice() { }
}

public static class UniqueIdintifierPlugin
{
	public static string Uuid()
	{
		string path = Path.Combine(Application.persistentDataPath, "device-id");
		if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString());
		return File.ReadAllText(path);
	}
}

public static class ClipBoard
{
	public static string text;
	public static void SendClipBoard(string text) { ClipBoard.text = text; }
}

public static class Binding
{
	public static string lastAlert;

	public static void AlertView(string title, string message)
	{
		lastAlert = title + "\n" + message;
		Debug.Log("AlertView: " + lastAlert);
	}
}

public static class BundleVersion
{
	public static string getBundleVersion { get { return Application.version; } }
}

public static class TwitterPlugin
{
	public static bool TwitterStart(string message) { return true; }
}

public static class LinePlugin
{
	public static bool LineStart(string message) { return true; }
}
