/*
 * Shows one of two time strings, chosen by GameTokenManager's id: 0 gives BeeTime and 1 gives
 * ButTime. Each time the object is enabled, it flickers the text on through a fixed timed
 * sequence. It then loops a brightness pulse shaped by curve. It can also flicker the scene's
 * volumetric light once and switch on the listed objects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;
public class TimeTurnOnInteractable : InteractableBase
{
    private List<string> allTimes = new List<string>();
    public string BeeTime;
    public string ButTime;

    private MeshRenderer textRenderer;
    private TMP_Text text;

    [SerializeField] private bool flickerLight;
    [SerializeField] private List<GameObject> objectsToEnable;
    [SerializeField] private AnimationCurve curve;
    protected override void Start()
    {
        base.Start();

        textRenderer = GetComponent<MeshRenderer>();
        text = GetComponent<TMP_Text>();
        allTimes.Add(BeeTime);
        allTimes.Add(ButTime);
        // The default 0 is used when no GameTokenManager exists. Only two entries are added, so id
        // must be 0 or 1.
        int id = 0;
        if (GameTokenManager.instance != null)
        {
            id = GameTokenManager.instance.id;
        }
        string currentTime = allTimes[id];
        text.text = currentTime;
    }

    private void OnEnable()
    {       
       
        // OnEnable runs before Start, so the 0.15 s wait in BlinkOn lets Start assign text and
        // textRenderer before they are used.
        StartCoroutine(BlinkOn());
        if (flickerLight)
        {
            StartCoroutine(GameObject.FindObjectOfType<VolumetricLightEffect>().FlickerOnce(0f));
        }
        if (objectsToEnable.Count > 0)
        {
            foreach (GameObject obj in objectsToEnable)
            {
                obj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Toggles the renderer in short steps of 30 to 70 ms so the text appears to flicker before it
    /// settles to white.
    /// </summary>
    IEnumerator BlinkOn()
    {
        yield return new WaitForSeconds(0.15f);

        text.color = Color.grey;

        yield return new WaitForSeconds(0.05f);
        textRenderer.enabled = true;

        yield return new WaitForSeconds(0.04f);
        textRenderer.enabled = false;

        yield return new WaitForSeconds(0.07f);
        textRenderer.enabled = true;

        yield return new WaitForSeconds(0.03f);
        textRenderer.enabled = false;

        yield return new WaitForSeconds(0.05f);
        text.color = Color.white;
        textRenderer.enabled = true;

        StartCoroutine(KeepHighlighting());
    }

    /// <summary>
    /// Over about one second, fades the colour from dark grey to doubled white following curve. It
    /// then starts itself again, so the pulse repeats for as long as the object stays active.
    /// </summary>
    IEnumerator KeepHighlighting()
    {
        float timer = 0;
        float maxTimer = 1;
        while (timer <= maxTimer)
        {
            text.color = Color.Lerp(new Color(0.2f, 0.2f, 0.2f, 1), Color.white * 2, curve.Evaluate(timer / maxTimer));
            timer += Time.deltaTime;
            yield return null;
        }

        StartCoroutine(KeepHighlighting());
    }
}
