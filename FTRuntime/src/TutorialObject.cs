/*
 * A scene object a tutorial hint points at. On waking it registers its identifier and hint text
 * with the TutorialManager; when the manager shows the hint it calls Activate, which shows the
 * object's highlight, and Deactivate hides it again when the hint is dismissed.
 */
using I2.Loc;
using UnityEngine;

public class TutorialObject : MonoBehaviour
{
    [SerializeField]
    private string identifier;

    [SerializeField]
    private LocalizedString text;

    [SerializeField]
    private GameObject highlight;

    /// <summary>
    /// Registered in Awake, so the hint exists before any script asks for it in Start.
    /// </summary>
    private void Awake()
    {
        TutorialManager manager = TutorialManager.instance ? TutorialManager.instance : FindObjectOfType<TutorialManager>();
        if (manager) manager.AddTutorialObject(identifier, text, this);
        if (highlight) highlight.SetActive(false);
    }

    public void Activate()
    {
        if (highlight) highlight.SetActive(true);
    }

    public void Deactivate()
    {
        if (highlight) highlight.SetActive(false);
    }
}
