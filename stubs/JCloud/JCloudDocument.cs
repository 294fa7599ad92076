// Stand-in for the iCloud documents plug-in: the cloud is unavailable, documents are local files under
// Application.persistentDataPath; each operation finishes on a later frame.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Run does the file work at once, inside the call, and turns any exception into NativeError with
/// success left false, and the version calls fail at once with NotAvailable.
/// </summary>
public enum JCloudDocumentError { NotAvailable, NotSupported, NativeError }

public class JCloudDocumentOperation
{
	int m_frame = Time.frameCount;
	public bool finished => Time.frameCount > m_frame;
	public bool success;
	public JCloudDocumentError? error;
	public object result;
}

public class JCloudDocumentVersionMetadata
{
	public byte[] uniqueIdentifier;
}

public class JCloudDocumentVersions
{
	public JCloudDocumentVersionMetadata[] versionsMetadata;
	public string versionsHash;
}

public static class JCloudDocument
{
	public static bool PollCloudDocumentAvailability() => false;
	public static JCloudDocumentOperation FileExists(string path) => Run(() => File.Exists(Local(path)));
	public static JCloudDocumentOperation FileReadAllBytes(string path) => Run(() => File.ReadAllBytes(Local(path)));
	public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes) => Run(() => { File.WriteAllBytes(Local(path), bytes); return true; });
	public static JCloudDocumentOperation DirectoryExists(string path) => Run(() => Directory.Exists(Local(path)));
	public static JCloudDocumentOperation DirectoryCreate(string path) => Run(() => { Directory.CreateDirectory(Local(path)); return true; });
	// Versions exist only in the cloud.
	public static JCloudDocumentOperation FileHasConflictVersions(string path) => NoCloud();
	public static JCloudDocumentOperation FileFetchAllVersions(string path) => NoCloud();
	public static JCloudDocumentOperation FileReadVersionBytes(string path, byte[] uniqueIdentifier) => NoCloud();
	public static JCloudDocumentOperation FilePickVersion(string path, byte[] uniqueIdentifier, string versionsHash) => NoCloud();

	static string Local(string path) => Path.Combine(Application.persistentDataPath, path);
	static JCloudDocumentOperation NoCloud() => new JCloudDocumentOperation { error = JCloudDocumentError.NotAvailable };

	static JCloudDocumentOperation Run(Func<object> work)
	{
		JCloudDocumentOperation op = new JCloudDocumentOperation();
		try
		{
			op.result = work();
			op.success = true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("JCloudDocument: " + e.Message);
			op.error = JCloudDocumentError.NativeError;
		}
		return op;
	}
}
