using UnityEngine;

/// <summary>
/// Base of a scene singleton. Instance is the live object of type T, or of a type derived from
/// T: the one that registered in Awake, else the one found in the scene; null when none exists.
/// </summary>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
        }
    }
}
