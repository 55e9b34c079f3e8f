/*
 * Singleton that hands out three materials assigned in the Inspector (grayscale, ghost and
 * single-colour), each through its own getter.
 */
using UnityEngine;

public class MaterialHolder : zfMonoBehaviourSingleton<MaterialHolder>{
    [SerializeField] Material GrayScale;
    [SerializeField] Material Ghost;
    [SerializeField] Material MonoColor;
    
    public Material GetGrayScale() {
        return GrayScale;
    }
    
    public Material GetGhost() {
        return Ghost;
    }

    public Material GetMonoColor() {
        return MonoColor;
    }
}
