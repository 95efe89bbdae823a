// Stand-in for the Everyplay video recording SDK: it keeps the recording state and metadata; nothing is recorded.
using System.Collections.Generic;

public static class Everyplay
{
    static bool s_bRecording;

    /// <summary>
    /// Metadata set for the current recording, shown with the sharing dialog.
    /// </summary>
    static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();

    public static bool IsSupported() { return true; }
    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return s_bRecording; }

    public static void StartRecording()
    {
        Metadata.Clear();
        s_bRecording = true;
        System.Console.WriteLine("[Everyplay] recording started");
    }

    public static void StopRecording()
    {
        s_bRecording = false;
        System.Console.WriteLine("[Everyplay] recording stopped");
    }

    public static void SetMetadata(string key, object val)
    {
        Metadata[key] = val;
    }

    public static void ShowSharingModal()
    {
        System.Console.WriteLine("[Everyplay] sharing dialog {" + UnityEngine.StandIn.Join(Metadata) + "}");
    }
}
