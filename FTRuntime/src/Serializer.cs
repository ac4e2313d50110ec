/*
 * Saves and restores scene state as JSON with Json.NET under Application.persistentDataPath.
 * Properties marked with JSONParseAttribute on InteractableBase and PuzzleBase objects, plus the
 * local transforms of active interactables, go to Interactables.json and Puzzles.json in a
 * per-scene folder chosen by the shared FolderName. End-state records and the settings dictionary
 * go to separate files. Start indexes scene objects by Id so the deserializers can match saved
 * entries to live ones. AutoSaveData runs on quit, and on a 10 second timer, pause or focus loss
 * once an end state is dirty; loading restores puzzles, then interactables, then raises
 * onDataLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class Serializer : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake when the serializer is on, so it stays null while TurnOffSerialiser is
    /// true.
    /// </summary>
    public static Serializer instance;

    public delegate void DataLoaded();
    /// <summary>
    /// Picks the subfolder under Serialization/SaveFiles/&lt;scene&gt;/ for every save and load. An
    /// empty value becomes "Unnamed", and SaveAutoSaveData and LoadAutoSaveData set it to
    /// "AutoSave", which later saves then reuse.
    /// </summary>
    public string FolderName;

    /// <summary>
    /// Id-to-object lookups filled in Start and topped up by the serializers. The deserializers
    /// restore only entries whose Id is found here. The first object seen with a given Id keeps the
    /// slot, and FindObjectsOfType skips inactive objects.
    /// </summary>
    private Dictionary<string, InteractableBase> GUIDInteractableTable = new Dictionary<string, InteractableBase>();
    private Dictionary<string, PuzzleBase> GUIDPuzzleTable = new Dictionary<string, PuzzleBase>();
    private Dictionary<string, object> settings = new Dictionary<string, object>();

    public InteractableBase SelectedInteractable;
    /// <summary>
    /// Id to end-state record, read lazily from EndStatesPath; it is null until first read, so the
    /// savers and loaders check it before use.
    /// </summary>
    private Dictionary<string, object> endStateInteractables;
    /// <summary>
    /// Set by SaveInteractableEndState and cleared nowhere in this class, so once any end state is
    /// recorded, the timer, pause and focus hooks save from then on.
    /// </summary>
    private bool endStatesUpdated;
    private float autoSaveTimer;
    private float autoSaveTime = 10;
    /// <summary>
    /// Defaults to true, which makes Awake, Start and OnApplicationQuit return early; Update and
    /// the pause and focus hooks do not look at it.
    /// </summary>
    public bool TurnOffSerialiser = true;
    public bool LoadOnStart;
    public bool SaveOnEditorQuit;
    public bool SaveOnAndroidQuit;
    public bool IsLoadingFromAutoSave;
    /// <summary>
    /// True only while LoadAllData runs, so CheckUpdatePuzzle calls made while properties are being
    /// restored do not autosave.
    /// </summary>
    private bool currentlyLoading;

    public DataLoaded onDataLoaded;

    private void Awake()
    {
        if (TurnOffSerialiser == true) return;
        instance = this;
    }

    /// <summary>
    /// Runs as a coroutine only so it can end by waiting a frame. It builds the lookup tables
    /// before any load, and hooks CheckLoadData to the chapter loader when that loader asks for
    /// save data, clearing the flag so the request is handled once. It then reads end states and
    /// settings.
    /// </summary>
    private IEnumerator Start()
    {
        if (TurnOffSerialiser == true) yield break;

        foreach (InteractableBase interactable in FindObjectsOfType<InteractableBase>().ToList())
        {
            if (!GUIDInteractableTable.ContainsKey(interactable.Id))
            {
                GUIDInteractableTable.Add(interactable.Id, interactable);
            }
        }

        if (ChapterLoadHelper.instance != null)
        {
            if (ChapterLoadHelper.instance.loadSaveData)
            {
                ChapterLoadHelper.instance.loadSaveData = false;
                ChapterLoadHelper.instance.onFinishedLoadImmediately += CheckLoadData;
            }
        }

        foreach (PuzzleBase puzzle in FindObjectsOfType<PuzzleBase>().ToList())
        {
            if (!GUIDPuzzleTable.ContainsKey(puzzle.Id))
            {
                GUIDPuzzleTable.Add(puzzle.Id, puzzle);
            }
        }

        RetrieveInteractableEndStates();
        LoadSettings();

        yield return new WaitForEndOfFrame();
    }

    private void CheckLoadData()
    {
        // Build indices 2, 3, 5 and 6 are the only scenes with autosaves; any other target scene
        // loads nothing.
        int index = -1;
        index = SceneManager.GetSceneByName(FindObjectOfType<ChapterLoadHelper>().levelToLoad).buildIndex;
        if (index == 2 || index == 3 || index == 5 || index == 6)
        {
            IsLoadingFromAutoSave = true;
            LoadAutoSaveData(index);
        }
    }

    private void Update()
    {
        // Subtracting the interval instead of zeroing keeps the overshoot: a frame that takes the
        // timer to 10.3 leaves 0.3 for the next cycle. The timer runs even while nothing is dirty,
        // so the first save lands on the next 10 second boundary after the flag is set.
        autoSaveTimer += Time.deltaTime;
        if (autoSaveTimer > autoSaveTime)
        {
            autoSaveTimer -= autoSaveTime;
            if (endStatesUpdated)
            {
                AutoSaveData();
            }
        }
    }

    public void CheckUpdatePuzzle()
    {
        if (!currentlyLoading)
        {
            // Saves at once, but only outside a LoadAllData pass and only in the autosave scenes
            // 2, 3, 5 and 6.
            if(SceneManager.GetActiveScene().buildIndex == 2 || SceneManager.GetActiveScene().buildIndex == 3 || SceneManager.GetActiveScene().buildIndex == 5 || SceneManager.GetActiveScene().buildIndex == 6)
            {
                AutoSaveData();
            }
        }
    }

    private bool IsSerializable(MemberInfo member)
    {
        // Any attribute that is a JSONParseAttribute, or derives from it, marks the property for
        // saving and loading.
        object[] attrivutes = member.GetCustomAttributes(true);

        foreach (object attrbute in attrivutes)
        {
            if (attrbute is JSONParseAttribute)
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsNullableType(Type type)
    {
        // True for Nullable<T> such as int?. Convert.ChangeType cannot target Nullable<T>, so the
        // loaders convert to the underlying type and let SetValue store it in the nullable
        // property.
        return (type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)));
    }

    /// <summary>
    /// Replaces the record for SelectedInteractable with its enabled flag and local position,
    /// rotation and scale; a non-null saveInteractable first becomes the selection. The old entry
    /// is removed first so Add cannot hit a duplicate key. Nothing reaches disk until AutoSaveData
    /// runs, which is at once when forceSave is true.
    /// </summary>
    public void SaveInteractableEndState(InteractableBase saveInteractable = null, bool forceSave = false)
    {
        if (saveInteractable != null)
        {
            SelectedInteractable = saveInteractable;
        }

        if (object.Equals(endStateInteractables, null))
        {
            RetrieveInteractableEndStates();
        }

        if(endStateInteractables.ContainsKey(SelectedInteractable.Id))
        {
            endStateInteractables.Remove(SelectedInteractable.Id);
        }

        EndStateStruct newEndState = new EndStateStruct();
        newEndState.isActive = SelectedInteractable.enabled;
        newEndState.localPosition = SelectedInteractable.transform.localPosition;
        newEndState.localEulerAngles = SelectedInteractable.transform.localEulerAngles;
        newEndState.localScale = SelectedInteractable.transform.localScale;
        endStateInteractables.Add(SelectedInteractable.Id, newEndState);

        endStatesUpdated = true;

        if (forceSave)
        {
            AutoSaveData();
        }        
    }

    private string EndStatesPath()
    {
        // The scene name is joined straight onto the folder with no separator: for a scene named
        // Forest the file is <persistentDataPath>/EndStatesForest.json, one file per scene.
        return System.IO.Path.Combine(Application.persistentDataPath, "EndStates") + SceneManager.GetActiveScene().name + ".json";
    }

    private void RetrieveInteractableEndStates()
    {
        string path = EndStatesPath();
        string json = "";
        if (File.Exists(path))
        {
            json = File.ReadAllText(path);
        }
        // A missing file leaves the text empty, and a null parse result is replaced by an empty
        // dictionary so callers can use it directly. Entries read this way stay as Json.NET
        // objects, not EndStateStruct, and are written back as they are.
        endStateInteractables = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        if (object.Equals(endStateInteractables, null))
        {
            endStateInteractables = new Dictionary<string, object>();
        }
    }

    private void AutoSaveData()
    {
        // SaveAutoSaveData writes only in the autosave scenes, but the end-state file below is
        // written in any scene.
        SaveAutoSaveData();
        if (endStateInteractables != null)
        {
            // ReferenceLoopHandling.Ignore makes Json.NET skip a member that points back to an
            // object already being written instead of throwing.
            File.WriteAllText(EndStatesPath(), JsonConvert.SerializeObject(endStateInteractables, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
        }
    }

    private string SerializeInteractables()
    {
        List<InteractableBase> all = FindObjectsOfType<InteractableBase>().ToList();
        List<Dictionary<string, object>> totalSavePackages = new List<Dictionary<string, object>>();

        foreach (InteractableBase interactable in all)
        {
            if (!GUIDInteractableTable.ContainsKey(interactable.Id))
            {
                GUIDInteractableTable.Add(interactable.Id, interactable);
            }

            Type type = (interactable.GetType());
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Id", interactable.Id);

            // Only active interactables store a transform, as three lists of three floats: local
            // position, Euler rotation, scale. Position (1, 2, 3) with no rotation and unit scale
            // becomes [[1,2,3],[0,0,0],[1,1,1]].
            if(interactable.MyCurrentState == InteractableBase.CurrentState.Active)
            {
                Transform transform = interactable.transform;
                List<List<float>> transformValues = new List<List<float>>();
                List<float> positionValues = new List<float>() { transform.localPosition.x, transform.localPosition.y, transform.localPosition.z };
                List<float> rotationValues = new List<float>() { transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z };
                List<float> scaleValues = new List<float>() { transform.localScale.x, transform.localScale.y, transform.localScale.z };
                transformValues.Add(positionValues);
                transformValues.Add(rotationValues);
                transformValues.Add(scaleValues);

                data.Add("Transform", transformValues);
            }

            // GetProperties returns public instance and static properties. Each one carrying
            // JSONParseAttribute is stored under its own name, and Json.NET writes the value.
            foreach (MemberInfo member in type.GetProperties())
            {
                if (IsSerializable(member))
                {
                    object value = type.GetProperty(member.Name).GetValue(interactable, null);
                    data.Add(member.Name, value);
                }
            }

            totalSavePackages.Add(data);
        }
        return JsonConvert.SerializeObject(totalSavePackages);
    }

    public void DeserializeInteractables(string path = "")
    {
        // An empty or missing file gives empty text, which parses to null and ends the method
        // after the end-state check. Entries whose Id matches no indexed object are skipped.
        List<Dictionary<string, object>> totalDictionaries = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(LoadInteractablesDataFromDisk(path));

        if (object.Equals(endStateInteractables, null))
        {
            RetrieveInteractableEndStates();
        }

        if (totalDictionaries == null) return;

        foreach (Dictionary<string, object> dict in totalDictionaries)
        {
            dict.TryGetValue("Id", out object finalId);
            if (finalId != null)
            {
                if (GUIDInteractableTable.ContainsKey(finalId.ToString()))
                {
                    GUIDInteractableTable.TryGetValue(finalId.ToString(), out InteractableBase finalResult);
                    if (finalResult != null)
                    {
                        Type type = (finalResult.GetType());
                        foreach (MemberInfo member in type.GetProperties())
                        {
                            if (IsSerializable(member))
                            {
                                dict.TryGetValue(member.Name, out object valueValue);
                                if (valueValue != null)
                                {
                                    PropertyInfo prop = type.GetProperty(member.Name);

                                    // Json.NET reads untyped numbers as long or double, so each
                                    // value is converted to the property's type first. A saved 3
                                    // comes back as long 3 and becomes int 3 for an int property;
                                    // for int? the target is int.
                                    Type valueType = prop.PropertyType;
                                    Type targetType2 = IsNullableType(valueType) ? Nullable.GetUnderlyingType(valueType) : valueType;
                                    valueValue = Convert.ChangeType(valueValue, targetType2);

                                    prop.SetValue(finalResult, valueValue, null);
                                }
                            }
                        }

                        // MyCurrentState is read after the properties are written. Only Active
                        // objects get the saved transform; Active and Completed objects are then
                        // re-initialized, and any other state keeps just the restored values.
                        if (finalResult.MyCurrentState == InteractableBase.CurrentState.Active)
                        {
                            dict.TryGetValue("Transform", out object disArray);
                            // The Transform value comes back as a Json.NET array, so its text is
                            // parsed again into lists. Index 0 is position, 1 is rotation and 2 is
                            // scale, matching SerializeInteractables.
                            List<List<float>> transformValues = JsonConvert.DeserializeObject<List<List<float>>>(disArray.ToString());

                            finalResult.transform.localPosition = new Vector3(transformValues[0][0], transformValues[0][1], transformValues[0][2]);
                            finalResult.transform.localEulerAngles = new Vector3(transformValues[1][0], transformValues[1][1], transformValues[1][2]);
                            finalResult.transform.localScale = new Vector3(transformValues[2][0], transformValues[2][1], transformValues[2][2]);

                            finalResult.Initialize();
                        }
                        else if (finalResult.MyCurrentState == InteractableBase.CurrentState.Completed)
                        {
                            finalResult.Initialize();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes both files into &lt;scene&gt;/AutoSave and does nothing outside build indices 2, 3, 5
    /// and 6. Because it sets the shared FolderName, later saves and loads that don't reset it also
    /// use AutoSave.
    /// </summary>
    public void SaveAutoSaveData()
    {
        int sceneIndex = SceneManager.GetActiveScene().buildIndex;
        if (sceneIndex == 2 || sceneIndex == 3 || sceneIndex == 5 || sceneIndex == 6)
        {
            FolderName = "AutoSave";
            if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + "AutoSave"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + "AutoSave");
            }
            SaveInteractablesDataToDisk();
            SavePuzzleDataToDisk();
        }
    }

    /// <summary>
    /// Saves into the active scene's FolderName folder, with no scene filter.
    /// </summary>
    public void SaveAllData()
    {
        if (FolderName == "")
        {
            FolderName = "Unnamed";
        }
        if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName);
        }
        SaveInteractablesDataToDisk();
        SavePuzzleDataToDisk();
    }

    public void LoadAutoSaveData(int index)
    {
        FolderName = "AutoSave";
        String dataPath = Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetSceneByBuildIndex(index).name + "/" + FolderName;
        if (dataPath == "")
        {
            
            if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetSceneByBuildIndex(index).name + "/" + FolderName))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetSceneByBuildIndex(index).name + "/" + FolderName);
            }
        }
        // The folder comes from the scene at the given build index, not the active scene. Full
        // file paths are passed so each loader reads its own file; puzzles load before
        // interactables, then onDataLoaded listeners run.
        DeserializePuzzles(dataPath + "/Puzzles.json");
        DeserializeInteractables(dataPath + "/Interactables.json");

        if (onDataLoaded != null)
        {
            onDataLoaded();
        }
    }

    /// <summary>
    /// With an empty path, both loaders read from the active scene's FolderName folder. With a
    /// path, each loader reads it only if the path contains its own file word, and otherwise uses
    /// the Resources asset SaveData/&lt;scene&gt;/&lt;FolderName&gt;/Puzzles or Interactables. So
    /// .../Interactables.json reads interactables from disk and puzzles from Resources.
    /// </summary>
    public void LoadAllData(string path = "")
    {
        if (FolderName == "")
        {
            FolderName = "Unnamed";
        }

        // onDataLoaded runs before this is cleared, so saves it triggers through CheckUpdatePuzzle
        // are skipped too.
        currentlyLoading = true;

        if (path == "")
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName);
            }
        }
        DeserializePuzzles(path);
        DeserializeInteractables(path);

        if (onDataLoaded != null)
        {
            onDataLoaded();
        }

        currentlyLoading = false;
    }

    public void SaveInteractablesDataToDisk()
    {
        if (FolderName == "")
        {
            FolderName = "Unnamed";
        }
        if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName);
        }

        // Overwrites the whole file at
        // <persistentDataPath>/Serialization/SaveFiles/<scene>/<FolderName>/Interactables.json.
        File.WriteAllText(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName + "/Interactables.json", SerializeInteractables());
    }

    public string LoadInteractablesDataFromDisk(string path = "")
    {
        if (FolderName == "")
        {
            FolderName = "Unnamed";
        }
        if (path == "")
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName);
            }
        }
        string fpath = "";

        if (path == "")
        {
            fpath = Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName+ "/Interactables.json";
        }
        else if (path.Contains("Interactables"))
        {
            fpath = path;
        }

        if (path == "" || path.Contains("Interactables"))
        {

            if (File.Exists(fpath))
            {
                return File.ReadAllText(fpath);
            }
            else
            {
                return "";
            }
        }
        else
        {
            // For a TextAsset, ToString returns the asset's text, which the caller parses like a
            // file.
            return Resources.Load("SaveData/" + SceneManager.GetActiveScene().name + "/" + FolderName + "/" + "Interactables").ToString(); 
        }
    }

    public void SavePuzzleDataToDisk()
    {
        if (FolderName == "")
        {
            FolderName = "Unnamed";
        }
        if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName);
        }

        File.WriteAllText(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName + "/Puzzles.json", SerializePuzzles());
    }

    public string LoadPuzzleDataFromDisk(string path = "")
    {
        if (FolderName == "")
        {
            FolderName = "Unnamed";
        }
        if (path == "")
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName);
            }
        }
        string fpath = "";

        if (path == "")
        {
            fpath = Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + FolderName + "/Puzzles.json";
        }
        else if (path.Contains("Puzzles"))
        {
            fpath = path;
        }

        if (path == "" || path.Contains("Puzzles"))
        {

            if (File.Exists(fpath))
            {
                return File.ReadAllText(fpath);
            }
            else
            {
                return "";
            }
        }
        else
        {
            return Resources.Load("SaveData/" + SceneManager.GetActiveScene().name + "/" + FolderName + "/" + "Puzzles").ToString();
        }
    }

    private string LoadSettingsDataFromDisk(string path = "settings")
    {
        // Settings live in one Settings.json at the SaveFiles root, shared by all scenes; a
        // missing file gives empty text.
        string fpath = Application.persistentDataPath + "/Serialization/SaveFiles/" + "Settings.json";

        if (File.Exists(fpath))
        {
            return File.ReadAllText(fpath);
        }
        else
        {
            return "";
        }
    }

    private string SerializePuzzles()
    {
        // Same layout as SerializeInteractables without the transform: the Id plus every marked
        // property, one dictionary per puzzle.
        List<PuzzleBase> all = FindObjectsOfType<PuzzleBase>().ToList();
        List<Dictionary<string, object>> totalSavePackages = new List<Dictionary<string, object>>();

        foreach (PuzzleBase puzzle in all)
        {
            if (!GUIDPuzzleTable.ContainsKey(puzzle.Id))
            {
                GUIDPuzzleTable.Add(puzzle.Id, puzzle);
            }

            Type type = (puzzle.GetType());
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Id", puzzle.Id);

            foreach (MemberInfo member in type.GetProperties())
            {
                if (IsSerializable(member))
                {
                    object value = type.GetProperty(member.Name).GetValue(puzzle, null);
                    data.Add(member.Name, value);
                }
            }

            totalSavePackages.Add(data);
        }
        return JsonConvert.SerializeObject(totalSavePackages);
    }

    public void DeserializePuzzles(string path = "")
    {
        List<Dictionary<string, object>> totalDictionaries = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(LoadPuzzleDataFromDisk(path));

        if (object.Equals(endStateInteractables, null))
        {
            RetrieveInteractableEndStates();
        }

        if (totalDictionaries == null) return;

        foreach (Dictionary<string, object> dict in totalDictionaries)
        {
            dict.TryGetValue("Id", out object finalId);
            if (finalId != null)
            {
                if (GUIDPuzzleTable.ContainsKey(finalId.ToString()))
                {
                    GUIDPuzzleTable.TryGetValue(finalId.ToString(), out PuzzleBase finalResult);
                    if (finalResult != null)
                    {
                        Type type = (finalResult.GetType());
                        foreach (MemberInfo member in type.GetProperties())
                        {
                            if (IsSerializable(member))
                            {
                                dict.TryGetValue(member.Name, out object valueValue);
                                if (valueValue != null)
                                {
                                    PropertyInfo prop = type.GetProperty(member.Name);

                                    Type valueType = prop.PropertyType;
                                    Type targetType2 = IsNullableType(valueType) ? Nullable.GetUnderlyingType(valueType) : valueType;
                                    valueValue = Convert.ChangeType(valueValue, targetType2);

                                    prop.SetValue(finalResult, valueValue, null);
                                }
                            }
                        }

                        // Started and Completed puzzles are re-initialized after their properties
                        // are restored; other states keep only the restored values.
                        if (finalResult.MyCurrentState == PuzzleBase.CurrentState.Started)
                        {
                            finalResult.Initialize();
                        }
                        else if(finalResult.MyCurrentState == PuzzleBase.CurrentState.Completed)
                        {
                            finalResult.Initialize();
                        }
                    }
                }
            }
        }
    }

    private void LoadSettings()
    {
        string json = LoadSettingsDataFromDisk("settings");
        settings = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        if (object.Equals(settings, null))
        {
            settings = new Dictionary<string, object>();
        }
    }

    public void ChangeSetting(string setting, object value)
    {
        // Adds or overwrites the key, then rewrites the whole settings file, so each call costs a
        // file write.
        settings.TryGetValue(setting, out object obj);
        if (settings.ContainsKey(setting))
        {
            settings[setting] = value;
        }
        else
        {
            settings.Add(setting, value);
        }
        SaveSettings();
    }

    public object GetSetting(string setting)
    {
        // Returns null for an unknown key. Values read from disk come back as Json.NET types, so a
        // setting stored as an int in one session is returned as a long in the next.
        settings.TryGetValue(setting, out object obj);
        return obj;
    }

    private void SaveSettings()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles"))
        {
            // Creates the SaveFiles folder first, since settings can be saved before any scene
            // save has made it.
            Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles");
        }
        File.WriteAllText(Application.persistentDataPath + "/Serialization/SaveFiles/" + "Settings.json", JsonConvert.SerializeObject(settings));
    }

    private void OnApplicationQuit()
    {
        if (TurnOffSerialiser == true) return;
        // Saves on quit whether or not an end state changed; pause and focus loss below save only
        // once one has.
        AutoSaveData();
    }

    private void OnApplicationPause(bool pause)
    {
        if(endStatesUpdated & pause)
        {
            AutoSaveData();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (endStatesUpdated && !focus)
        {
            AutoSaveData();
        }
    }

    private void OnDestroy()
    {
        if (ChapterLoadHelper.instance != null)
        {
            // Detaches the handler so the chapter loader does not call back into this destroyed
            // serializer.
            ChapterLoadHelper.instance.onFinishedLoadImmediately -= CheckLoadData;
        }
    }
}
