using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// UI strings by key, read from StreamingAssets/localizedText_en.txt (one "key=value" a line).
/// </summary>
public class LocalizationManager {
    public static readonly LocalizationManager instance = new LocalizationManager ();
    private Dictionary<string, string> localizedText = new Dictionary<string, string> ();

    private LocalizationManager() {
        foreach (var line in File.ReadAllLines (Path.Combine (Application.streamingAssetsPath, "localizedText_en.txt"))) {
            int split = line.IndexOf ('=');
            if (split > 0) {
                localizedText[line.Substring (0, split)] = line.Substring (split + 1);
            }
        }
    }

    public string GetLocalizedValue(string key) {
        string result;
        return localizedText.TryGetValue (key, out result) ? result : key;
    }
}
