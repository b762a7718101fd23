/*
 * Types text into a UI Text one step at a time. Setting InputText resets progress and starts the
 * prompt sound, then Update shows a growing prefix with a trailing " _" each frame. EndPrint shows
 * the full text, stops the sound and, for the main prompt, tells DialogboxManager and the text
 * pointer that printing is done. Update keeps rich-text tags whole, so a half-typed tag never
 * shows and an open tag is closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITypeWriter : MonoBehaviour
{
    private Text UIText;
    private string printedText;
    private float timeToType = 0.2f;
    private float lengthFactor = 10;

    private float textPercentage;

    private string inputText;
    public string InputText
    {
        get { return inputText; }
        // The setter restarts printing from empty; Init sets isMainPrompt first so EndPrint knows
        // which prompt it is ending.
        set {
            printedText = "";
            textPercentage = 0;
            inputText = value;
            AudioManager.Am.PlayTextPrompt();
            printing = true;
        }
    }

    private bool printing;

    public bool isMainPrompt;

	public void Init(string s, bool b = false) {
        isMainPrompt = b;
        InputText = s;
    }


    public void EndPrint() {
        UIText.text = inputText;
        printing = false;
        AudioManager.Am.StopTextPrompt();

        if (isMainPrompt) {
            DialogboxManager.Dm.promptIsPrinting = false;
            PointersManager.Pm.pointerText.SetState(PointerText.DisplayStates.Waiting);
        }
    }

    void Start()
    {
        UIText = gameObject.GetComponent<Text>();
    }


    void Update()
    {
        if (printing) {
            // The prefix length is the text length times progress, truncated: 40 characters at 0.5
            // show 20.
            int shownLength = (int)(inputText.Length * textPercentage);
            string textPrint = inputText.Substring(0, shownLength);

            bool foundBg = false;
            int bgBeggin = -1;
            int bgEnd = -1;
            int bgCloseBeggin = -1;
            string bgClosingText = "";

            // The loop marks the first '<' as the opening tag start and its '>' as the opening tag
            // end. The next '<' marks the closing tag start, and when that tag's '>' arrives
            // everything resets, so a complete tag pair inside the prefix is left as it is.
            for (int i = 0; i < textPrint.Length; i++) {
                // check if there is a tag to open
                if (textPrint[i] == '<' && bgBeggin == -1) {
                    foundBg = true;
                    bgBeggin = i;
                }
                // check if we reach the end of the openning tag
                else if (bgBeggin >= 0 && textPrint[i] == '>' && bgEnd == -1) {
                    bgEnd = i;
                }
                // check if there is closing tag
                else if (textPrint[i] == '<' && bgCloseBeggin == -1) {                  
                    bgCloseBeggin = i;
                }
                // check if we reach the end of a closing tag
                else if (bgCloseBeggin >= 0 && textPrint[i] == '>') {
                    foundBg = false;
                    bgBeggin = -1;
                    bgEnd = -1;
                    bgCloseBeggin = -1;
                }                
            }
            
            // if we got a bg tag, search ahead if another closing bg tag exist
            if (foundBg) {
                // exception if we have an openning tag and we didnt reach the closing one
                if (bgEnd == -1) {
                    // The prefix ends inside an opening tag, so it is cut back to before that '<'.
                    // For "a<b>xyz</b>c", the prefix "a<b" becomes "a".
                    textPrint = inputText.Substring(0, bgBeggin);
                } else {
                    int bgEndTag = bgEnd;
                    int closeBgEndTag = bgEnd;      
                    
                    // This searches the full text after the opening tag for the first '>' and the
                    // last '<' before it, which bound the closing tag.
                    for (int i = bgEnd + 1; i < inputText.Length; i++) {
                        if (inputText[i] == '<') {
                            bgEndTag = i;
                        }
                        if (inputText[i] == '>') {
                            closeBgEndTag = i;
                            break;
                        }
                    }
                    
                    // if one bg closing tag exist
                    if (bgCloseBeggin == -1) {
                        // The prefix ends inside tagged text, so the closing tag is appended: for
                        // "a<b>xyz</b>c", the prefix "a<b>xy" becomes "a<b>xy</b>".
                        bgClosingText = inputText.Substring(bgEndTag, closeBgEndTag - bgEndTag + 1);
                        textPrint +=  bgClosingText;
                    } 
                    // if multiple bg closing tag
                    else {
                        bgClosingText = inputText.Substring(bgCloseBeggin, closeBgEndTag - bgCloseBeggin + 1);
                        // The prefix ends inside the closing tag, so that partial tag is replaced
                        // by the whole one: "a<b>xyz</" becomes "a<b>xyz</b>".
                        textPrint = inputText.Substring(0, bgCloseBeggin) + bgClosingText;
                    }
                }                          
            }

            // The full print takes timeToType × length / lengthFactor seconds, so 50 characters
            // take 1 s. Unscaled time keeps typing going when time is paused.
            textPercentage += Time.unscaledDeltaTime / timeToType / (inputText.Length / lengthFactor);            
            textPercentage = Mathf.Min(1, textPercentage);
            // At full progress, EndPrint writes the whole text and the method returns before the
            // partial text with its cursor is drawn.
            if (textPercentage == 1) {
                EndPrint();
                return;
            }

            UIText.text = textPrint + " _";
        }
    }
}
