// The scene that the game's Unity scene held: the objects its inspector wired together. The start
// and the tests build it the same way; the game's own classes do the rest.
using System.Collections.Generic;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Each name becomes an AudioSource child named after it, and the list keeps this order.
    /// </summary>
    static readonly string[] Sounds = { "button", "buy", "fallinwater", "getcoin", "hitbox", "levelup", "merge", "openbox", "popup", "rotate", "rotate2", "spin", "upgrade" };
    static readonly string[] Musics = { "bgm_1", "bgm_speed" };

    /// <summary>Builds the scene and runs its first frame.</summary>
    public static void Start()
    {
        // The Android stub sends its messages to the object with this name, so the name has to
        // stay as it is.
        var handler = new GameObject("UnityHandler");
        handler.AddComponent<UnityHandler>();
        handler.AddComponent<ServerTime>();
        handler.AddComponent<GameUnityHandler>();

        new GameObject("BuffManger").AddComponent<BuffManger>();

        var camera = new GameObject("CameraController");
        // Built inactive, so its components' Awake waits until their fields are set and the object
        // is activated below; the sound and rain objects are built the same way.
        camera.SetActive(false);
        CameraController controller = camera.AddComponent<CameraController>();
        var pos = new GameObject("CameraPos");
        pos.transform.parent = camera.transform;
        // The MainCamera tag lets Camera.main find it.
        var mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.transform.parent = pos.transform;
        mainCamera.AddComponent<Camera>();
        controller.CPos = pos.AddComponent<CameraPos>();
        controller.CPos.MainCamera = mainCamera;
        // One view for each square side from 6 to 12.
        controller.Square6 = View(6);
        controller.Square7 = View(7);
        controller.Square8 = View(8);
        controller.Square9 = View(9);
        controller.Square10 = View(10);
        controller.Square11 = View(11);
        controller.Square12 = View(12);
        camera.SetActive(true);

        var sound = new GameObject("@SoundManager");
        sound.SetActive(false);
        SoundManager manager = sound.AddComponent<SoundManager>();
        manager.SoundSources = Sources(sound, Sounds);
        manager.MusicSources = Sources(sound, Musics);
        sound.SetActive(true);

        var rain = new GameObject("GoldRain");
        rain.SetActive(false);
        GoldRain goldRain = rain.AddComponent<GoldRain>();
        goldRain.Rain = Child(rain, "Rain").AddComponent<ParticleSystem>();
        goldRain.LevelUp = Child(rain, "LevelUp").AddComponent<ParticleSystem>();
        goldRain.ParticleCamera = Child(rain, "ParticleCamera");
        rain.SetActive(true);

        new GameObject("UI").AddComponent<UIManger>();
        // Runs the first frame only after every object exists, with the UI made last.
        PlayerLoop.Frame();
    }

    /// <summary>The camera's pose for a square of the given side: above and behind its centre.</summary>
    static CameraController.V View(int side)
    {
        // For side 10 the position is (0, 14, -11) and the distance is the square root of 317,
        // about 17.8, looking down at 52 degrees.
        var v = new CameraController.V { Root = Vector3.zero, Pos = new Vector3(0, side * 1.4f, -side * 1.1f), Rotation = new Vector3(52, 0, 0) };
        v.Distance = v.Pos.magnitude;
        return v;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static List<AudioSource> Sources(GameObject parent, string[] names)
    {
        var list = new List<AudioSource>();
        foreach (string name in names) list.Add(Child(parent, name).AddComponent<AudioSource>());
        return list;
    }
}
