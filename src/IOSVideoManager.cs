/*
 * Singleton with two video calls that take a URL; both bodies are empty.
 */
using UnityEngine;


public class IOSVideoManager : ISN_Singleton<IOSVideoManager> {

    public IOSVideoManager() { }



	public void PlayStreamingVideo( string videoUrl ) {

    }


	public void OpenYouTubeVideo( string videoUrl ) {

    }

}
