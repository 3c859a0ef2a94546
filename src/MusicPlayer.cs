/*
 * Keeps one music player alive across scene loads and plays its clip list in sequence. Awake
 * destroys any later duplicate object, so the static Instance stays the first one created. Start
 * applies InitialVolume and starts PlayAudioList. DownloadPlaylist loads every .ogg file in the
 * top level of a folder into the same clip list, one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour {
	private static MusicPlayer instance;
	public bool shuffle = false;
	System.Random rng = new System.Random();
	public List<AudioClip> audioClips = new List<AudioClip>();
	public bool loop = true;
	
	public static MusicPlayer Instance{
		get{return instance;}
	}
	/// <summary>
	/// Static so it can be set before the player exists; it is applied once in Start.
	/// </summary>
	public static float InitialVolume = 1;
	void Awake(){
		if(instance != null && instance != this){
			Destroy(gameObject);
		}
		else{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
	void Start(){
		Volume = InitialVolume;
		StartCoroutine("PlayAudioList");
	}
	
	public float Volume{
		get{return GetComponent<AudioSource>().volume;}
		set{GetComponent<AudioSource>().volume = value;}
	}
	
	IEnumerator DownloadPlaylist(string musicDir){
		string[] playlist = Directory.GetFiles(musicDir, "*.ogg", SearchOption.TopDirectoryOnly);
		
		foreach(string song in playlist){
			WWW audioLoader = new WWW("file://" + song);
			while(!audioLoader.isDone){
				yield return null;
			}
			audioClips.Add(audioLoader.GetAudioClip(false));
		}
	}
	/// <summary>
	/// Plays nothing if the clip list is empty when the coroutine starts; the list plays once, and
	/// with loop set it replays forever, reshuffled each pass when shuffle is on.
	/// </summary>
	IEnumerator PlayAudioList(){
		AudioSource audioSrc = GetComponent<AudioSource>();
		if(audioClips.Count != 0){
			do{
				if(shuffle){
					Shuffle(audioClips);
				}
				foreach(AudioClip song in audioClips){
					audioSrc.clip = song;
					audioSrc.Play();
					// Waits the clip length plus one second before the next clip.
					yield return new WaitForSeconds(song.length + 1);
				}
			}while(loop);
		}
	}
	
	/// <summary>
	/// Fisher–Yates shuffle in place: n walks down from the last index and swaps it with a random
	/// index from 0 to n.
	/// </summary>
	void Shuffle<T>(IList<T> list){  
    int n = list.Count;
    while (n > 1) {  
        n--;  
          int k = rng.Next(n + 1);  
          T value = list[k];  
        list[k] = list[n];  
        list[n] = value;  
    }  
}
}
