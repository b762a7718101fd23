/*
 * On Start, runs a coroutine that moves the object's local scale from its starting value toward
 * (0.8, 0.8, 1), one step per frame, over about 30 seconds of scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScaleIn : MonoBehaviour
{
    void Start()
    {
        // The string overload finds the coroutine method by its name.
        StartCoroutine("ScaleObject");
    }


    void Update()
    {
        
    }


    private IEnumerator ScaleObject() {
        float scaleDuration = 30f;
        Vector3 actualScale = transform.localScale;
        Vector3 targetScale = new Vector3(0.8f, 0.8f, 1f);

        // t grows by deltaTime / 30 each frame, so it reaches 1 after about 30 s of scaled time
        // and the loop ends.
        for (float t = 0f; t < 1f; t += Time.deltaTime / scaleDuration) {
            transform.localScale = Vector3.Lerp(actualScale, targetScale, t);
            yield return null;
        }
    }
}
