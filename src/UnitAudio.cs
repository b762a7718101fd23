/*
 * Plays a randomly chosen AudioSource from one of three lists, with pitch varied between 0.95 and
 * 1.05. The last source picked from each list is kept so that the matching Stop method can halt
 * it, and OnDestroy stops all three.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitAudio : MonoBehaviour
{
    [SerializeField] private List<AudioSource> stressed;
    [SerializeField] private List<AudioSource> damaged;
    [SerializeField] private List<AudioSource> move;

    private AudioSource curStressed;
    private AudioSource curDamaged;
    private AudioSource curMove;

    void OnDestroy()
	{
		StopStressed();
		StopDamaged();
		StopMove();
	}

	public void PlayStressed()
	{
		// Random.Range(int, int) excludes its upper bound, so an empty list gives index 0 and the
		// lookup throws.
		int index = Random.Range(0, stressed.Count);
		curStressed = stressed[index];

		float pitch = Random.Range(0.95f, 1.05f);
		curStressed.pitch = pitch;
		
		curStressed.Play();
	}

	public void StopStressed()
	{
		if (curStressed) curStressed.Stop();
	}

	public void PlayDamaged()
	{
		int index = Random.Range(0, damaged.Count);
		curDamaged = damaged[index];

		float pitch = Random.Range(0.95f, 1.05f);
		curDamaged.pitch = pitch;

		curDamaged.Play();
	}

	public void StopDamaged()
	{
		if (curDamaged) curDamaged.Stop();
	}

	public void PlayMove()
	{
		int index = Random.Range(0, move.Count);
		curMove = move[index];
		// A move source is played only if it is active and enabled, and StopMove checks the same
		// condition before stopping it.
		if (curMove.isActiveAndEnabled)
		{
			float pitch = Random.Range(0.95f, 1.05f);
			curMove.pitch = pitch;

			curMove.Play();
		}
	}

	public void StopMove()
	{
		if (curMove && curMove.isActiveAndEnabled && curMove.isPlaying)
		{
			curMove.Stop();
		}
	}
}
