/*
 * An empty component that only exposes itself through the singleton base.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MenuBackroundSingleton : zfMonoBehaviourSingleton<MenuBackroundSingleton>
{
}
