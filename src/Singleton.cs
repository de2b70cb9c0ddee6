/*
 * Gives lazy static access to one scene component of type T. The first read, or any read after the
 * cached object was destroyed, searches the scene with FindObjectOfType. If nothing is found it
 * logs an error and returns null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    /**
     * Singleton design pattern
     *
     * @return T instance
     */
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // A destroyed Unity object compares equal to null, so the search also runs again
                // after the cached instance is destroyed.
                instance = (T)FindObjectOfType(typeof(T));

                if (instance == null)
                {
                    Debug.LogError("An instance of " + typeof(T) +
                                   " is needed in the scene, but there is none.");
                }
            }

            return instance;
        }
    }
}
