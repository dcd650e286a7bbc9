using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the house interstitial entries from the online feed, one per line.
/// </summary>
public class NorvitiaAdInterstitial : NorvitiaMonoBehaviour
{
    public List<string> entries = new List<string>();

    public void ProcessTextFile(string fileContents)
    {
        entries = new List<string>(fileContents.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
        Debug.Log("NorvitiaAdInterstitial: " + entries.Count + " entries");
    }
}
