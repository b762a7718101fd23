/*
 * Shows a prompt card that removes itself. On Start it plays the prompt sound and shows its text
 * for 4 s, then fades the text out over 0.3 s. After one more second it stops the sound and
 * destroys itself, about 5 s in all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIPromptCard : MonoBehaviour
{
    public Text mText;


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(autoDestruct());
        AudioManager.Am.PlayTextPrompt();
    }


    IEnumerator autoDestruct() {
        yield return new WaitForSeconds(4.0f);
        // The true argument makes the fade ignore the time scale, though both waits use scaled
        // time.
        mText.CrossFadeAlpha(0, .3f, true);

        yield return new WaitForSeconds(1.0f);
        AudioManager.Am.StopTextPrompt();
        GameObject.Destroy(gameObject);
    }
}
