using UnityEngine;

public class DontDestroy : MonoBehaviour
{
	//self explanatory
    private static DontDestroy dontDestroy;

    /// <summary>
    /// The first instance survives scene loads. Any later copy that arrives with a reloaded scene
    /// destroys itself.
    /// </summary>
    void Awake()
    {
    	
    	//if this script exist in the next scene in the container title, dont create the same container, but dont destroy it either.
    	DontDestroyOnLoad (this);

    	//keep only the first instance
        if (dontDestroy == null) {
        	dontDestroy = this;
        } else {
        	DestroyObject(gameObject);
        }
    }
}
