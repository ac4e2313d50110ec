/*
 * Runs a two-player ending puzzle. Player two presses buttons in the order 1, 0, 2 to turn on
 * their light and start their colour loop. Player one's path begins when ShowLastHint is called:
 * it shows a hint, then text two seconds later, then a light two seconds after that, and then
 * starts player one's own colour loop. Both loops run forever, and every 0.1 s they set an image
 * to a colour chosen from the current wall-clock second. So images updated at the same moment show
 * the same colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndPuzzle : MonoBehaviour
{
    public List<Button> buttons;
    /// <summary>
    /// Holds the last correct step of the button order; -1 means no step has been reached yet.
    /// </summary>
    int lastButton = -1;

    bool player1Ready;
    bool player2Ready;

    public Image player1Img;
    public Image player2Img;

    public GameObject player1hint;
    public GameObject player1light;
    public GameObject playertext;
    public GameObject handle;

    public GameObject player2light;

    private void Start()
    {
        lastButton = -1;
    }

    /// <summary>
    /// Wrong presses are ignored rather than resetting progress. Pressing 1 at any time sets
    /// lastButton back to 1, so 0 must then be pressed again. For example, presses 1, 2, 0, 2 work
    /// this way: the first 2 is ignored, 0 counts because 1 came before it, and the second 2
    /// completes the order.
    /// </summary>
    public void SetButton(int buttonIndex)
    {
        if(buttonIndex == 1)
        {
            lastButton = 1;
            buttons[buttonIndex].image.color = Color.green;
        }

        if(lastButton == 1 && buttonIndex == 0)
        {
            lastButton = 0;
            buttons[buttonIndex].image.color = Color.green;
        }

        if (lastButton == 0 && buttonIndex == 2)
        {
            buttons[buttonIndex].image.color = Color.green;
            player2light.SetActive(true);
            player2Ready = true;

            StartCoroutine(SyncSequencePlayer2());
        }
    }

    public void ShowLastHint()
    {
        player1Ready = true;
        StartCoroutine(SyncSequencePlayer1());
    }

    IEnumerator SyncSequencePlayer1()
    {
        player1hint.SetActive(true);

        yield return new WaitForSeconds(2);
        playertext.SetActive(true);

        yield return new WaitForSeconds(2);
        player1light.SetActive(true);

        // The loop has no exit, so it runs until Unity stops the coroutine, such as when this
        // object is disabled or destroyed.
        while(true)
        {
            player1Img.color = GetColorBasedOnTime();
            yield return new WaitForSeconds(0.1f);
        }

       
    
    }

    IEnumerator SyncSequencePlayer2()
    {
        while(true)
        {
            player2Img.color = GetColorBasedOnTime();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Splits the minute into six-colour bands by second: 0–10 red, 11–20 blue, 21–30 green, 31–40
    /// yellow, 41–50 cyan, 51–59 magenta. For example, 14:05:37 gives yellow.
    /// </summary>
    Color GetColorBasedOnTime()
    {
        Color col = Color.white;
        
        System.DateTime time = System.DateTime.Now;

        if(time.TimeOfDay.Seconds >= 0)
        {
            if (time.TimeOfDay.Seconds <= 10)
            {
                col = Color.red;
            }
        }

        if (time.TimeOfDay.Seconds >= 11)
        {
            if (time.TimeOfDay.Seconds <= 20)
            {
                col = Color.blue;
            }
        }

        if (time.TimeOfDay.Seconds >= 21)
        {
            if (time.TimeOfDay.Seconds <= 30)
            {
                col = Color.green;
            }
        }

        if (time.TimeOfDay.Seconds >= 31)
        {
            if (time.TimeOfDay.Seconds <= 40)
            {
                col = Color.yellow;
            }
        }

        if (time.TimeOfDay.Seconds >= 41)
        {
            if (time.TimeOfDay.Seconds <= 50)
            {
                col = Color.cyan;
            }
        }

        if (time.TimeOfDay.Seconds >= 51)
        {
            if (time.TimeOfDay.Seconds <= 60)
            {
                col = Color.magenta;
            }
        }

        return col;
    }
}
