/*
 * Plays a tile-move sound chosen at random from the assigned sources, with slight pitch variation.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileAudio : MonoBehaviour
{
    [SerializeField]
    private List<AudioSource> move;

    public void PlayMove()
    {
        // The integer Range excludes its upper bound, so the index runs from 0 to Count - 1; the
        // list needs at least one source.
        int rand = UnityEngine.Random.Range(0, move.Count);
        AudioSource source = move[rand];
        float pitch = UnityEngine.Random.Range(0.95f, 1.05f);
        source.pitch = pitch;
        source.Play();
    }

}
