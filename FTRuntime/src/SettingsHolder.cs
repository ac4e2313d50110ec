/*
 * Holds player settings as JSON-saved properties and applies them when Initialize runs. Start
 * subscribes to whichever camera manager is active, so every node or view change overwrites
 * myCurrentView with the new object's name. Initialize restores that name through a coroutine that
 * waits three frames and then searches the scene. It also hands the deserialized tutorial
 * identifier list to TutorialManager (keeping a copy in identifierList) and passes the music
 * index to MusicManager. Tutorial identifiers are stored as a JSON string array rebuilt from
 * identifierList on each add or remove.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class SettingsHolder : PuzzleBase
{
    /// <summary>
    /// Set in Awake, so the last SettingsHolder to wake overwrites any earlier one.
    /// </summary>
    public static SettingsHolder instance;

    private string myCurrentView;
    /// <summary>
    /// Holds the name of the last camera node or 2D view; null or empty means there is nothing to
    /// restore.
    /// </summary>
    [JSONParse]
    public string MyCurrentView
    {
        get { return myCurrentView; }
        set { myCurrentView = value; }
    }
    private string myTutorialIdentifiers;
    [JSONParse]
    public string MyTutorialIdentifiers
    {
        get { return myTutorialIdentifiers; }
        set { myTutorialIdentifiers = value; }
    }
    private int myChosenMusic;
    [JSONParse]
    public int MyChosenMusic
    {
        get { return myChosenMusic; }
        set { myChosenMusic = value; }
    }

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Only one camera manager type is subscribed; if the active manager is neither, view
        // changes are never recorded.
        if (CameraManager.instance is CameraManager3D)
        {
            CameraManager3D.instance.onNodeChanged += CheckNewNode;
        }
        else if (CameraManager.instance is CameraManager2D)
        {
            CameraManager2D.instance.onViewChanged += CheckNewView;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        if (CameraManager.instance is CameraManager3D)
        {
            if (myCurrentView != "" && myCurrentView != null)
            {
                StartCoroutine(SetSavedNode(myCurrentView.ToString()));
            }
        }
        if (CameraManager.instance is CameraManager2D)
        {
            if (myCurrentView != "" && myCurrentView != null)
            {
                StartCoroutine(SetSavedView());
            }
        }

		// Expects a JSON array of strings, in the form written by AddTutorialIdentifer and
		// RemoveTutorialIdentifer.
		if (myTutorialIdentifiers != "" && myTutorialIdentifiers != null)
		{
            identifierList = JsonConvert.DeserializeObject<List<string>>(myTutorialIdentifiers);
            TutorialManager.instance.SetDeactivatedIdentifiers(JsonConvert.DeserializeObject<List<string>>(myTutorialIdentifiers));
		}

		MusicManager myMusicManager = FindObjectOfType<MusicManager>();
        myMusicManager.SetMusic(myChosenMusic);
	}

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

    }

    private void CheckNewNode(CameraNode oldNode, CameraNode newNode)
	{
        myCurrentView = newNode.name;
	}

    private void CheckNewView(Camera2DView newView)
    {
        myCurrentView = newView.name;
    }

    /// <summary>
    /// After three frames, picks the first CameraNode whose name equals myCurrentView; with
    /// duplicate names the match depends on scene search order, and with no match the camera is
    /// left unchanged.
    /// </summary>
    private System.Collections.IEnumerator SetSavedNode(string savedNodeName)
    {
        yield return null;
        yield return null;
        yield return null;
		List<CameraNode> AllPossibleNodes = FindObjectsOfType<CameraNode>().ToList();
		CameraNode chosenNode = AllPossibleNodes.FirstOrDefault(node => node.name == myCurrentView);
		if (chosenNode != null)
        {
			CameraManager3D.instance.SetCameraNode(chosenNode, true, false, false);
		}
    }

    private System.Collections.IEnumerator SetSavedView()
    {
        yield return null;
        yield return null;
        yield return null;
		List<Camera2DView> AllPossibleViews = FindObjectsOfType<Camera2DView>().ToList();
		Camera2DView chosenNode = AllPossibleViews.FirstOrDefault(node => node.name == myCurrentView);
		if (chosenNode != null)
		{
			// A restored view always faces Forward, whatever direction was active when it was
			// saved.
			CameraManager2D.instance.SetCameraNode(chosenNode, E_ViewDirection.Forward, true);
		}
	}

    /// <summary>
    /// Working list behind myTutorialIdentifiers: duplicates are skipped, and each change
    /// reserializes the whole list, so adding "a" then "b" stores ["a","b"].
    /// </summary>
    private List<string> identifierList = new List<string>();
    public void AddTutorialIdentifer(string identifier)
    {
        if (!identifierList.Contains(identifier))
        {
            identifierList.Add(identifier);
        }
        myTutorialIdentifiers = JsonConvert.SerializeObject(identifierList);
    }
    public void RemoveTutorialIdentifer(string identifier)
    {
        if (identifierList.Contains(identifier))
        {
            identifierList.Remove(identifier);
        }
        myTutorialIdentifiers = JsonConvert.SerializeObject(identifierList);
    }

    /// <summary>
    /// Only stores the index for saving; this method does not call MusicManager.
    /// </summary>
    public void SetMusicIndex(int index)
    {
        MyChosenMusic = index;
    }

}
