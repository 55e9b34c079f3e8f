using System;
using System.Collections.Generic;

using BestHTTP;

using Promises;

using UnityEngine;

/// <summary>
/// Profile pictures by key: a web address is downloaded, any other key ("AI_1", "ins_STD", ...)
/// is the client's own picture in Resources/ProfilePics, and a missing one is a blank picture.
/// Each picture is fetched once.
/// </summary>
public class ProfilePicsRepo : zfMonoBehaviourSingleton<ProfilePicsRepo>
{
    /// <summary>The keys of the client's own pictures that a player may choose.</summary>
    public string[] AvailablePics = new string[0];

    private readonly Dictionary<string, Promise<zfTuple<string, Texture2D>>> pictures = new Dictionary<string, Promise<zfTuple<string, Texture2D>>>();

    public Promise<zfTuple<string, Texture2D>> GetProfilePic(string key)
    {
        key = key ?? "";
        Promise<zfTuple<string, Texture2D>> picture;
        if (!pictures.TryGetValue(key, out picture))
        {
            Deferred<zfTuple<string, Texture2D>> def = new Deferred<zfTuple<string, Texture2D>>();
            pictures[key] = picture = def;
            if (key.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                new HTTPRequest(new Uri(key), (request, response) =>
                {
                    Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    if (response == null || !response.IsSuccess || !texture.LoadImage(response.Data))
                    {
                        texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    }
                    def.Resolve(new zfTuple<string, Texture2D>(key, texture));
                }).Send();
            }
            else
            {
                Texture2D texture = Resources.Load<Texture2D>("ProfilePics/" + key);
                def.Resolve(new zfTuple<string, Texture2D>(key, texture ? texture : new Texture2D(1, 1, TextureFormat.ARGB32, false)));
            }
        }
        return picture;
    }

    public Promise<List<zfTuple<string, Texture2D>>> GetAvailableProfilePics()
    {
        Deferred<List<zfTuple<string, Texture2D>>> def = new Deferred<List<zfTuple<string, Texture2D>>>();
        List<zfTuple<string, Texture2D>> list = new List<zfTuple<string, Texture2D>>();
        foreach (string key in AvailablePics)
        {
            GetProfilePic(key).Done(tuple => list.Add(tuple));
        }
        def.Resolve(list);
        return def.Promise();
    }
}
