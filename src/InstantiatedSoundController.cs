/*
 * Plays one clip on an AudioSource on this object, adding the component if it is missing, and
 * destroys the whole object once the clip's length in seconds has passed.
 */
using UnityEngine;
using System.Collections;

public class InstantiatedSoundController : MonoBehaviour {

    private AudioSource source;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InstantiateSound(AudioClip clip)
    {
        source = GetAudioSource();
        source.clip = clip;
        // The wait uses the clip's length, so a 2.5 second clip destroys the object 2.5 seconds
        // after Play.
        float length = source.clip.length;
        source.Play();
        StartCoroutine(DestroyAfter(length));
    }

    private IEnumerator DestroyAfter(float length)
    {
        yield return new WaitForSeconds(length);
        Destroy(this.gameObject);
    }

    public AudioSource GetAudioSource()
    {
        if (GetComponent<AudioSource>() == null)
        {
            this.gameObject.AddComponent<AudioSource>();
        }

        return GetComponent<AudioSource>();  
    }
}
