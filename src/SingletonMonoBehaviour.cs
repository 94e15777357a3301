/*
 * Gives a component type T a static Instance, found lazily with FindObjectOfType; it logs an error
 * and returns null when no such object exists.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T>: MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if(instance == null)
            {
				instance = (T) FindObjectOfType (typeof(T));
				if (instance == null) {
					Debug.LogError (typeof(T) + "is nothing");
				}
            }

            return instance;
        }
    }
}
