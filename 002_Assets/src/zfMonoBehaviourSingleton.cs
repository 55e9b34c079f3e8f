using UnityEngine;

/// <summary>The maker's singleton base: the same lookup as MonoBehaviourSingleton, also as _.</summary>
public abstract class zfMonoBehaviourSingleton<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour
{
    public static T _ => Instance;
}
