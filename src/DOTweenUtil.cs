/*
 * MonoBehaviour whose Start and Update are empty, so attaching it adds no per-frame work.
 */
using UnityEngine;
using DG.Tweening;

public class DOTweenUtil : MonoBehaviour
{
	void Start ()
	{
	}
	
    private void Update() {
    }
}
