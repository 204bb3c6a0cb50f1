using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Contains objects via Gameobject[], and methods to calculate against.
/// </summary>
public class Contents : MonoBehaviour {
    public GameObject[] objects;
    GameObject player;
    CursorLock cLock;

    private void Awake()
    {
        // Only the instance named "HUD(Clone)" gets a CursorLock and button wiring, so Escape and
        // Resume rely on being called on that instance.
        if (gameObject.name == "HUD(Clone)")
        {
            // AddComponent runs CursorLock's Awake at once, so the cursor starts locked.
            cLock = gameObject.AddComponent<CursorLock>();
            HUDSettings();
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetPlayer(GameObject ob)
    {
        player = ob;
    }

    public void HUDSettings()
    {
        // GetSpecificObject returns null on no match, so "Resume", "Retry" and "Quit" must be in objects.
        Button resume = GetSpecificObject("Resume").GetComponent<Button>();
        Button retry = GetSpecificObject("Retry").GetComponent<Button>();
        Button quit = GetSpecificObject("Quit").GetComponent<Button>();

        resume.onClick.AddListener(() => Resume());
        retry.onClick.AddListener(() => Retry());
        quit.onClick.AddListener(() => Quit());
    }

    /// <summary>
    /// Finds the object by name that is selected. Name has to exact match
    /// </summary>
    /// <param name="objectName">string input to say the object's name within the gameobject array</param>
    /// <returns></returns>
    public GameObject GetSpecificObject(string objectName)
    {
        GameObject found = null;

        // With duplicate names the last match wins; an empty array returns null.
        foreach (GameObject o in objects)
        {
            if (o.name == objectName)
            {
                found = o;
            }
        }

        return found;
    }

    public void Escape()
    {
        // A locked cursor means play is running, so this branch pauses and the other resumes.
        if(cLock.lockCursor)
        {
            cLock.SetCursorLock(false);
            SetObjectsActiveStatus(true, "pause_panel");
            Time.timeScale = 0;
        }
        else
        {
            cLock.SetCursorLock(true);
            SetObjectsActiveStatus(false, "pause_panel");
            Time.timeScale = 1;
        }

        // player must be set through SetPlayer before Escape or Resume is called.
        player.GetComponent<Player>().MouseSettings();
    }

    public void Resume()
    {
        SetObjectsActiveStatus(false, "pause_panel");
        cLock.SetCursorLock(true);
        Time.timeScale = 1;
        player.GetComponent<Player>().MouseSettings();
    }

    public void Retry()
    {
        // Retry can be pressed while paused, so time runs again in the reloaded scene.
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Quit()
    {
        Debug.Log("Quitting...");
        Application.Quit();
    }

    /// <summary>
    /// Array to set each object active or inactive
    /// </summary>
    /// <param name="status">Bool for set true or false</param>
    public void SetObjectsActiveStatus(bool status, params string[] names)
    {
        // Only the first name is read; any further names are ignored.
        if(names.Length > 0)
        {
            if(names[0] == "pause_panel")
            {
                foreach (GameObject o in objects)
                {
                    // The five menu objects are kept out of the inverse toggle: PausePanel follows
                    // status, the others stay as they are, and every non-menu object gets the
                    // opposite. Pausing shows PausePanel and hides the rest of the HUD.
                    if(o.name == "PausePanel" || o.name == "DeadPanel" || o.name == "Resume" || o.name == "Retry" || o.name == "Quit")
                    {
                        if (o.name == "PausePanel")
                        {
                            o.SetActive(status);
                        }
                    }
                    else
                    {
                        o.SetActive(!status);
                    }
                }
            }

            if (names[0] == "dead_panel")
            {
                foreach (GameObject o in objects)
                {
                    if (o.name == "PausePanel" || o.name == "DeadPanel" || o.name == "Resume" || o.name == "Retry" || o.name == "Quit")
                    {
                        if (o.name == "DeadPanel")
                        {
                            o.SetActive(status);
                        }
                    }
                    else
                    {
                        o.SetActive(!status);
                    }
                }
            }
        }
        else
        {
            // With no names, every object, panels included, gets the same status.
            foreach (GameObject o in objects)
            {
                o.SetActive(status);
            }
        }
    }
}
