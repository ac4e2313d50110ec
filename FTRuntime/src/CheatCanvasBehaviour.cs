/*
 * Drives a debug panel for jumping to scenes and managing save folders. Start registers for
 * InputProcessor click starts, then builds one button for each build scene after index 0, plus FPS
 * and demo-timer toggles. ToggleCheat shows or hides the panels and, when opening, rebuilds one
 * button for each folder under persistentDataPath/Serialization/SaveFiles/<active scene>. Those
 * buttons feed LoadData, which uses the press time recorded by ClickStarted to choose between
 * loading and deleting. SaveData writes through the Serializer singleton.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheatCanvasBehaviour : MonoBehaviour {

    [SerializeField] private GameObject loaderHolder;
    [SerializeField] private GameObject saveLoaderHolder;
    [SerializeField] private GameObject modeLoader;
    [SerializeField] private GameObject levelLoadPrefab;
    [SerializeField] private Transform levelLoadParent;
    [SerializeField] private Transform saveFileParent;
    [SerializeField] private TMP_InputField field;

    private bool isToggled;

    private DirectoryInfo[] fileInfos;
    private DirectoryInfo[] fileInfosCheckpoint;

    private float startClickTime;

    void Start() {
        InputProcessor.instance.onProcessClick += ClickStarted;
        for (int i = 1; i < SceneManager.sceneCountInBuildSettings; i++) {
            // Copied on each pass so that each listener captures its own build index.
            int levelIndex = i;
            GameObject go = Instantiate(levelLoadPrefab, levelLoadParent);
            go.GetComponent<Button>().onClick.AddListener(delegate { LoadLevel(levelIndex); });
            // The label is the scene file name, e.g. Level1 for Assets/Scenes/Level1.unity.
            go.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
        }
        GameObject go2 = Instantiate(levelLoadPrefab, levelLoadParent);
        go2.GetComponent<Button>().onClick.AddListener(delegate { ToggleGraphy(); });
        go2.GetComponentInChildren<Text>().text = "Toggle FPS";

        GameObject go3 = Instantiate(levelLoadPrefab, levelLoadParent);
        go3.GetComponent<Button>().onClick.AddListener(delegate { ToggleDemoTimer(); });
        go3.GetComponentInChildren<Text>().text = "Toggle Demo Timer";
    }

    private void ToggleDemoTimer() {
        DemoPopup.instance.enableTimer = !DemoPopup.instance.enableTimer;
    }

    private void ToggleGraphy() {
        GameObject.FindObjectOfType<Tayx.Graphy.GraphyManager>().ToggleActive();
    }

    private void ClickStarted(Vector2 position) {
        startClickTime = Time.timeSinceLevelLoad;
    }

    public void ToggleCheat() {
        isToggled = !isToggled;
        modeLoader.SetActive(isToggled);
        loaderHolder.SetActive(isToggled);
        // The save panel is toggled only when a Serializer exists in the scene.
        if(Serializer.instance != null) {
            saveLoaderHolder.SetActive(isToggled);
        }
        if(isToggled) {
            CheckSaveData();
        }
    }

    private void CheckSaveData() {
        int debugCount = 0;
        // The first two children of saveFileParent are kept and later ones are destroyed. Destroy
        // is deferred to the end of the frame, so the loop still visits every child.
        foreach (Transform child in saveFileParent.transform) {
            debugCount++;
            if (debugCount > 2) {
                GameObject.Destroy(child.gameObject);
            }
        }

        // Creating the folder first gives an empty listing rather than a missing path on first
        // use.
        if(!Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name)) {
            Directory.CreateDirectory(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name);
        }

        DirectoryInfo folder = new DirectoryInfo(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name);
        if (!folder.Exists) {
            return;
        }
        fileInfos = folder.GetDirectories();
        for (int i = 0; i < fileInfos.Length; i++) {
            int saveDataIndex = i;
            // Settings is skipped, but saveDataIndex still indexes fileInfos, so each button maps
            // to the right folder.
            if(fileInfos[i].Name == "Settings") { continue; }
            GameObject go = Instantiate(levelLoadPrefab, saveFileParent);
            go.GetComponent<Button>().onClick.AddListener(delegate { LoadData(saveDataIndex); });
            go.GetComponentInChildren<Text>().text = fileInfos[i].Name;
        }
    }

    public void Reload() {
        ChapterLoadHelper.instance.levelToLoad = "";
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void LoadLevel(int index) {
        string scenePath = SceneUtility.GetScenePathByBuildIndex(index);
        // Drops the six-character .unity suffix, then everything through the last slash.
        // Assets/Scenes/Level1.unity becomes Level1, which is handed to ChapterLoadHelper before
        // the ChapterLoader scene loads.
        string sceneName = scenePath.Substring(0, scenePath.Length - 6).Substring(scenePath.LastIndexOf('/') + 1);
        ChapterLoadHelper.instance.levelToLoad = sceneName;
        SceneManager.LoadScene("ChapterLoader");
    }

    public void LoadData(int index) {
        // startClickTime comes from ClickStarted. A press held for more than 2 seconds before the
        // click deletes this save folder recursively and refreshes the list instead of loading.
        if(Time.timeSinceLevelLoad - startClickTime > 2) {
            Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + SceneManager.GetActiveScene().name + "/" + fileInfos[index].Name, true);
            CheckSaveData();
            return;
        }
        Serializer.instance.FolderName = fileInfos[index].Name;
        Serializer.instance.LoadAllData("");
        ToggleCheat();
    }
    public void LoadDataCheckpoint(int index) {
        Serializer.instance.FolderName = fileInfosCheckpoint[index].Name;
        Serializer.instance.LoadAllData("checkpoint");
        ToggleCheat();
    }

    public void SaveData() {
        // An empty name field saves under the Serializer's current FolderName and leaves the list
        // unrefreshed. A typed name becomes the folder name, and the list is rebuilt.
        if(field.text == "") {
            Serializer.instance.SaveAllData();
            return;
        }
        Serializer.instance.FolderName = field.text;
        Serializer.instance.SaveAllData();
        CheckSaveData();
    }

    public void SetMode(int mode) {
        GameTokenManager.instance.SetTokenID(mode);
    }
}
