/*
 * Serializable list of ErrorHolder records that can be saved to and loaded from a JSON file in
 * Unity's persistent data path. Errors are appended in order, so the last entry is the latest one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class ErrorInstance
{
    const string SAVE_FILE_NAME = "ErrorInstance.json";

    public List<ErrorHolder> Errors = new List<ErrorHolder>();

    private string SavePath => Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
		
    public ErrorHolder GetLatestError()
    {
        if (Errors.Count > 0)
        {
            return Errors[Errors.Count - 1];
        }
        else
        {
            return null;
        }
    }
    public ErrorHolder GetErrorForIndex(int index)
    {
        // The index must be at most Count - 1: with 3 errors, index 2 returns the last one and
        // index 3 returns null.
        if (Errors.Count - 1 >= index)
        {
            return Errors[index];
        }
        else
        {
            return null;
        }
    }
    public void AddErrorLog(ErrorHolder error)
    {
        Errors.Add(error);
    }

    public bool SaveState()
    {
        try
        {
            // Writes pretty-printed JsonUtility output of the whole object. Any exception is
            // logged and reported as false.
            var json = JsonUtility.ToJson(this, true);
            File.WriteAllText(SavePath, json);
            Debug.LogFormat("Saved state to {0}", SavePath);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }
    }

    public bool LoadState()
    {
        try
        {
            if (!File.Exists(SavePath))
            {
                Debug.LogFormat("{0} data file doesn't exist: {1}", SAVE_FILE_NAME, SavePath);
                return false;
            }

            var json = File.ReadAllText(SavePath);
            // FromJsonOverwrite fills this existing object from the file. A missing file returns
            // false earlier and leaves the state unchanged.
            JsonUtility.FromJsonOverwrite(json, this);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }
    }
}
