/*
 * While play has started, or a recording plays back in the "Game" scene, it scrolls the main and
 * bump-map offsets of the renderer's second material by movSpeed per second. During that time it
 * keeps the child "Rodillo 2" sound playing, and stops it otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class TreadmillTexture : MonoBehaviour {
	public float movSpeed;
	private Renderer myRenderer;
	private Material[] myMaterials;
	private Vector2 offsetVect;
	private AudioSource myAudio;
	private bool isInGame;

	public void Start () {
		myRenderer = renderer;
		offsetVect = Vector2.zero;
		isInGame = Application.loadedLevelName.Equals("Game");
		myAudio = transform.Find("Rodillo 2").gameObject.GetComponent(typeof(AudioSource)) as AudioSource;
	}

	public void Update () {
		// Volume follows the effects setting every frame, even while stopped.
		myAudio.volume = GUISettingss.volumeFX;
		if (GUISettingss.isPlayStarted || (isInGame && Recorder.Instance.IsPlayback)) {
			if (!myAudio.isPlaying) {
				myAudio.Play();
			}
			myMaterials = myRenderer.materials;
			offsetVect.y += Time.deltaTime * movSpeed;
			myMaterials[1].SetTextureOffset("_MainTex", offsetVect);
			myMaterials[1].SetTextureOffset("_BumpMap", offsetVect);
		} else {
			if (myAudio.isPlaying) {
				myAudio.Stop();
			}
		}
	}
}
