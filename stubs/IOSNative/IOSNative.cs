// Stand-in for iOS Native (Stan's Assets): the iCloud key-value store, kept in memory, and the native popup, printed.
// Nobody is signed in to iCloud: OnCloudInitAction fires only when a test calls SignIn, and a key changes
// "on another device" only when a test calls ChangeOnAnotherDevice.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iCloudManager
{
    public static event Action<SA.Common.Models.Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;
    public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

    public static iCloudManager Instance { get; } = new iCloudManager();

    readonly Dictionary<string, string> store = new Dictionary<string, string>();

    public void setString(string key, string val)
    {
        store[key] = val;
    }

    /// <summary>Answers through OnCloudDataReceivedAction with what is stored under the key, empty if nothing.</summary>
    public void requestDataForKey(string key)
    {
        store.TryGetValue(key, out var val);
        OnCloudDataReceivedAction?.Invoke(new iCloudData(key, val));
    }

    public void SignIn()
    {
        OnCloudInitAction?.Invoke(new SA.Common.Models.Result(true));
    }

    public void ChangeOnAnotherDevice(string key, string val)
    {
        store[key] = val;
        OnStoreDidChangeExternally?.Invoke(new List<iCloudData> { new iCloudData(key, val) });
    }

    public string Stored(string key)
    {
        store.TryGetValue(key, out var val);
        return val;
    }
}

public class iCloudData
{
    public string key;
    public string stringValue;

    public iCloudData(string key, string stringValue)
    {
        this.key = key;
        this.stringValue = stringValue;
    }

    public bool IsEmpty => string.IsNullOrEmpty(stringValue);
}

public class BaseIOSFeaturePreview : MonoBehaviour
{
}

public class IOSNativePopUpManager
{
    public static void showMessage(string title, string message)
    {
        Debug.Log("Popup " + title + ": " + message);
    }
}

namespace SA.Common.Models
{
    public class Result
    {
        public Result(bool succeeded)
        {
            IsSucceeded = succeeded;
        }

        public bool IsSucceeded { get; }
    }
}
